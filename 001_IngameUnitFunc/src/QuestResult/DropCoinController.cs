using System;
using UnityEngine;

namespace QuestResult
{
	/// <summary>
	/// The coins won, as one group of the drop summary.
	/// </summary>
	public class DropCoinController : MonoBehaviour
	{
		/// <summary>
		/// Height the group takes in the summary.
		/// </summary>
		const int GroupSize = 120;

		[SerializeField]
		GameObject coinTextObj;

		/// <summary>
		/// The object scaled by ScaleIn.
		/// </summary>
		[SerializeField]
		GameObject Anchor;

		/// <summary>
		/// Places the group offset below the summary's top and adds its height to offset.
		/// </summary>
		public void SetParam(int coin, ref int offset)
		{
			TransformHelper.SetLocalPositionY(transform, -offset);
			AnyTextMeshController.GetOrAddComponent(coinTextObj).Text = coin.ToString();
			offset += GroupSize;
		}

		/// <summary>
		/// Hidden for delay seconds, then grows to full size; complete runs at the end.
		/// </summary>
		public void ScaleIn(float delay, Action complete)
		{
			GameObjectHelper.GetOrAddComponent<ScaleController>(Anchor).StartScaleIn(Vector3.zero, 0.2f, complete, delay);
		}
	}
}
