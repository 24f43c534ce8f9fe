/// <summary>
/// SectorObstacleMasterクラス(読み込み元定義: quest/sector_obstacle_5ol7SbGT_master.json)
/// </summary>
public class SectorObstacleMasterModel : SectorObstacleMasterBaseModel
{
	#region 可変長引きのエントリーポイント
	/// <summary>
	/// Gives RandomWrapper the weight of each obstacle record when it picks from a list. It is set
	/// once in the static constructor to popWeight, and the index argument is unused.
	/// </summary>
	public static RandomWrapper.GetWeightFromListItem<SectorObstacleMasterModel> WaitGetter;
	static SectorObstacleMasterModel()
	{
		WaitGetter = (record, index) => record.popWeight;
	}
	#endregion

	#region Constructor
	public SectorObstacleMasterModel()
		: base()
	{
	}

	public SectorObstacleMasterModel(SectorObstacleMasterBaseModel baseModel)
		: base(baseModel)
	{
	}
	#endregion
}
