/// <summary>
/// Counts about the player's units.
/// </summary>
public static class UserHelper
{
	static UserModel User
	{
		get { return SingletonMonoBehaviour<UserManager>.Instance.User; }
	}

	/// <summary>The units in the unit box (not those in stock).</summary>
	public static int GetUnitCount()
	{
		return User.GetUnitList().Count;
	}

	/// <summary>How many units the unit box holds.</summary>
	public static int GetUnitBox()
	{
		return User.unitBox;
	}

	/// <summary>The units waiting in stock (e.g. drawn while the box was full).</summary>
	public static int GetStockUnitCount()
	{
		return User.GetStockUnitList().Count;
	}
}
