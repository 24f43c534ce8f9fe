/// <summary>
/// Record of a level and seven numbered rank ints, each defaulting to 0, with a default constructor
/// and a copy constructor.
/// </summary>
public class MapRankUpMasterBaseModel
{
    public int level = 0;
    public int rank1 = 0;
    public int rank2 = 0;
    public int rank3 = 0;
    public int rank4 = 0;
    public int rank5 = 0;
    public int rank6 = 0;
    public int rank7 = 0;

    public MapRankUpMasterBaseModel() { }
    public MapRankUpMasterBaseModel(MapRankUpMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Virtual and called from the copy constructor, so a derived override runs before the derived
    /// constructor's body.
    /// </summary>
    public virtual void ImportFromBase(MapRankUpMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
