/*
 * Claims the reward for one actmission. Setup adds actmissionId to the base parameter dictionary
 * and targets "player/actmission/receive_reward". The reply is parsed with LitJson into a model
 * holding the updated player actmissions and any info dialogs. GetResult returns that model once
 * ParseResult has run, and null before that.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class ActmissionReceiveRewardOperation : WWWOperation
{
    private ActmissionReceiveRewardOperationResultModel result;

    public ActmissionReceiveRewardOperation() { }

    #region ActmissionReceiveReward

    public void Setup(int actmissionId)
    {
        // リクエストを保存しないようにする
        this.isNeedSaveRequest = false;
        this.retryDialogType = global::Types.RetryDialogType.YesNoOrTitle;

        // パラメータ
        Dictionary<string, object> dict = CreateSerializableObject();
        dict.Add("actmissionId", actmissionId);
        SetupObject(this.urlGenerator("player/actmission/receive_reward"), dict);
    }

    public override object GetResult()
    {
        return result;
    }

    public override WWWModel ParseResult(string json)
    {
        result = JsonMapper.ToObject<ActmissionReceiveRewardOperationResultModel>(json);
        return result;
    }

    #endregion
}
