/// <summary>
/// Pairs an int id with a noteTmpl string that is null by default; ImportFromBase passes both
/// objects to ObjectHelper.ShallowCopyFields.
/// </summary>
public class MissionTypeMasterBaseModel {
	public int id ;
	public string noteTmpl ;


	public MissionTypeMasterBaseModel() {
	}

	public MissionTypeMasterBaseModel (MissionTypeMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(MissionTypeMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
