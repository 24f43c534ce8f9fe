// Stand-in for Unity's engine: UnityEngine.SceneManagement. Scenes are engine assets and are not here:
// loading a scene destroys the objects that are not marked DontDestroyOnLoad (at the end of the frame)
// and raises sceneLoaded, so the host can build what that scene holds.
using System;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0 }

	public struct Scene
	{
		internal string sceneName;
		public string name { get { return sceneName; } }
	}

	public static class SceneManager
	{
		static Scene active = new Scene { sceneName = "" };
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			Debug.Log("SceneManager.LoadScene: " + sceneName);
			EngineLoop.RequestSceneLoad(() => Load(sceneName, mode));
		}

		static void Load(string sceneName, LoadSceneMode mode)
		{
			var old = active;
			if (mode == LoadSceneMode.Single)
			{
				foreach (var go in EngineLoop.RootObjects())
					if (!go.dontDestroyOnLoad) EngineLoop.DestroyNow(go);
				active = new Scene { sceneName = sceneName };
				sceneUnloaded?.Invoke(old);
			}
			var loaded = new Scene { sceneName = sceneName };
			sceneLoaded?.Invoke(loaded, mode);
			EngineLoop.Broadcast("OnLevelWasLoaded", 0);
		}
		internal static void ResetState() { active = new Scene { sceneName = "" }; }
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
}
