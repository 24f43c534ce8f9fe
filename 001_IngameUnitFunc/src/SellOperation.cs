/*
 * Sends the unique ids of the units to sell to the sell endpoint and parses the reply as
 * UnitSellResultModel.
 */
using UnityEngine;
using static Constants;

public class SellOperation : WWWOperation
{
    private long[] uids;

    private UnitSellResultModel result = null;

    public void Setup(long[] _uids)
    {
        // isNeedSaveRequest is true for this request, unlike most other operations in this group.
        this.isNeedSaveRequest = true;
        this.retryDialogType = Constants.Types.RetryDialogType.YesNoOrTitle;
        this.uids = _uids;
        var par = this.CreateSerializableObject();
        
        par["uids"] = uids;

        this.SetupObject(this.urlGenerator("sell"), par);

    }

    public override object GetResult()
    {
        return this.result;
    }

    public override WWWModel ParseResult(string json)
    {
        this.result = LitJson.JsonMapper.ToObject<UnitSellResultModel>(json);
        return this.result;
    }
}
