/// <summary>
/// Record of five int fields, each defaulting to 0, with a default constructor and a copy
/// constructor.
/// </summary>
public class MapEnemyGroupMasterBaseModel
{
    public int id = 0;
    public int groupId = 0;
    public int unitId = 0;
    public int count = 0;
    public int lvBonus = 0;

    public MapEnemyGroupMasterBaseModel() { }
    public MapEnemyGroupMasterBaseModel(MapEnemyGroupMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Called from the copy constructor; overrides decide what gets copied.
    /// </summary>
    public virtual void ImportFromBase(MapEnemyGroupMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
