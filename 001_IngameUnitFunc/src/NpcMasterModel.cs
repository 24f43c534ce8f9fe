/// <summary>
/// NPC master row model that only forwards construction to its base.
/// </summary>
public class NpcMasterModel :
    NpcMasterBaseModel
{
    public NpcMasterModel()
    {
    }
    
    public NpcMasterModel(NpcMasterBaseModel baseModel) : base(baseModel)
    {
    }
}
