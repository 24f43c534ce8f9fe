/// <summary>
/// 操作手順.json の形は一部イレギュラー
/// </summary>
public class ActmissionListOperationResultModel : WWWModel
{
    /// <summary>
    /// Filled by LitJson by field name, so renaming this field breaks parsing.
    /// </summary>
    public ActmissionWihtPlayerModel[] playerActmissions;
}
