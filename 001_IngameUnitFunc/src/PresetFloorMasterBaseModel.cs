/// <summary>
/// A presetId with a mapping string, null by default; copying goes through virtual ImportFromBase
/// to ObjectHelper.ShallowCopyFields.
/// </summary>
public class PresetFloorMasterBaseModel {
	public int presetId ;
	public string mapping ;


	public PresetFloorMasterBaseModel() {
	}

	public PresetFloorMasterBaseModel (PresetFloorMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(PresetFloorMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
