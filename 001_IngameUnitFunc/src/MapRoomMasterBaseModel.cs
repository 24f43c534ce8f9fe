/// <summary>
/// Record of 16 int fields, each defaulting to 0, with a copy constructor routed through
/// ImportFromBase. Values are stored and copied without validation.
/// </summary>
public class MapRoomMasterBaseModel
{
    public int id = 0;
    public int patternId = 0;
    public int conceptId = 0;
    public int weight = 0;
    public int sectorOverlap = 0;
    public int floorOverlap = 0;
    public int isClosable = 0;
    public int roomSize = 0;
    public int startPriority = 0;
    public int exitPriority = 0;
    public int enemyPopType = 0;
    public int roomFunction = 0;
    public int openFunction = 0;
    public int roomLog = 0;
    public int openLog = 0;
    public int setupId = 0;

    public MapRoomMasterBaseModel() { }
    public MapRoomMasterBaseModel(MapRoomMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Virtual and called from the copy constructor, so a derived override runs before the derived
    /// constructor's body.
    /// </summary>
    public virtual void ImportFromBase(MapRoomMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
