/// <summary>
/// Preset room master row that only forwards construction to its base.
/// </summary>
public class PresetRoomMasterModel :
    PresetRoomMasterBaseModel
{
    public PresetRoomMasterModel()
    {
    }
    
    public PresetRoomMasterModel(PresetRoomMasterBaseModel baseModel) : base(baseModel)
    {
    }
}
