/// <summary>
/// Names of the scene prefabs.
/// </summary>
public static class SceneHelper
{
	/// <summary>The prefab of a scene, e.g. "TitleScene" for Constants.Scene.Title (see ResourceHelper.GetScenePrefabPath).</summary>
	public static string GetPrefabName(Constants.Scene scene)
	{
		return scene.ToString() + "Scene";
	}
}
