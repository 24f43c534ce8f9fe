/// <summary>
/// Record of five int fields, each defaulting to 0, with a copy constructor routed through
/// ImportFromBase.
/// </summary>
public class MapEnemyNormalMasterBaseModel
{
    public int id = 0;
    public int patternId = 0;
    public int quality = 0;
    public int unitId = 0;
    public int popWeight = 0;

    public MapEnemyNormalMasterBaseModel() { }
    public MapEnemyNormalMasterBaseModel(MapEnemyNormalMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Overrides change what the copy constructor copies.
    /// </summary>
    public virtual void ImportFromBase(MapEnemyNormalMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
