/*
 * Fetches the player's emblems from "player/emblem/list". Setup sets page and items to 0 through
 * the indexer, which overwrites any keys of those names in the base dictionary. The reply becomes
 * an EmblemListOperationResultModel, which GetResult returns.
 */
using System.Collections.Generic;
using LitJson;

public class EmblemListOperation : WWWOperation
{
    EmblemListOperationResultModel result;

    public EmblemListOperation()
    {
    }

    #region EmblemList

    public void Setup()
    {
        // リクエストを保存しないようにする
        this.isNeedSaveRequest = false;
        this.retryDialogType = global::Types.RetryDialogType.YesNoOrTitle;

        Dictionary<string, object> dict = CreateSerializableObject();

        // 暫定
        dict["page"] = 0;
        dict["items"] = 0;

        SetupObject(this.urlGenerator("player/emblem/list"), dict);
    }

    public override object GetResult()
    {
        return result;
    }

    public override WWWModel ParseResult(string json)
    {
        result = JsonMapper.ToObject<EmblemListOperationResultModel>(json);

        return result;
    }

    #endregion
}
