/// <summary>
/// An id, a path string and an int volume; copying goes through virtual ImportFromBase.
/// </summary>
public class SoundMasterBaseModel {
	public int id ;
	public string path ;
	public int volume ;


	public SoundMasterBaseModel() {
	}

	public SoundMasterBaseModel (SoundMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(SoundMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
