/// <summary>
/// What the build is, as plain values instead of compiler symbols. This is the debug build started
/// from the debug start menu (DEBUG), outside the editor and not for a device.
/// </summary>
public static class BuildFlags
{
	public const bool DEBUG = true;
	public const bool RELEASE = false;
	public const bool UNITY_EDITOR = false;
	public const bool UNITY_ANDROID = false;
	public const bool UNITY_IPHONE = false;
}
