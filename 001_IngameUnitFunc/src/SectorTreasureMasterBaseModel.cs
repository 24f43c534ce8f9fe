/// <summary>
/// Holds a treasure entry under patternId and subId: a rangeMin to rangeMax span, itemId, itemNum,
/// popWeight and popTrue; copying goes through virtual ImportFromBase.
/// </summary>
public class SectorTreasureMasterBaseModel {
	public int id ;
	public int patternId ;
	public int subId ;
	public int rangeMin ;
	public int rangeMax ;
	public int itemId ;
	public int itemNum ;
	public int popWeight ;
	public int popTrue ;


	public SectorTreasureMasterBaseModel() {
	}

	public SectorTreasureMasterBaseModel (SectorTreasureMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(SectorTreasureMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
