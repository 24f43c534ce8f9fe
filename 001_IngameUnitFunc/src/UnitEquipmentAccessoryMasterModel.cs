/// <summary>
/// Accessory master model adding only constructors over its base model.
/// </summary>
public class UnitEquipmentAccessoryMasterModel : UnitEquipmentAccessoryMasterBaseModel
{
	public UnitEquipmentAccessoryMasterModel()
	{
	}

	public UnitEquipmentAccessoryMasterModel(UnitEquipmentAccessoryMasterBaseModel baseModel) : base(baseModel)
	{
	}
}
