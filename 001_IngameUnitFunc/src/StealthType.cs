/// <summary>
/// How a trap hides from units (TrapMasterBaseModel.stealthType); None is a trap in plain sight.
/// </summary>
public static class StealthType
{
	public const int None = 0;
}
