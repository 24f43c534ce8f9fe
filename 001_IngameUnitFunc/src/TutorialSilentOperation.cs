/*
 * Posts the same tutorial id form to the tutorial endpoint as TutorialOperation, the only
 * difference being that retryDialogType is None rather than YesNoOrTitle; the reply is parsed as a
 * plain WWWModel.
 */
using UnityEngine;
using static Constants;

public class TutorialSilentOperation : WWWOperation
{
    private WWWModel result = null;

    public void Setup(int tutorialId)
    {
        this.isNeedSaveRequest = false;
        this.retryDialogType = Constants.Types.RetryDialogType.None;
        var form = new UnityEngine.WWWForm();
        form.AddField("id", tutorialId);
        this.SetupPost(this.urlGenerator("tutorial"), form);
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
