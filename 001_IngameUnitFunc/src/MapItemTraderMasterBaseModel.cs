/// <summary>
/// Record of give, take and favor id and count pairs plus a name and other ints. Counts are stored
/// without range checks.
/// </summary>
public class MapItemTraderMasterBaseModel
{
    public int id = 0;
    public string name = null;
    public int rarity = 0;
    public int giveId = 0;
    public int giveCount = 0;
    public int takeId = 0;
    public int takeCount = 0;
    public int favorId = 0;
    public int favorCount = 0;
    public int unitId = 0;
    public int talkType = 0;

    public MapItemTraderMasterBaseModel() { }
    public MapItemTraderMasterBaseModel(MapItemTraderMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Runs from the copy constructor before any derived constructor body.
    /// </summary>
    public virtual void ImportFromBase(MapItemTraderMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
