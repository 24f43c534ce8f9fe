/// <summary>
/// Holds one techquest floor's settings as ints: sector, publishLevel, stamina, sizes and counts,
/// level and levelWidth, quality, drop and trap levels, four Index fields, isTreasure, mapExp,
/// enemyCount, five treasure rank fields and direction, plus a concepts string; copying defers to
/// ImportFromBase.
/// </summary>
public class TechquestFloorMasterBaseModel {
	public int floor ;
	public int sectorId ;
	public int publishLevel ;
	public int stamina ;
	public int roomSize ;
	public int floorSize ;
	public int branchCount ;
	public int conceptCount ;
	public int level ;
	public int levelWidth ;
	public int quality ;
	public int dropEnemyLevel ;
	public int trapLevel ;
	public int bossIndex ;
	public int tradeIndex ;
	public int specialIndex ;
	public int strongIndex ;
	public int isTreasure ;
	public int mapExp ;
	public int enemyCount ;
	public int treasureRankE ;
	public int treasureRankD ;
	public int treasureRankC ;
	public int treasureRankB ;
	public int treasureRankA ;
	public int floorDirection ;
	public string concepts ;


	public TechquestFloorMasterBaseModel() {
	}

	public TechquestFloorMasterBaseModel (TechquestFloorMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(TechquestFloorMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
