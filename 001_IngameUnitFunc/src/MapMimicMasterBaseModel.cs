/// <summary>
/// Record of three int fields, each defaulting to 0, with a default constructor and a copy
/// constructor.
/// </summary>
public class MapMimicMasterBaseModel
{
    public int patternId = 0;
    public int mimicElem = 0;
    public int weight = 0;

    public MapMimicMasterBaseModel() { }
    public MapMimicMasterBaseModel(MapMimicMasterBaseModel model) { ImportFromBase(model); }
    
    public virtual void ImportFromBase(MapMimicMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
