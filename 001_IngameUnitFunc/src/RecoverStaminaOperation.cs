/*
 * Posts the isGem flag to recoverStamina and parses the reply into ItemOperation.ItemResultModel
 * rather than a stamina-specific type; GetResult returns that instance once ParseResult has run,
 * and null before.
 */
using UnityEngine;

public class RecoverStaminaOperation : WWWOperation
{
    private ItemOperation.ItemResultModel result = null;

    public void Setup(bool isGem)
    {
        this.isNeedSaveRequest = false;
        this.retryDialogType = Constants.Types.RetryDialogType.YesNoOrTitle;
        var par = this.CreateSerializableObject();
        par.Add("isGem", isGem);

        this.SetupObject(this.urlGenerator("recoverStamina"),par);   
    }

    public override object GetResult()
    {
        return this.result;
    }

    public override WWWModel ParseResult(string json)
    {
        this.result = LitJson.JsonMapper.ToObject<ItemOperation.ItemResultModel>(json);
        return this.result;
    }
}
