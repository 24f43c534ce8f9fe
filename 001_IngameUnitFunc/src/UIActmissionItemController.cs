using System;
using UnityEngine;

/// <summary>
/// One row of the challenge (actmission) list: name, progress, reward icon, and a "receive" mark
/// once it is cleared (state 4 and above). A tap on the row calls the handler.
/// </summary>
public class UIActmissionItemController : MonoBehaviour
{
	/// <summary>
	/// The state from which a mission counts as cleared.
	/// </summary>
	private const int ClearedState = Defs.PlayerActmissionStateId.COMPLETE;

	[SerializeField]
	private GameObject nameObj;
	[SerializeField]
	private GameObject progressObj;
	[SerializeField]
	private PrefabInPrefab rewardIconPrefab;
	[SerializeField]
	private GameObject clearedObj;

	public void Setup(ActmissionWihtPlayerModel playerActmission, Action whenSelect)
	{
		var actmission = playerActmission.actmission;
		AnyTextMeshController.GetOrAddComponent(nameObj).Text = actmission.name;
		AnyTextMeshController.GetOrAddComponent(progressObj).Text = string.Format("{0}/{1}", Mathf.Min(playerActmission.progressValue, playerActmission.progressMax), playerActmission.progressMax);

		if (rewardIconPrefab != null)
		{
			var icon = rewardIconPrefab.GetComponentFromChild<CommonIconController>();
			icon.Setup(actmission.itemId, actmission.itemCnt);
		}
		if (clearedObj != null)
		{
			clearedObj.SetActive(ClearedState <= playerActmission.playerActmission.state);
		}

		var touch = gameObject.GetComponentInChildren<UITouchController>(true);
		if (touch != null)
		{
			touch.onClick += () => Util.Invoke(whenSelect);
		}
	}
}
