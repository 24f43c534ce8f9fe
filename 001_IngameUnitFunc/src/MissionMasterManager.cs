using System.Collections.Generic;

/// <summary>
/// Missions (m_missions) by id, and the missions of each quest sector in master order.
/// </summary>
public class MissionMasterManager
{
	public static MissionMasterManager Instance { get { return SingletonMonoBehaviour<MasterManager>.Instance.MissionMasterManager; } }

	IDictionary<int, MissionMasterModel> missions = new SortedDictionary<int, MissionMasterModel>();
	IList<MissionMasterModel> missionList = new List<MissionMasterModel>();

	public void Import(MissionMasterModel[] models)
	{
		var dict = new SortedDictionary<int, MissionMasterModel>();
		var list = new List<MissionMasterModel>();
		foreach (var model in models)
		{
			dict.AddWithAssertUnique(model.id, model);
			list.Add(model);
		}
		missions = dict;
		missionList = list;
	}

	public MissionMasterModel GetOrNullWithAssert(int id)
	{
		return missions.GetOrNullWithAssert(id, "m_missions.id");
	}

	/// <summary>
	/// The missions of the sector: same quest type and sector id.
	/// </summary>
	public IList<MissionMasterModel> GetMissionMastersByQuestSectord(XquestSectorId xsectorId)
	{
		var result = new List<MissionMasterModel>();
		foreach (var model in missionList)
		{
			if (model.questType == xsectorId.questType && model.questSectorId == xsectorId.sectorId)
			{
				result.Add(model);
			}
		}
		return result;
	}
}
