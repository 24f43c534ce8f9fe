/// <summary>
/// Small response and log types for the player name, a data inheritance issue and purchase history.
/// </summary>
public class PlayerNameResultModel : WWWModel
{
    public string name;
}

public class PlayerInheritIssueResultModel : WWWModel
{
    public PlayerDataInheritBaseModel inherit;
}

public class PurchaseLogModel
{
    public System.DateTime date; // 購入日
    public int gem; // 消化ジェム数
}

public class PurchaseLogResultModel : WWWModel
{
    public PurchaseLogModel[] logs;
}
