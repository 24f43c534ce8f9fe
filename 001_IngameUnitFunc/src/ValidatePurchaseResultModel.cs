/// <summary>
/// Reply model extending WWWModel with two integer fields, gem and increaseGem.
/// </summary>
public class ValidatePurchaseResultModel : WWWModel
{
    public int gem;
    public int increaseGem;
}
