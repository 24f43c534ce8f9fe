/// <summary>
/// Record of 27 int fields plus the string concepts, which stays null unless it is set. The int
/// conceptCount is a separate field, and nothing here keeps it in step with that string.
/// </summary>
public class MapFloorMasterBaseModel
{
    public int version = 0;
    public int floor = 0;
    public int sectorId = 0;
    public int publishLevel = 0;
    public int stamina = 0;
    public int roomSize = 0;
    public int floorSize = 0;
    public int branchCount = 0;
    public int conceptCount = 0;
    public int level = 0;
    public int levelWidth = 0;
    public int quality = 0;
    public int dropEnemyLevel = 0;
    public int trapLevel = 0;
    public int bossIndex = 0;
    public int tradeIndex = 0;
    public int specialIndex = 0;
    public int strongIndex = 0;
    public int isTreasure = 0;
    public int mapExp = 0;
    public int enemyCount = 0;
    public int treasureRankE = 0;
    public int treasureRankD = 0;
    public int treasureRankC = 0;
    public int treasureRankB = 0;
    public int treasureRankA = 0;
    public int floorDirection = 0;
    public string concepts = null;

    public MapFloorMasterBaseModel() { }
    public MapFloorMasterBaseModel(MapFloorMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Virtual and called from the copy constructor, so a derived override runs before the derived
    /// constructor's body. Replacing it without calling the base version skips the field copy
    /// entirely.
    /// </summary>
    public virtual void ImportFromBase(MapFloorMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
