/// <summary>
/// Debug output of the battle, named by files that alias it as Debug; it writes to the Unity
/// console.
/// </summary>
public static class GBDebug
{
	public static void Log(object message)
	{
		UnityEngine.Debug.Log(message);
	}

	public static void LogWarning(object message)
	{
		UnityEngine.Debug.LogWarning(message);
	}

	public static void LogError(object message)
	{
		UnityEngine.Debug.LogError(message);
	}
}
