/// <summary>
/// Holds an id, patternId and trapId with two separate int weights, registWeight and arrangeWeight;
/// copies are made through virtual ImportFromBase and ObjectHelper.ShallowCopyFields.
/// </summary>
public class MapTrapMasterBaseModel {
	public int id ;
	public int patternId ;
	public int trapId ;
	public int registWeight ;
	public int arrangeWeight ;


	public MapTrapMasterBaseModel() {
	}

	public MapTrapMasterBaseModel (MapTrapMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(MapTrapMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
