/// <summary>
/// Record of ids, a level bonus, a weight and seven numbered rank ints, each defaulting to 0. No
/// ordering among the ranks is enforced.
/// </summary>
public class MapEnemyStrongMasterBaseModel
{
    public int id = 0;
    public int patternId = 0;
    public int sector = 0;
    public int unitId = 0;
    public int lvBonus = 0;
    public int registWeight = 0;
    public int rank1 = 0;
    public int rank2 = 0;
    public int rank3 = 0;
    public int rank4 = 0;
    public int rank5 = 0;
    public int rank6 = 0;
    public int rank7 = 0;

    public MapEnemyStrongMasterBaseModel() { }
    public MapEnemyStrongMasterBaseModel(MapEnemyStrongMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Virtual and called from the copy constructor, so a derived override runs before the derived
    /// constructor's body.
    /// </summary>
    public virtual void ImportFromBase(MapEnemyStrongMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
