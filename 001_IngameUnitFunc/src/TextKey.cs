/// <summary>
/// Ids of the text master (TextHelper.Get) under a name. Map screens use the 17000 range.
/// </summary>
public static class TextKey
{
	/// <summary>Map creation: no item can be used on this map.</summary>
	public const int Item_CreateNoneItem = 17020;
}
