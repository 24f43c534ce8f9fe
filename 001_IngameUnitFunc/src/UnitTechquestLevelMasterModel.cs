/// <summary>
/// A master record that only wraps its base model, with an empty constructor and a copying
/// constructor.
/// </summary>
public class UnitTechquestLevelMasterModel : UnitTechquestLevelMasterBaseModel
{
    public UnitTechquestLevelMasterModel() { }
    public UnitTechquestLevelMasterModel(UnitTechquestLevelMasterBaseModel baseModel)
        : base(baseModel)
    { }
}
