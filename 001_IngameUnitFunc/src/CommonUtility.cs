using UnityEngine;

/// <summary>
/// Helpers the scenes share.
/// </summary>
public static class CommonUtility
{
	/// <summary>
	/// Loads the Unity scene of the name in place of the current one; with isUnloadUnusedAssets the
	/// assets nothing uses any more are released first.
	/// </summary>
	public static void SafeLoadScene(string sceneName, bool isUnloadUnusedAssets)
	{
		if (isUnloadUnusedAssets)
		{
			Resources.UnloadUnusedAssets();
		}
		Application.LoadLevel(sceneName);
	}
}
