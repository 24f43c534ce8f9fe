/// <summary>
/// An owned item and its count. Create sets only itemId, which leaves count at 0.
/// </summary>
public class UserItemModel
{
    public int itemId;
    public int count;

    public UserItemModel() { }
    public UserItemModel(int _itemId, int _count)
    {
        this.itemId = _itemId;
        this.count = _count;
    }

    public static UserItemModel Create(int itemId)
    {
        return new UserItemModel {
            itemId = itemId,
        };
    }
}
