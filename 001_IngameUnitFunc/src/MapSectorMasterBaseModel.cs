/// <summary>
/// Record of 14 int fields, each defaulting to 0, with a default constructor and a copy
/// constructor. Values such as floorStart and floorCount are stored with no range checks.
/// </summary>
public class MapSectorMasterBaseModel
{
    public int id = 0;
    public int clusterId = 0;
    public int rankPublish = 0;
    public int floorStart = 0;
    public int floorCount = 0;
    public int stamina = 0;
    public int turn = 0;
    public int turnUp = 0;
    public int roomSize = 0;
    public int floorSize = 0;
    public int level = 0;
    public int levelUp = 0;
    public int bossIndex = 0;
    public int isBranch = 0;

    public MapSectorMasterBaseModel() { }
    public MapSectorMasterBaseModel(MapSectorMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Runs from the copy constructor before any derived constructor body; overrides decide what is
    /// copied.
    /// </summary>
    public virtual void ImportFromBase(MapSectorMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
