/// <summary>
/// Flags the server sends as numbers (0 false, anything else true).
/// </summary>
public static class BoolHelper
{
	public static bool ToBool(byte value)
	{
		return value != 0;
	}

	public static bool ToBool(int value)
	{
		return value != 0;
	}

	public static byte ToByte(bool value)
	{
		return value ? (byte)1 : (byte)0;
	}
}
