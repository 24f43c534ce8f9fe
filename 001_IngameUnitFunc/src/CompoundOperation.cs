/*
 * Sends a compound request to "compound" for one base unit, as "uid", and its material units, as
 * "uids". It sets isNeedSaveRequest to true, whereas the other Setup methods here that set it use
 * false. The reply becomes a UnitCompoundResultModel, which GetResult returns after ParseResult.
 */
using System.Collections.Generic;

public class CompoundOperation : WWWOperation
{
    private long baseUid;
    private long[] materialUids;
    private UnitCompoundResultModel result;

    public CompoundOperation()
    {
    }

    public void Setup(long _baseUid, long[] _materialUids)
    {
        this.isNeedSaveRequest = true;
        this.retryDialogType = global::Types.RetryDialogType.YesNoOrTitle;

        baseUid = _baseUid;
        materialUids = _materialUids;

        Dictionary<string, object> dict = new Dictionary<string, object>();
        dict.Add("uid", baseUid);
        dict.Add("uids", materialUids);

        SetupObject(this.urlGenerator("compound"), dict);
    }

    public override object GetResult()
    {
        return result;
    }

    public override WWWModel ParseResult(string json)
    {
        result = LitJson.JsonMapper.ToObject<UnitCompoundResultModel>(json);
        return result;
    }
}
