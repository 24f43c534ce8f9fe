/// <summary>
/// Record of two ints and the string damageWeights. Nothing here parses the string.
/// </summary>
public class IngameDamageShakeMasterBaseModel
{
    public int sideId = 0;
    public int damageMin = 0;
    public string damageWeights = null;

    public IngameDamageShakeMasterBaseModel() { }
    public IngameDamageShakeMasterBaseModel(IngameDamageShakeMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Called from the copy constructor; overrides run before the derived constructor body.
    /// </summary>
    public virtual void ImportFromBase(IngameDamageShakeMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
