/*
 * Posts the deck id to quest/reset and keeps the reply only as a base WWWModel, so callers get no
 * reset-specific fields; unlike rescue and continue, it uses the YesNoOrTitleOrAny retry dialog.
 */
using UnityEngine;

public class QuestResetOperation : WWWOperation
{
    private WWWModel result = null;

    public void Setup(int deckId)
    {
        this.isNeedSaveRequest = false;
        this.retryDialogType = Constants.Types.RetryDialogType.YesNoOrTitleOrAny;
        var par = this.CreateSerializableObject();
        par.Add("did", deckId);

        this.SetupObject(this.urlGenerator("quest/reset"), par);   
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
