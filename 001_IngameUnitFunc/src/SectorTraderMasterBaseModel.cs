/// <summary>
/// Holds a trader entry with give, take and favor item ids and counts, a name, unitId, talkId and
/// popWeight; copies are made through virtual ImportFromBase and ObjectHelper.ShallowCopyFields.
/// </summary>
public class SectorTraderMasterBaseModel {
	public int id ;
	public int patternId ;
	public int giveId ;
	public int giveCount ;
	public int takeId ;
	public int takeCount ;
	public int favorId ;
	public int favorCount ;
	public string name ;
	public int unitId ;
	public int talkId ;
	public int popWeight ;


	public SectorTraderMasterBaseModel() {
	}

	public SectorTraderMasterBaseModel (SectorTraderMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(SectorTraderMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
