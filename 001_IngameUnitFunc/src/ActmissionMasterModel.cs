/// <summary>
/// Derived record that adds no fields; its second constructor builds one from a base record.
/// </summary>
public class ActmissionMasterModel : ActmissionMasterBaseModel
{
    public ActmissionMasterModel() : base() { }
    public ActmissionMasterModel(ActmissionMasterBaseModel baseModel) : base(baseModel) { }
}
