using System;
using UnityEngine;

namespace QuestResult
{
	/// <summary>
	/// The player rescued during the quest, as one group of the drop summary: the leader's icon,
	/// the player's name and level.
	/// </summary>
	public class DropRescueController : MonoBehaviour
	{
		const int GroupSize = 160;

		[SerializeField]
		PrefabInPrefab leaderIconPrefab;

		[SerializeField]
		GameObject nameTextObj;

		[SerializeField]
		GameObject levelTextObj;

		[SerializeField]
		GameObject Anchor;

		public void SetParam(QuestIngameConcepts.RescueModel rescue, ref int offset)
		{
			TransformHelper.SetLocalPositionY(transform, -offset);
			var icon = leaderIconPrefab.GetComponentFromChild<CommonIconController>();
			icon.Setup(rescue.leaderId, 1, 0);
			AnyTextMeshController.GetOrAddComponent(nameTextObj).Text = rescue.playerName;
			AnyTextMeshController.GetOrAddComponent(levelTextObj).Text = "LV." + rescue.playerLevel;
			offset += GroupSize;
		}

		public void ScaleIn(float delay, Action complete)
		{
			GameObjectHelper.GetOrAddComponent<ScaleController>(Anchor).StartScaleIn(Vector3.zero, 0.2f, complete, delay);
		}
	}
}
