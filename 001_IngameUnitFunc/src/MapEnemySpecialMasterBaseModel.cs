/// <summary>
/// Record of ids, a weight and seven numbered rank ints, each defaulting to 0. Nothing here relates
/// the rank values to one another.
/// </summary>
public class MapEnemySpecialMasterBaseModel
{
    public int id = 0;
    public int patternId = 0;
    public int sector = 0;
    public int unitId = 0;
    public int registWeight = 0;
    public int rank1 = 0;
    public int rank2 = 0;
    public int rank3 = 0;
    public int rank4 = 0;
    public int rank5 = 0;
    public int rank6 = 0;
    public int rank7 = 0;

    public MapEnemySpecialMasterBaseModel() { }
    public MapEnemySpecialMasterBaseModel(MapEnemySpecialMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Runs from the copy constructor before any derived constructor body.
    /// </summary>
    public virtual void ImportFromBase(MapEnemySpecialMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
