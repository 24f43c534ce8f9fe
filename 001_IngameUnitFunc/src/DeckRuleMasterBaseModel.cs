/// <summary>
/// Record with an int rule type and count plus a string of values. Nothing here parses the string.
/// </summary>
public class DeckRuleMasterBaseModel
{
    public int id = 0;
    public int ruleType = 0;
    public string ruleValues = null;
    public int ruleCount = 0;

    public DeckRuleMasterBaseModel() { }
    public DeckRuleMasterBaseModel(DeckRuleMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Runs from the copy constructor; overrides change what gets copied.
    /// </summary>
    public virtual void ImportFromBase(DeckRuleMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
