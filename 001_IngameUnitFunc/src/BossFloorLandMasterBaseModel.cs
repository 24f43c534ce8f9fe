/// <summary>
/// Record of one int and one string, where landMapping stays null unless it is set or copied; it
/// has a default constructor and a copy constructor.
/// </summary>
public class BossFloorLandMasterBaseModel
{
    public int landId = 0;
    public string landMapping = null;

    public BossFloorLandMasterBaseModel() { }
    public BossFloorLandMasterBaseModel(BossFloorLandMasterBaseModel model) { ImportFromBase(model); }
    
    public virtual void ImportFromBase(BossFloorLandMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
