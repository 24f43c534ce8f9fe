/*
 * Sends a continue request for the given deck and the gem count from before continuing to
 * quest/continue, then deserializes the JSON reply into QuestContinueOperationResult; Setup must
 * run first, and GetResult stays null until ParseResult has run.
 */
using UnityEngine;

public class QuestContinueOperation : WWWOperation
{
    private QuestContinueOperationResult result = null;

    public void Setup(int deckId,int beforeGem)
    {
        this.isNeedSaveRequest = false;
        this.retryDialogType = Constants.Types.RetryDialogType.OkOrTitle;
        var par = this.CreateSerializableObject();
        par.Add("did", deckId);
        par.Add("gem",beforeGem);
        this.SetupObject(this.urlGenerator("quest/continue"), par);   
    }

    public override object GetResult()
    {
        return this.result;
    }

    public override WWWModel ParseResult(string json)
    {
        this.result = LitJson.JsonMapper.ToObject<QuestContinueOperationResult>(json);
        return this.result;
    }
}
