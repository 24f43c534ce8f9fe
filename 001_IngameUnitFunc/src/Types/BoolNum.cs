namespace Types
{
	/// <summary>
	/// A flag stored as a number by the server (0 or 1).
	/// </summary>
	public enum BoolNum
	{
		False = 0,
		True = 1
	}
}
