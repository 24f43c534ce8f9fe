/// <summary>
/// Texts of the game that are lists, built from the text master (TextHelper.Get).
/// </summary>
public static class Texts
{
	/// <summary>
	/// Element names indexed by (int)Types.ElementType: Undef has no name, then Red, Blue, Purple,
	/// Green and Yellow (texts 15138 to 15142, as the dress log names them).
	/// </summary>
	public static string[] ElemNames
	{
		get
		{
			return new string[]
			{
				string.Empty,
				TextHelper.Get(15138),
				TextHelper.Get(15139),
				TextHelper.Get(15140),
				TextHelper.Get(15141),
				TextHelper.Get(15142),
			};
		}
	}
}
