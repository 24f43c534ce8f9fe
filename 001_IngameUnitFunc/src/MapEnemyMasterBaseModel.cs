/// <summary>
/// Record of eight int fields, each defaulting to 0, with a default constructor and a copy
/// constructor.
/// </summary>
public class MapEnemyMasterBaseModel
{
    public int id = 0;
    public int patternId = 0;
    public int quality = 0;
    public int unitId = 0;
    public int popWeight = 0;
    public int popTrue = 0;
    public int isFocus = 0;
    public int isRare = 0;

    public MapEnemyMasterBaseModel() { }
    public MapEnemyMasterBaseModel(MapEnemyMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Virtual and called from the copy constructor, so a derived override runs before the derived
    /// constructor's body.
    /// </summary>
    public virtual void ImportFromBase(MapEnemyMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
