/// <summary>
/// The game's server-side-style logger: lines go to the Unity console as warnings, since they
/// report data the game found wrong.
/// </summary>
public static class SLogger
{
	public static void Log(string message)
	{
		UnityEngine.Debug.LogWarning(message);
	}
}
