/*
 * Posts a tutorial id as the id form field to the tutorial endpoint and parses the reply as a
 * plain WWWModel; TutorialSilentOperation sends the same request but with no retry dialog.
 */
using static Constants;

public class TutorialOperation : WWWOperation
{
    private WWWModel result = null;

    public void Setup(int tutorialId)
    {
        this.isNeedSaveRequest = false;
        this.retryDialogType = Constants.Types.RetryDialogType.YesNoOrTitle;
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
