using System;
using UnityEngine;

/// <summary>
/// The mission list of a quest sector: one QuestMissionController row a mission, with its note,
/// its reward and whether it is completed as of missionStartAt. Rows past the sector's missions
/// show placeholders.
/// </summary>
public class UIQuestMissionListController : MonoBehaviour
{
	[SerializeField]
	private QuestMissionController[] missionRows;

	public void Setup(XquestSectorId xsectorId, DateTime missionStartAt)
	{
		var missions = SingletonMonoBehaviour<UserManager>.Instance.User.GetMissionsByQuestSectorId(xsectorId);
		for (int i = 0; i < missionRows.Length; i++)
		{
			var row = missionRows[i];
			row.Clear();
			if (i < missions.Count)
			{
				var mission = missions[i];
				var master = mission.Mission;
				row.Set(
					master.Note,
					XitemHelper.GetNameWithCount(master.rewardItemId, master.rewardItemNum),
					master.Notice,
					mission.GetStateByDate(missionStartAt));
			}
		}
	}
}
