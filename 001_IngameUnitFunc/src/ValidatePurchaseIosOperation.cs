/*
 * Sends an iOS product id and receipt to purchase/purchaseIos and parses the reply into
 * ValidatePurchaseResultModel; it mirrors the Android operation except that productId takes the
 * place of signature.
 */
using static Constants;

public class ValidatePurchaseIosOperation : WWWOperation
{
    private ValidatePurchaseResultModel result = null;

    public void Setup(string productId, string receipt) {
        // The predicate accepts the same three purchase response codes as the Android operation,
        // PurchaseAlreadyDone, PurchaseInvalidReceipt and InvalidProductId, and returns false for
        // all others.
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
        par.Add("productId", productId);
        par.Add("receipt", receipt);
        this.SetupObject(this.urlGenerator("purchase/purchaseIos"), par);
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
