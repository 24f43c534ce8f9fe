/*
 * Posts an empty WWWForm to registerReview through SetupPost, so only the URL carries meaning, and
 * parses the reply as a plain WWWModel.
 */
using static Constants;
using UnityEngine;

public class ReviewOperation : WWWOperation
{
    private WWWModel result = null;

    public void Setup(Types.RetryDialogType _retryDialogType)
    {
        this.isNeedSaveRequest = false;
        // The caller picks the retry dialog type.
        this.retryDialogType = _retryDialogType;

        var form = new WWWForm();
        this.SetupPost(this.urlGenerator("registerReview"), form);
    }

    public override object GetResult()
    {
        return this.result;
    }

    public override WWWModel ParseResult(string json)
    {
        this.result = LitJson.JsonMapper.ToObject<WWWModel>(json);
        return this.result;
    }
}
