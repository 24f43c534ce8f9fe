/// <summary>
/// Preset floor master row that only forwards construction to its base.
/// </summary>
public class PresetFloorMasterModel :
    PresetFloorMasterBaseModel
{
    public PresetFloorMasterModel()
    {
    }
    
    public PresetFloorMasterModel(PresetFloorMasterBaseModel baseModel) : base(baseModel)
    {
    }
}
