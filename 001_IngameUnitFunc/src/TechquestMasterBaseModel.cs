/// <summary>
/// Holds an id, questName string, tilesetId, iconId and questLevel; copying goes through virtual
/// ImportFromBase to ObjectHelper.ShallowCopyFields.
/// </summary>
public class TechquestMasterBaseModel {
	public int id ;
	public string questName ;
	public int tilesetId ;
	public int iconId ;
	public int questLevel ;


	public TechquestMasterBaseModel() {
	}

	public TechquestMasterBaseModel (TechquestMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(TechquestMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
