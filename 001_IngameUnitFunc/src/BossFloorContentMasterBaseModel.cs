/// <summary>
/// Record of five int fields, each defaulting to 0, with a default constructor and a copy
/// constructor.
/// </summary>
public class BossFloorContentMasterBaseModel
{
    public int contentId = 0;
    public int enemyPattern = 0;
    public int treasurePattern = 0;
    public int trapPattern = 0;
    public int obstaclePattern = 0;

    public BossFloorContentMasterBaseModel() { }
    public BossFloorContentMasterBaseModel(BossFloorContentMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Called from the copy constructor; a derived override runs before the derived constructor's
    /// body.
    /// </summary>
    public virtual void ImportFromBase(BossFloorContentMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
