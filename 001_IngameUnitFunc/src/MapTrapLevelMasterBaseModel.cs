/// <summary>
/// Version, level and count are plain ints that start at zero; the copy constructor delegates to
/// the virtual ImportFromBase and ObjectHelper.ShallowCopyFields.
/// </summary>
public class MapTrapLevelMasterBaseModel {
	public int version ;
	public int level ;
	public int count ;


	public MapTrapLevelMasterBaseModel() {
	}

	public MapTrapLevelMasterBaseModel (MapTrapLevelMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(MapTrapLevelMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
