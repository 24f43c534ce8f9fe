/// <summary>
/// Record of five int fields, where levelMin and levelMax are stored with no check that levelMin is
/// at most levelMax.
/// </summary>
public class MapRankMasterBaseModel
{
    public int rank = 0;
    public int levelMin = 0;
    public int levelMax = 0;
    public int startParam = 0;
    public int treasureType = 0;

    public MapRankMasterBaseModel() { }
    public MapRankMasterBaseModel(MapRankMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Runs from the copy constructor before any derived constructor body.
    /// </summary>
    public virtual void ImportFromBase(MapRankMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
