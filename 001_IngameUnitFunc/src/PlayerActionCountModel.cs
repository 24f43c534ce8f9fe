/// <summary>
/// Player action count row that only forwards construction to its base.
/// </summary>
public class PlayerActionCountModel :
    PlayerActionCountBaseModel
{
    public PlayerActionCountModel()
    {
    }
    
    public PlayerActionCountModel(PlayerActionCountBaseModel baseModel) : base(baseModel)
    {
    }
}
