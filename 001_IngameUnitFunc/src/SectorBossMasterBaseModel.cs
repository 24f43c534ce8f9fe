/// <summary>
/// Holds a sector boss setup: sector, cluster and floor ids, enemy pop and treasure min, max and
/// pattern, then three boss slots, each with its own id, count and level bonus; copying goes
/// through virtual ImportFromBase to ObjectHelper.ShallowCopyFields.
/// </summary>
public class SectorBossMasterBaseModel {
	public int sectorId ;
	public int clusterId ;
	public int enemyPopMin ;
	public int enemyPopMax ;
	public int enemyPattern ;
	public int treasureMin ;
	public int treasureMax ;
	public int treasurePattern ;
	public int bossId1 ;
	public int bossCount1 ;
	public int bossLvBonus1 ;
	public int bossId2 ;
	public int bossCount2 ;
	public int bossLvBonus2 ;
	public int bossId3 ;
	public int bossCount3 ;
	public int bossLvBonus3 ;
	public int floorId ;


	public SectorBossMasterBaseModel() {
	}

	public SectorBossMasterBaseModel (SectorBossMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(SectorBossMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
