/// <summary>
/// Record of item ints and strings, including five numbered border values. It stores them with no
/// ordering checks.
/// </summary>
public class ItemMasterBaseModel
{
    public int id = 0;
    public string name = null;
    public string description = null;
    public int rarity = 0;
    public int itype = 0;
    public int funcId = 0;
    public int funcVal = 0;
    public int imageId = 0;
    public int rarity1Border = 0;
    public int rarity2Border = 0;
    public int rarity3Border = 0;
    public int rarity4Border = 0;
    public int rarity5Border = 0;

    public ItemMasterBaseModel() { }
    public ItemMasterBaseModel(ItemMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Virtual and called from the copy constructor, so a derived override runs before the derived
    /// constructor's body.
    /// </summary>
    public virtual void ImportFromBase(ItemMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
