/// <summary>
/// Holds an id, unitId, unitLevel and starCnt; the copy constructor delegates through virtual
/// ImportFromBase to ObjectHelper.ShallowCopyFields.
/// </summary>
public class SupportNpcMasterBaseModel {
	public int id ;
	public int unitId ;
	public int unitLevel ;
	public int starCnt ;


	public SupportNpcMasterBaseModel() {
	}

	public SupportNpcMasterBaseModel (SupportNpcMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(SupportNpcMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
