/// <summary>
/// SectorTraderMasterクラス(読み込み元定義: quest/sector_trader_7ECNmpfV_master.json)
/// </summary>
public class SectorTraderMasterModel : SectorTraderMasterBaseModel
{
	#region Constructor
	public SectorTraderMasterModel()
		: base()
	{
	}

	public SectorTraderMasterModel(SectorTraderMasterBaseModel baseModel)
		: base(baseModel)
	{
	}

	/// <summary>
	/// マップアイテムトレーダーマスターから生成するコンストラクタ
	/// </summary>
	public SectorTraderMasterModel(MapItemTraderMasterBaseModel baseModel)
    {
		// Copies the trade fields of a map item trader, so a map trader can be used where a sector
		// trader record is expected.
		this.name = baseModel.name;
		this.giveId = baseModel.giveId;
		this.takeId = baseModel.takeId;
		this.favorId = baseModel.favorId;
		this.giveCount = baseModel.giveCount;
		this.takeCount = baseModel.takeCount;
		this.favorCount = baseModel.favorCount;
		// talkId starts at 15504 and moves by 10 for each talk type above 1: talkType 3 gives
		// 15504 + 2*10 = 15524, the same step StagePrepareModel.getItemTraderTalk uses.
		this.talkId = 15504 + (baseModel.talkType - 1) * 10;   // 会話
	}

	#endregion
}
