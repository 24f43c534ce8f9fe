/// <summary>
/// Holds patternId, tilesetId and iconId as ints; the copy constructor runs the virtual
/// ImportFromBase, which passes both objects to ObjectHelper.ShallowCopyFields.
/// </summary>
public class MapTilesetMasterBaseModel {
	public int patternId ;
	public int tilesetId ;
	public int iconId ;


	public MapTilesetMasterBaseModel() {
	}

	public MapTilesetMasterBaseModel (MapTilesetMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(MapTilesetMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
