/// <summary>
/// Groups of response codes, by the ranges of Types.ResponseCode.
/// </summary>
public static class ResponseCodeHelper
{
	/// <summary>20000 to 20999: maintenance, ban, client version and data update (back to the title or home).</summary>
	public static bool IsMaintenanceGroup(Types.ResponseCode code)
	{
		return 20000 <= (int)code && (int)code <= 20999;
	}

	/// <summary>1901 to 1999: the purchase was cancelled, blocked or failed on the device.</summary>
	public static bool IsClPurchaseSystemGroup(Types.ResponseCode code)
	{
		return 1901 <= (int)code && (int)code <= 1999;
	}
}
