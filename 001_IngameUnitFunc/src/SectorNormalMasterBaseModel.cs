/// <summary>
/// Holds a normal sector's settings as ints: cluster and concept with its weight, isOverlap and
/// isClosable, room size, start and exit priority, min, max and pattern for enemies, treasures,
/// traps and obstacles, a traderPattern, room and open functions and logs, four Special fields,
/// setupId and presetRoom; copying goes through virtual ImportFromBase.
/// </summary>
public class SectorNormalMasterBaseModel {
	public int sectorId ;
	public int clusterId ;
	public int conceptId ;
	public int conceptWeight ;
	public int conceptTrue ;
	public int isOverlap ;
	public int isClosable ;
	public int roomSize ;
	public int startPriority ;
	public int exitPriority ;
	public int enemyPopMin ;
	public int enemyPopMax ;
	public int enemyPattern ;
	public int enemyPopType ;
	public int treasureMin ;
	public int treasureMax ;
	public int treasurePattern ;
	public int trapMin ;
	public int trapMax ;
	public int trapPattern ;
	public int obstacleMin ;
	public int obstacleMax ;
	public int obstaclePattern ;
	public int traderPattern ;
	public int roomFunction ;
	public int openFunction ;
	public int roomLog ;
	public int openLog ;
	public int enemySpecial ;
	public int treasureSpecial ;
	public int trapSpecial ;
	public int obstacleSpecial ;
	public int setupId ;
	public int presetRoom ;


	public SectorNormalMasterBaseModel() {
	}

	public SectorNormalMasterBaseModel (SectorNormalMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(SectorNormalMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
