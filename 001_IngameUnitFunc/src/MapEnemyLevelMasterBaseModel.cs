/// <summary>
/// Record of three int fields, each defaulting to 0, copied through ImportFromBase.
/// </summary>
public class MapEnemyLevelMasterBaseModel
{
    public int version = 0;
    public int level = 0;
    public int boost = 0;

    public MapEnemyLevelMasterBaseModel() { }
    public MapEnemyLevelMasterBaseModel(MapEnemyLevelMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Runs from the copy constructor before any derived constructor body.
    /// </summary>
    public virtual void ImportFromBase(MapEnemyLevelMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
