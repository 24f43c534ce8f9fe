/// <summary>
/// Record of four int fields, each defaulting to 0, copied through the virtual ImportFromBase.
/// </summary>
public class MapPatternConstantMasterBaseModel
{
    public int patternId = 0;
    public int mapFloorVer = 0;
    public int reincarnateType = 0;
    public int reincarnateMapPattern = 0;

    public MapPatternConstantMasterBaseModel() { }
    public MapPatternConstantMasterBaseModel(MapPatternConstantMasterBaseModel model) { ImportFromBase(model); }
    
    /// <summary>
    /// Runs during base construction, before any derived constructor's body.
    /// </summary>
    public virtual void ImportFromBase(MapPatternConstantMasterBaseModel model)
    {
        ObjectHelper.ShallowCopyFields(this, model);
    }
}
