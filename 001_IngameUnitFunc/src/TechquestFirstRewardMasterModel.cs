/// <summary>
/// TechquestFirstRewardMasterクラス(読み込み元定義: quest/techquest_first_reward_3U8IkT5n_master.json)
/// </summary>
public class TechquestFirstRewardMasterModel : TechquestFirstRewardMasterBaseModel
{
	#region Constructor
	/// <summary>
	/// Both constructors only hand off to the base model; the second starts from a loaded base
	/// record.
	/// </summary>
	public TechquestFirstRewardMasterModel()
		: base()
	{
	}

	public TechquestFirstRewardMasterModel(TechquestFirstRewardMasterBaseModel baseModel)
		: base(baseModel)
	{
	}
	#endregion
}
