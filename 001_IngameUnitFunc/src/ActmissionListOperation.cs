/*
 * Requests the player's actmission list. Setup sends the CreateSerializableObject dictionary, with
 * nothing added, to "player/actmission/list". ParseResult maps the JSON reply to an
 * ActmissionListOperationResultModel and caches it, and GetResult returns it, or null before
 * parsing.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class ActmissionListOperation : WWWOperation
{
    private ActmissionListOperationResultModel result;

    public ActmissionListOperation() { }

    #region ActmissionList

    public void Setup()
    {
        // リクエストを保存しないようにする
        this.isNeedSaveRequest = false;
        this.retryDialogType = global::Types.RetryDialogType.YesNoOrTitle;

        // パラメータ
        Dictionary<string, object> dict = CreateSerializableObject();
        SetupObject(this.urlGenerator("player/actmission/list"), dict);
    }

    public override object GetResult()
    {
        return result;
    }

    public override WWWModel ParseResult(string json)
    {
        result = JsonMapper.ToObject<ActmissionListOperationResultModel>(json);
        return result;
    }

    #endregion
}
