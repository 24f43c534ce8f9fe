/// <summary>
/// Record of item id, count, a weight and five numbered popWeight ints, each defaulting to 0.
/// Nothing here requires the weights to sum to anything.
/// </summary>
public class MapRareTreasureMasterBaseModel
{
    public int id = 0;
    public int patternId = 0;
    public int itemId = 0;
    public int count = 0;
    public int registWeight = 0;
    public int popWeight1 = 0;
    public int popWeight2 = 0;
    public int popWeight3 = 0;
    public int popWeight4 = 0;
    public int popWeight5 = 0;

    public MapRareTreasureMasterBaseModel() { }
    public MapRareTreasureMasterBaseModel(MapRareTreasureMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Runs from the copy constructor; overrides change what gets copied.
    /// </summary>
    public virtual void ImportFromBase(MapRareTreasureMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
