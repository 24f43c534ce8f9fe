/// <summary>
/// Player unit accessory row that only forwards construction to its base.
/// </summary>
public class PlayerUnitAccessoryModel :
    PlayerUnitAccessoryBaseModel
{
    public PlayerUnitAccessoryModel()
    {
    }
    
    public PlayerUnitAccessoryModel(PlayerUnitAccessoryBaseModel baseModel) : base(baseModel)
    {
    }
}
