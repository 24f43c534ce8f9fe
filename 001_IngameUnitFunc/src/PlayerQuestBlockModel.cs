/// <summary>
/// Player quest block row that only forwards construction to its base.
/// </summary>
public class PlayerQuestBlockModel :
    PlayerQuestBlockBaseModel
{
    public PlayerQuestBlockModel()
    {
    }
    
    public PlayerQuestBlockModel(PlayerQuestBlockBaseModel baseModel) : base(baseModel)
    {
    }
}
