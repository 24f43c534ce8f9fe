/// <summary>
/// Holds one quest sector's settings as ints: its cluster and block, floorStart and floorCount, map
/// type, tileset and icon, stamina and turn values, room, floor and branch sizes, levels, enemy and
/// treasure min, max and pattern, four base pattern ids, trap and river levels, direction and three
/// Mag multipliers; copying defers to ImportFromBase.
/// </summary>
public class QuestSectorMasterBaseModel {
	public int id ;
	public int clusterId ;
	public int blockId ;
	public int stopper ;
	public int difficulty ;
	public int floorStart ;
	public int floorCount ;
	public int mapType ;
	public int tilesetId ;
	public int iconId ;
	public int stamina ;
	public int turn ;
	public int turnUp ;
	public int next ;
	public int roomSize ;
	public int floorSize ;
	public int branchSize ;
	public int recommendLevel ;
	public int level ;
	public int enemyMin ;
	public int enemyMax ;
	public int enemyPattern ;
	public int treasureMin ;
	public int treasureMax ;
	public int treasurePattern ;
	public int baseEnemyPattern ;
	public int baseTreasurePattern ;
	public int baseTrapPattern ;
	public int baseObstaclePattern ;
	public int dropEnemyLevel ;
	public int trapLevel ;
	public int isRescue ;
	public int riverLevel ;
	public int floorDirection ;
	public int playerMag ;
	public int expMag ;
	public int coinMag ;


	public QuestSectorMasterBaseModel() {
	}

	public QuestSectorMasterBaseModel (QuestSectorMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(QuestSectorMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
