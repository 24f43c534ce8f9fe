/// <summary>
/// Holds an obstacle entry under patternId and subId: a rangeMin to rangeMax span, obstacleId,
/// obstacleLevel, popWeight and popTrue; the copy constructor defers to virtual ImportFromBase.
/// </summary>
public class SectorObstacleMasterBaseModel {
	public int id ;
	public int patternId ;
	public int subId ;
	public int rangeMin ;
	public int rangeMax ;
	public int obstacleId ;
	public int obstacleLevel ;
	public int popWeight ;
	public int popTrue ;


	public SectorObstacleMasterBaseModel() {
	}

	public SectorObstacleMasterBaseModel (SectorObstacleMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(SectorObstacleMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
