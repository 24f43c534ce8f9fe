/// <summary>
/// Reward entry made of an item id, its lv and its cnt.
/// </summary>
public class RewardItemModel
{
    public int itemId;
    public int lv;
    public int cnt;
}
