/// <summary>
/// 操作手順.json の形は一部イレギュラー
/// ActmissionListOperationResultModel と同じ
/// </summary>
public class ActmissionReceiveRewardOperationResultModel : WWWModel
{
    /// <summary>
    /// Field names must match response keys. A key missing from the response leaves its field null.
    /// </summary>
    public ActmissionWihtPlayerModel[] playerActmissions;
    public TextDialogDataModel[] infoDialogs;
}
