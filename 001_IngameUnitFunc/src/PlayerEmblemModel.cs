/// <summary>
/// Player emblem row; GetEmblem resolves emblemId to its master row through EmblemMasterManager.
/// </summary>
public class PlayerEmblemModel :
    PlayerEmblemBaseModel
{
    public PlayerEmblemModel()
    {
    }
    
    public PlayerEmblemModel(PlayerEmblemBaseModel baseModel) : base(baseModel)
    {
    }
    
    public EmblemMasterModel GetEmblem()
    {
        return EmblemMasterManager.Instance.GetOrException(emblemId);
    }
}
