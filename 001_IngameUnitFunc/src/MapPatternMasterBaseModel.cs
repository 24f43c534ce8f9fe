/// <summary>
/// Record of five int fields, each defaulting to 0, with a default constructor and a copy
/// constructor.
/// </summary>
public class MapPatternMasterBaseModel
{
    public int id = 0;
    public int typeId = 0;
    public int condition = 0;
    public int weight = 0;
    public int patternId = 0;

    public MapPatternMasterBaseModel() { }
    public MapPatternMasterBaseModel(MapPatternMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Called from the copy constructor; overrides decide what is copied.
    /// </summary>
    public virtual void ImportFromBase(MapPatternMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
