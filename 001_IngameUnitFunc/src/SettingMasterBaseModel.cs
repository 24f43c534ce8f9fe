/// <summary>
/// Two strings, keyStr and prmStr, both null by default; copying goes through virtual
/// ImportFromBase.
/// </summary>
public class SettingMasterBaseModel {
	public string keyStr ;
	public string prmStr ;


	public SettingMasterBaseModel() {
	}

	public SettingMasterBaseModel (SettingMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(SettingMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
