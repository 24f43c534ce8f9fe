/*
 * Asks quest/restart to resume the given deck, passing the caller's isNeedData flag to the server,
 * and parses the reply as StartOperationResult.
 */
using UnityEngine;
using static Constants;
using QuestIngameConcepts;

public class QuestRestartOperation : WWWOperation
{
    private StartOperationResult result = null;

    public void Setup(int did, bool isNeedData)
    {
        this.isNeedSaveRequest = false;
        this.retryDialogType = Types.RetryDialogType.YesNoOrTitleOrAny;
        var par = this.CreateSerializableObject();
        par.Add("did", did);
        par.Add("isNeedData", isNeedData);
        this.SetupObject(this.urlGenerator("quest/restart"), par);
    }

    public override object GetResult()
    {
        return this.result;
    }

    public override WWWModel ParseResult(string json)
    {
        // GetResult hands back this same StartOperationResult instance, or null if ParseResult has
        // not run yet.
        this.result = LitJson.JsonMapper.ToObject<StartOperationResult>(json);
        return this.result;
    }
}
