/// <summary>
/// SectorTrapMasterクラス(読み込み元定義: quest/sector_trap_JYw8Ouo5_master.json)
/// </summary>
public class SectorTrapMasterModel : SectorTrapMasterBaseModel
{
	#region 可変長引きのエントリーポイント
	/// <summary>
	/// Weighted-pick getter for trap records. The static constructor sets it to each record's
	/// popWeight, whatever the list index.
	/// </summary>
	public static RandomWrapper.GetWeightFromListItem<SectorTrapMasterModel> WaitGetter;
	static SectorTrapMasterModel()
	{
		WaitGetter = (record, index) => record.popWeight;
	}
	#endregion

	#region Constructor
	public SectorTrapMasterModel()
		: base()
	{
	}

	public SectorTrapMasterModel(SectorTrapMasterBaseModel baseModel)
		: base(baseModel)
	{
	}
	#endregion
}
