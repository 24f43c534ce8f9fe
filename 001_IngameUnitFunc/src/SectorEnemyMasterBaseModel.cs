/// <summary>
/// Holds an enemy entry under patternId and subId: a rangeMin to rangeMax span, unitId, level,
/// popWeight, popTrue and int-typed isFocus; copying defers to virtual ImportFromBase.
/// </summary>
public class SectorEnemyMasterBaseModel {
	public int id ;
	public int patternId ;
	public int subId ;
	public int rangeMin ;
	public int rangeMax ;
	public int unitId ;
	public int level ;
	public int popWeight ;
	public int popTrue ;
	public int isFocus ;


	public SectorEnemyMasterBaseModel() {
	}

	public SectorEnemyMasterBaseModel (SectorEnemyMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(SectorEnemyMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
