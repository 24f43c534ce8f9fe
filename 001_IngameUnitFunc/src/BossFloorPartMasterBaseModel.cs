/// <summary>
/// Record of five int fields, each defaulting to 0, with a default constructor and a copy
/// constructor.
/// </summary>
public class BossFloorPartMasterBaseModel
{
    public int floorId = 0;
    public int landId = 0;
    public int contentId = 0;
    public int maxPattern = 0;
    public int enemyPopType = 0;

    public BossFloorPartMasterBaseModel() { }
    public BossFloorPartMasterBaseModel(BossFloorPartMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Runs from the copy constructor before any derived constructor body.
    /// </summary>
    public virtual void ImportFromBase(BossFloorPartMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
