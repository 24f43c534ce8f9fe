/// <summary>
/// Record of int ids, condition values and sort order plus three strings, with a copy constructor
/// routed through ImportFromBase.
/// </summary>
public class EmblemMasterBaseModel
{
    public int id = 0;
    public int emblemCategoryId = 0;
    public int emblemTypeId = 0;
    public string name = null;
    public string note = null;
    public string conditionNote = null;
    public int conditionType = 0;
    public int conditionValue1 = 0;
    public int conditionValue2 = 0;
    public int conditionValue3 = 0;
    public int conditionValue4 = 0;
    public int emblemSort = 0;

    public EmblemMasterBaseModel() { }
    public EmblemMasterBaseModel(EmblemMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Called from the copy constructor; a derived override runs before the derived constructor's
    /// body.
    /// </summary>
    public virtual void ImportFromBase(EmblemMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
