/// <summary>
/// Player unit equipment accessory row that only forwards construction to its base model.
/// </summary>
public class PlayerUnitEquipmentAccessoryModel :
    PlayerUnitEquipmentAccessoryBaseModel
{
    public PlayerUnitEquipmentAccessoryModel()
    {
    }
    
    public PlayerUnitEquipmentAccessoryModel(PlayerUnitEquipmentAccessoryBaseModel baseModel) : base(baseModel)
    {
    }
}
