/*
 * Mission page whose Setup finds the quest mission list in its embedded prefab and passes it the
 * sector id and the mission start time.
 */
using System;
using UnityEngine;

public class IngameMenuMissionViewController : MonoBehaviour
{
	///////

	[SerializeField]
	private PrefabInPrefab
		uiQuestMissionListPrefab;

	private UIQuestMissionListController
		uiQuestMissionList;

	///////

	public void Setup(XquestSectorId xsectorId, DateTime missionStartAt)
	{
		// 追加コンポーネントの初期化

		uiQuestMissionList = uiQuestMissionListPrefab.GetComponentFromChild<UIQuestMissionListController>();

		uiQuestMissionList.Setup(xsectorId, missionStartAt);
	}
}
