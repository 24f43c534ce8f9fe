/// <summary>
/// Record of six int fields, each defaulting to 0, with a copy constructor routed through
/// ImportFromBase.
/// </summary>
public class BossFloorMaxPatternMasterBaseModel
{
    public int id = 0;
    public int patternId = 0;
    public int enemyMax = 0;
    public int treasureMax = 0;
    public int trapMax = 0;
    public int obstacleMax = 0;

    public BossFloorMaxPatternMasterBaseModel() { }
    public BossFloorMaxPatternMasterBaseModel(BossFloorMaxPatternMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Derived types can override this to change what the copy constructor copies.
    /// </summary>
    public virtual void ImportFromBase(BossFloorMaxPatternMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
