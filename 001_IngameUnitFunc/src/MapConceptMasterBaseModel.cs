/// <summary>
/// Record of 23 int fields, each defaulting to 0, with a default constructor and a copy
/// constructor. Values are stored and copied without validation, so weights and priorities may hold
/// any int, including negatives.
/// </summary>
public class MapConceptMasterBaseModel
{
    public int id = 0;
    public int patternId = 0;
    public int weight = 0;
    public int sectorUnique = 0;
    public int floorUnique = 0;
    public int isClosable = 0;
    public int roomSize = 0;
    public int startPriority = 0;
    public int exitPriority = 0;
    public int enemyPopType = 0;
    public int roomFunction = 0;
    public int openFunction = 0;
    public int roomLog = 0;
    public int openLog = 0;
    public int enemySpecial = 0;
    public int treasureSpecial = 0;
    public int trapSpecial = 0;
    public int setupId = 0;
    public int presetRoom = 0;
    public int enemyWeight = 0;
    public int trapWeight = 0;
    public int treasureWeight = 0;
    public int rareTreasureCount = 0;

    public MapConceptMasterBaseModel() { }
    public MapConceptMasterBaseModel(MapConceptMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Virtual and called from the copy constructor, so a derived override runs before the derived
    /// constructor's body. Replacing it without calling the base version leaves every field at 0.
    /// </summary>
    public virtual void ImportFromBase(MapConceptMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
