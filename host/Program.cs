// The start: does Unity's part and no more. It builds the objects that the init scene holds, sets
// Bootstrap.initialScene and runs the frame loop of the UnityEngine stand-in.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Program
{
	static bool isSceneLoadJoined;

	/// <summary>Builds the init scene's objects: SceneManager with its roots, then Bootstrap.</summary>
	public static Bootstrap BuildInitScene(Constants.Scene initialScene)
	{
		if (!isSceneLoadJoined) {
			// A level load (the reboot) gives the loaded Unity scene its objects again.
			isSceneLoadJoined = true;
			UnityEngine.SceneManagement.SceneManager.sceneLoaded += (loaded, mode) => {
				if (loaded.name == Defs.UnitySceneName.Reboot) {
					new GameObject("Reboot").AddComponent<RebootSceneController>();
				} else if (loaded.name == Defs.UnitySceneName.Init) {
					BuildInitScene(initialScene);
				}
			};
		}
		var sceneManager = new GameObject("SceneManager").AddComponent<SceneManager>();
		sceneManager.sceneRoot = new GameObject("SceneRoot");
		sceneManager.uiRoot = new GameObject("UIRoot");
		sceneManager.systemViewObj = new GameObject("SystemView");

		// The debug menu with the roots its inspector fields name; the blocker takes touches while it shows.
		var debugObject = new GameObject("DebugManager");
		debugObject.SetActive(false);
		var debugManager = debugObject.AddComponent<DebugManager>();
		var inputBlocker = new GameObject("InputBlocker");
		inputBlocker.AddComponent<BoxCollider>();
		inputBlocker.transform.parent = debugObject.transform;
		SetField(debugManager, "debugRoot", new GameObject("DebugRoot"));
		SetField(debugManager, "viewRoot", new GameObject("ViewRoot"));
		SetField(debugManager, "inputBlockerObj", inputBlocker);
		debugObject.SetActive(true);

		// The first scene's prefab holds only its controller.
		Resources.AddPrefab(ResourceHelper.GetScenePrefabPath(SceneHelper.GetPrefabName(Constants.Scene.DebugStart)), typeof(DebugStartSceneController));

		var bootObject = new GameObject("Bootstrap");
		bootObject.SetActive(false);
		var bootstrap = bootObject.AddComponent<Bootstrap>();
		SetField(bootstrap, "initialScene", initialScene);
		bootObject.SetActive(true);
		return bootstrap;
	}

	static void SetField(object target, string name, object value)
	{
		target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
	}

	/// <summary>
	/// Arguments: the first scene (or mainTestPlugin, 002_part's screen), the frame count, then the labels of
	/// IMGUI buttons to press one after another. The game server stand-in runs in-process.
	/// </summary>
	public static int Main(string[] args)
	{
		var frames = args.Length > 1 ? int.Parse(args[1]) : 300;
		using (var server = new GameServer.Server(Constants.IniFileUrl)) {
			server.Start();
			if (args.Length > 0 && args[0] == nameof(mainTestPlugin)) {
				Debug.Log("host: " + nameof(mainTestPlugin));
				new GameObject("main").AddComponent<mainTestPlugin>();
			} else {
				var scene = args.Length > 0 ? (Constants.Scene)Enum.Parse(typeof(Constants.Scene), args[0]) : Constants.Scene.DebugStart;
				Debug.Log("host: init scene, initial scene " + scene);
				BuildInitScene(scene);
			}
			for (var i = 0; i < frames; i++) {
				EngineLoop.Step();
			}
			Report(server, 0);
			for (var i = 2; i < args.Length; i++) {
				var answered = server.Answered.Count;
				Debug.Log("host: press " + args[i]);
				GUIRecorder.Press(args[i]);
				Settle(server);
				Report(server, answered);
			}
		}
		return 0;
	}

	/// <summary>Runs frames until the server has answered nothing new for two seconds of game time.</summary>
	static void Settle(GameServer.Server server)
	{
		var quiet = 0;
		var answered = -1;
		for (var i = 0; i < 6000 && quiet < 120; i++) {
			EngineLoop.Step();
			quiet = server.Answered.Count == answered ? quiet + 1 : 0;
			answered = server.Answered.Count;
		}
	}

	static void Report(GameServer.Server server, int from)
	{
		var sceneManager = UnityEngine.Object.FindObjectOfType<SceneManager>();
		Debug.Log("host: ran " + Time.frameCount + " frames; current scene " + (sceneManager == null ? "none" : sceneManager.CurrentScene.ToString()));
		if (sceneManager != null && WWWHelper.GetUid() != 0) {
			Debug.Log("host: player " + WWWHelper.GetUid() + " " + SingletonMonoBehaviour<UserManager>.Instance.UserName);
		}
		foreach (var request in server.Answered.Skip(from).ToList()) {
			Debug.Log("host: answered " + request);
		}
		foreach (var line in GUIRecorder.LastFrame) {
			Debug.Log("host: drawn " + line);
		}
	}
}
