/// <summary>
/// An actmissionId with an int state; the copy constructor goes through virtual ImportFromBase to
/// ObjectHelper.ShallowCopyFields.
/// </summary>
public class PlayerActmissionBaseModel {
	public int actmissionId ;
	public int state ;


	public PlayerActmissionBaseModel() {
	}

	public PlayerActmissionBaseModel (PlayerActmissionBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(PlayerActmissionBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
