/// <summary>
/// Record of ten int fields, each defaulting to 0, with a copy constructor routed through
/// ImportFromBase.
/// </summary>
public class MapEnemyBossMasterBaseModel
{
    public int id = 0;
    public int patternId = 0;
    public int sector = 0;
    public int registWeight = 0;
    public int bossId = 0;
    public int bossCount = 0;
    public int bossLvBonus = 0;
    public int enemyGroup = 0;
    public int enemyLvBonus = 0;
    public int floorId = 0;

    public MapEnemyBossMasterBaseModel() { }
    public MapEnemyBossMasterBaseModel(MapEnemyBossMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Runs during base construction, so overrides take effect in the copy constructor.
    /// </summary>
    public virtual void ImportFromBase(MapEnemyBossMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
