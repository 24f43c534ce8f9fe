/// <summary>
/// A playerId paired with a totalPoint int; the copy constructor passes itself and the source to
/// ObjectHelper.ShallowCopyFields through virtual ImportFromBase.
/// </summary>
public class OfferwallPointInformationBaseModel {
	public int playerId ;
	public int totalPoint ;


	public OfferwallPointInformationBaseModel() {
	}

	public OfferwallPointInformationBaseModel (OfferwallPointInformationBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(OfferwallPointInformationBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
