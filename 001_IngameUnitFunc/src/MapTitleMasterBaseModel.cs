/// <summary>
/// Three int keys and two title strings, title1 and title2, which stay null under the empty
/// constructor; copying goes through virtual ImportFromBase to ObjectHelper.ShallowCopyFields.
/// </summary>
public class MapTitleMasterBaseModel {
	public int id ;
	public int wordId ;
	public int targetId ;
	public string title1 ;
	public string title2 ;


	public MapTitleMasterBaseModel() {
	}

	public MapTitleMasterBaseModel (MapTitleMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(MapTitleMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
