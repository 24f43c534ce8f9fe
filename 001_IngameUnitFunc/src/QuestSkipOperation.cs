/*
 * Posts a quest skip to quest/skip with quest, deck, supporter and skip item identifiers and
 * parses the reply as ResultOperationResult, the same type that quest/result and quest/fail
 * replies use.
 */
using UnityEngine;
using QuestResult;
using QuestList;

public class QuestSkipOperation : WWWOperation
{
    private ResultOperationResult result = null;

    public void Setup(int qid, int fid, int did, int rid, int rdid,  FriendModel supporter, int skipItemId, int debug)
    {
        this.isNeedSaveRequest = false;
        this.retryDialogType = Constants.Types.RetryDialogType.YesNoOrTitle;
        var par = this.CreateSerializableObject();
        par.Add("qid", qid);
        par.Add("fid", fid);
        par.Add("did", did);
        par.Add("rid", rid);
        par.Add("rdid", rdid);
        par.Add("supporter", supporter);
        par.Add("skipItemId", skipItemId);
        // The debug key is sent only when debug equals 1; 0 or any other value leaves it out of
        // the request entirely.
        if (debug == 1)
            par.Add("debug", debug);

        this.SetupObject(this.urlGenerator("quest/skip"), par);  
    }

    public override object GetResult()
    {
        return this.result;
    }

    public override WWWModel ParseResult(string json)
    {
        this.result = LitJson.JsonMapper.ToObject<ResultOperationResult>(json);
        return this.result;
    }
}
