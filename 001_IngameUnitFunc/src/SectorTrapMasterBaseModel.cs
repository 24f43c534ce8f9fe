/// <summary>
/// Holds a trap entry under patternId and subId: a rangeMin to rangeMax span, trapId, trapLevel,
/// popWeight and popTrue; copying goes through virtual ImportFromBase.
/// </summary>
public class SectorTrapMasterBaseModel {
	public int id ;
	public int patternId ;
	public int subId ;
	public int rangeMin ;
	public int rangeMax ;
	public int trapId ;
	public int trapLevel ;
	public int popWeight ;
	public int popTrue ;


	public SectorTrapMasterBaseModel() {
	}

	public SectorTrapMasterBaseModel (SectorTrapMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(SectorTrapMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
