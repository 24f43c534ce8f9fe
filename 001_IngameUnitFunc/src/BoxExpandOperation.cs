/*
 * Asks the server to set the unit box to a new size. Setup sends only newUnitBox to "boxExpand",
 * in a plain dictionary rather than one from CreateSerializableObject. The reply is parsed as a
 * GemResultModel and cached for GetResult.
 */
using System.Collections.Generic;


/// <summary>
/// ユニットボックスの拡張
/// </summary>
public class BoxExpandOperation : WWWOperation
{
    GemResultModel result;

    public BoxExpandOperation()
    {
    }

    #region BoxExpand

    public void Setup(int newUnitBox)
    {
        // 保存しない
        this.isNeedSaveRequest = false;
        this.retryDialogType = global::Types.RetryDialogType.YesNoOrTitle;

        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("newUnitBox", newUnitBox);

        SetupObject(this.urlGenerator("boxExpand"), dict);
    }

    public override object GetResult()
    {
        return result;
    }

    public override WWWModel ParseResult(string json)
    {
        result = LitJson.JsonMapper.ToObject<GemResultModel>(json);
        return result;
    }

    #endregion
}
