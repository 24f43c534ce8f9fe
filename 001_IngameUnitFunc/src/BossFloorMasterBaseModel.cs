/// <summary>
/// Record of the string mapping plus paired min and max int fields and pattern ints. Nothing here
/// checks that a min is at most its max.
/// </summary>
public class BossFloorMasterBaseModel
{
    public int floorId = 0;
    public string mapping = null;
    public int startLinkLand = 0;
    public int exitLinkLand = 0;
    public int trapMin = 0;
    public int trapMax = 0;
    public int trapPattern = 0;
    public int obstacleMin = 0;
    public int obstacleMax = 0;
    public int obstaclePattern = 0;
    public int roomFunction = 0;
    public int roomLog = 0;

    public BossFloorMasterBaseModel() { }
    public BossFloorMasterBaseModel(BossFloorMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Virtual and run from the copy constructor, so a derived override takes effect during
    /// construction.
    /// </summary>
    public virtual void ImportFromBase(BossFloorMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
