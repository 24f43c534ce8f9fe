/// <summary>
/// TechquestFloorMasterクラス(読み込み元定義: quest/techquest_floor_zQcViQc6_master.json)
/// </summary>
public class TechquestFloorMasterModel : TechquestFloorMasterBaseModel
{
	#region Constructor
	/// <summary>
	/// Constructors forward to the base model; toMapFloor below gives the same data as a map floor.
	/// </summary>
	public TechquestFloorMasterModel()
		: base()
	{
	}

	public TechquestFloorMasterModel(TechquestFloorMasterBaseModel baseModel)
		: base(baseModel)
	{
	}

	/// <summary>
	/// テクニカルクエストフロアマスターを砦フロアマスターに変更するメソッド
	/// </summary>
	public MapFloorMasterModel toMapFloor()
	{
		// 膨大な量のフィールド割り振り
		MapFloorMasterModel model = new MapFloorMasterModel();
		// Each field is copied one to one, so a tech floor can go through code that takes map
		// floors. Any MapFloorMasterModel field not assigned here keeps what new
		// MapFloorMasterModel() gave it. A field added to both models must be added here too, or
		// it is silently left at that value.
		model.floor = floor;
		model.sectorId = sectorId;
		model.publishLevel = publishLevel;
		model.stamina = stamina;
		model.roomSize = roomSize;
		model.floorSize = floorSize;
		model.branchCount = branchCount;
		model.conceptCount = conceptCount;
		model.level = level;
		model.levelWidth = levelWidth;
		model.quality = quality;
		model.dropEnemyLevel = dropEnemyLevel;
		model.trapLevel = trapLevel;
		model.bossIndex = bossIndex;
		model.tradeIndex = tradeIndex;
		model.specialIndex = specialIndex;
		model.strongIndex = strongIndex;
		model.isTreasure = isTreasure;
		model.mapExp = mapExp;
		model.enemyCount = enemyCount;
		model.treasureRankE = treasureRankE;
		model.treasureRankD = treasureRankD;
		model.treasureRankC = treasureRankC;
		model.treasureRankB = treasureRankB;
		model.treasureRankA = treasureRankA;
		model.floorDirection = floorDirection;
		model.concepts = concepts;

		return model;
	}
	#endregion
}
