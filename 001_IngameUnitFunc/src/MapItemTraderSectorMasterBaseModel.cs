/// <summary>
/// Record of ids plus five numbered sector ints, each defaulting to 0, with a copy constructor
/// routed through ImportFromBase.
/// </summary>
public class MapItemTraderSectorMasterBaseModel
{
    public int id = 0;
    public int patternId = 0;
    public int treaderId = 0;
    public int sector1 = 0;
    public int sector2 = 0;
    public int sector3 = 0;
    public int sector4 = 0;
    public int sector5 = 0;

    public MapItemTraderSectorMasterBaseModel() { }
    public MapItemTraderSectorMasterBaseModel(MapItemTraderSectorMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Overrides change what the copy constructor copies.
    /// </summary>
    public virtual void ImportFromBase(MapItemTraderSectorMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
