/*
 * Sends an Android purchase signature and receipt to purchase/purchaseAndroid and parses the reply
 * into ValidatePurchaseResultModel.
 */
using static Constants;

public class ValidatePurchaseAndroidOperation : WWWOperation
{
    private ValidatePurchaseResultModel result = null;
	
    public void Setup(string signature, string receipt)
    {
        // isSkipErrorFunc returns true for exactly three response codes, PurchaseAlreadyDone,
        // PurchaseInvalidReceipt and InvalidProductId, and false for every other code; it is set
        // before the request is built, and each Setup call replaces any earlier predicate.
        isSkipErrorFunc = code => 
        {
            switch (code)
            {
                case Types.ResponseCode.PurchaseAlreadyDone:
                case Types.ResponseCode.PurchaseInvalidReceipt:
                case Types.ResponseCode.InvalidProductId:
                    return true;
                default:
                    return false;
            }
        };
        this.isNeedSaveRequest = false;
        this.retryDialogType = Constants.Types.RetryDialogType.YesNoOrTitleOrAny;
        var par = this.CreateSerializableObject();
        par.Add("signature", signature);
        par.Add("receipt", receipt);
        this.SetupObject(this.urlGenerator("purchase/purchaseAndroid"), par);   
    }

    public override object GetResult()
    {
        return this.result;
    }

    public override WWWModel ParseResult(string json)
    {
        this.result = LitJson.JsonMapper.ToObject<ValidatePurchaseResultModel>(json);
        return this.result;
    }
}
