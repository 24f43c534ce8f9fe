/// <summary>
/// Constants of the floor map.
/// </summary>
public static class MapConst
{
	/// <summary>
	/// An item bonus is shown as this many boxes, whatever the item count.
	/// </summary>
	public const int BONUS_BOX_ITEM_CNT = 1;
}
