/// <summary>
/// A presetId with a mapping string, null by default; ImportFromBase passes both objects to
/// ObjectHelper.ShallowCopyFields.
/// </summary>
public class PresetRoomMasterBaseModel {
	public int presetId ;
	public string mapping ;


	public PresetRoomMasterBaseModel() {
	}

	public PresetRoomMasterBaseModel (PresetRoomMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(PresetRoomMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
