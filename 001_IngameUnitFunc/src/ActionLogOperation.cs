/*
 * Sends a request to the "actionLog" endpoint with no parameters. ParseResult turns the JSON reply
 * into an ActionLogResultModel with LitJson and caches it. GetResult returns that cached object,
 * or null if ParseResult has not run.
 */
using LitJson;
using UnityEngine;

/// <summary>
/// 行動ログの送信
/// </summary>
public class ActionLogOperation : WWWOperation
{
    ActionLogResultModel result;

    public ActionLogOperation()
    {
    }

    #region ActionLog

    public void Setup()
    {
        // ログAPI自身を保存しないようにする
        this.isNeedSaveRequest = false;
        // ユーザに選択させる
        this.retryDialogType = global::Types.RetryDialogType.YesNoOrTitleOrAny;

        SetupObject(this.urlGenerator("actionLog"), null);
    }

    public override object GetResult()
    {
        return result;
    }

    public override WWWModel ParseResult(string json)
    {
        result = JsonMapper.ToObject<ActionLogResultModel>(json);
        return result;
    }

    #endregion
}
