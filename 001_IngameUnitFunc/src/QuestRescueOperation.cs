/*
 * Posts the deck id to quest/rescue and maps the reply to QuestRescueOperationResult, which is
 * kept in result so GetResult can return it; GetResult returns null if called before ParseResult.
 */
using UnityEngine;

public class QuestRescueOperation : WWWOperation
{
    private QuestRescueOperationResult result = null;

    public void Setup(int deckId)
    {
        this.isNeedSaveRequest = false;
        this.retryDialogType = Constants.Types.RetryDialogType.OkOrTitle;
        var par = this.CreateSerializableObject();
        par.Add("did", deckId);

        this.SetupObject(this.urlGenerator("quest/rescue"), par);   
    }

    public override object GetResult()
    {
        return this.result;
    }

    public override WWWModel ParseResult(string json)
    {
        this.result = LitJson.JsonMapper.ToObject<QuestRescueOperationResult>(json);
        return this.result;
    }
}
