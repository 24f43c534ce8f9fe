/// <summary>
/// SectorEnemyMasterクラス(読み込み元定義: quest/sector_enemy_Me2wWTB8_master.json)
/// </summary>
public class SectorEnemyMasterModel : SectorEnemyMasterBaseModel
{
	#region 可変長引きのエントリーポイント
	/// <summary>
	/// Weight getter for RandomWrapper's weighted pick over a list of these records. The static
	/// constructor sets it to return popWeight and ignore the index.
	/// </summary>
	public static RandomWrapper.GetWeightFromListItem<SectorEnemyMasterModel> WaitGetter;
	static SectorEnemyMasterModel()
	{
		WaitGetter = (record, index) => record.popWeight;
	}
	#endregion

	#region Constructor
	public SectorEnemyMasterModel()
		: base()
	{
	}

	public SectorEnemyMasterModel(SectorEnemyMasterBaseModel baseModel)
		: base(baseModel)
	{
	}
	#endregion
}
