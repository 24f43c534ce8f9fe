// Stand-in for Unity's engine: UnityEngine.SceneManagement. Scenes are engine assets and are not here:
// loading a scene destroys the objects that are not marked DontDestroyOnLoad (at the end of the frame)
// and raises sceneLoaded, so the host can build what that scene holds.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	public struct Scene
	{
		internal string sceneName;
		internal int index;
		public string name { get { return sceneName; } }
		public int buildIndex { get { return index; } }
		public string path { get { return sceneName == null ? "" : "Assets/Scenes/" + sceneName + ".unity"; } }
		public bool isLoaded { get { return sceneName != null; } }
		public bool IsValid() { return sceneName != null; }
		public GameObject[] GetRootGameObjects() { return new List<GameObject>(EngineLoop.RootObjects()).ToArray(); }
	}

	public static class SceneManager
	{
		static Scene active = new Scene { sceneName = "", index = 0 };
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene> sceneUnloaded;
		public static int sceneCount { get { return 1; } }

		public static Scene GetActiveScene() { return active; }
		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
		public static void LoadScene(int sceneBuildIndex) { LoadScene("scene" + sceneBuildIndex, LoadSceneMode.Single); }
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			Debug.Log("SceneManager.LoadScene: " + sceneName);
			EngineLoop.RequestSceneLoad(() => Load(sceneName, mode));
		}
		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			var op = new AsyncOperation();
			EngineLoop.RequestSceneLoad(() => { Load(sceneName, mode); op.Complete(); });
			return op;
		}

		static void Load(string sceneName, LoadSceneMode mode)
		{
			var old = active;
			if (mode == LoadSceneMode.Single)
			{
				foreach (var go in EngineLoop.RootObjects())
					if (!go.dontDestroyOnLoad) EngineLoop.DestroyNow(go);
				active = new Scene { sceneName = sceneName, index = 0 };
				Time.LevelLoaded();
				sceneUnloaded?.Invoke(old);
			}
			var loaded = new Scene { sceneName = sceneName, index = 0 };
			sceneLoaded?.Invoke(loaded, mode);
			EngineLoop.Broadcast("OnLevelWasLoaded", 0);
		}
		internal static void ResetState() { active = new Scene { sceneName = "", index = 0 }; }
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
}
