/// <summary>
/// Player actmission row that only forwards construction to its base.
/// </summary>
public class PlayerActmissionModel :
    PlayerActmissionBaseModel
{
    public PlayerActmissionModel()
    {
    }
    
    public PlayerActmissionModel(PlayerActmissionBaseModel baseModel) : base(baseModel)
    {
    }
}
