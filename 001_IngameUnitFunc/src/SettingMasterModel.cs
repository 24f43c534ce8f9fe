/// <summary>
/// SettingMasterクラス(読み込み元定義: fix/setting_dXh7GVyr_master.json)
/// </summary>
public class SettingMasterModel : SettingMasterBaseModel
{
	#region Constructor
	/// <summary>
	/// Both constructors only forward to the base model; the second starts from an existing base
	/// record.
	/// </summary>
	public SettingMasterModel()
		: base()
	{
	}

	public SettingMasterModel(SettingMasterBaseModel baseModel)
		: base(baseModel)
	{
	}
	#endregion
}
