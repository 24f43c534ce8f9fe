/*
 * Saves every deck at once. Setup adds activeDeckId and a jagged array of unit uids per deck to
 * the base parameters, and sends them to "deckSave" without saving the request. The reply is read
 * as a plain WWWModel and cached for GetResult.
 */
using System.Collections.Generic;
using LitJson;


public class DeckSaveAllOperation : WWWOperation
{
    WWWModel result;

    public DeckSaveAllOperation()
    {
    }

    #region DeckSaveAll

    public void Setup(int activeDeckId, long[][] decks)
    {
        // アクティブデッキの変更やってるユーザーいるし、単に送りたいと思うこともあるだろうし
        this.isNeedSaveRequest = false;
        this.retryDialogType = global::Types.RetryDialogType.YesNoOrTitle;

        Dictionary<string, object> dict = CreateSerializableObject();
        dict.Add("activeDeckId", activeDeckId);
        dict.Add("decks", decks);

        SetupObject(this.urlGenerator("deckSave"), dict);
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
