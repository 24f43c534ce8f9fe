/// <summary>
/// TechquestMasterクラス(読み込み元定義: quest/techquest_PyfQcALe_master.json)
/// </summary>
public class TechquestMasterModel : TechquestMasterBaseModel
{
	#region Constructor
	public TechquestMasterModel()
		: base()
	{
	}

	public TechquestMasterModel(TechquestMasterBaseModel baseModel)
		: base(baseModel)
	{
	}

	public TechquestScheduleMasterModel Schedule
	{
		get
		{
			// Not cached: each read looks the schedule up again by this quest's id in
			// TechquestScheduleMasters.
			return SingletonMonoBehaviour<MasterManager>.Instance.TechquestScheduleMasters.GetOrException(id, "m_techquest_schedules");
		}
	}
	#endregion
}
