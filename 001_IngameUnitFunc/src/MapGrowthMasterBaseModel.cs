/// <summary>
/// Record of four int fields, each defaulting to 0, with a default constructor and a copy
/// constructor.
/// </summary>
public class MapGrowthMasterBaseModel
{
    public int patternId = 0;
    public int reincarnate = 0;
    public int level = 0;
    public int exp = 0;

    public MapGrowthMasterBaseModel() { }
    public MapGrowthMasterBaseModel(MapGrowthMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Called from the copy constructor; overrides decide what is copied.
    /// </summary>
    public virtual void ImportFromBase(MapGrowthMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
