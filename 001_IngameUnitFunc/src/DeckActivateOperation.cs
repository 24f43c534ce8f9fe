/*
 * Marked obsolete. Sends deckId as a WWWForm field through SetupPost to "deckActivate", leaving
 * isNeedSaveRequest and retryDialogType at their inherited values. The reply is parsed as a plain
 * WWWModel.
 */
using System;
using LitJson;
using UnityEngine;

[Obsolete]
public class DeckActivateOperation : WWWOperation
{
    WWWModel result;

    public DeckActivateOperation()
    {
    }

    #region DeckDeckActivate

    public void Setup(int deckId)
    {
        var post = new WWWForm();
        post.AddField("deckId", deckId);

        SetupPost(this.urlGenerator("deckActivate"), post);
    }

    public override object GetResult()
    {
        return result;
    }

    public override WWWModel ParseResult(string json)
    {
        result = JsonMapper.ToObject<WWWModel>(json);
        return result;
    }

    #endregion
}
