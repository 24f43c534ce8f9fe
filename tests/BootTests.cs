/*
 * Boots the game from a blank state into the debug start scene, then checks the hosts it loads and
 * a reboot that keeps the chosen host. StartFresh resets the frame loop, the reboot host key and
 * PlayerPrefs and sets a new temp folder for persistent data. BootToDebugStart builds the init
 * scene and steps frames until the start menu draws.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The start as the host joins it: the init scene's objects, Bootstrap.Start, GameRuleManager.Boot, the first scene.</summary>
public class BootTests
{
	internal static void StartFresh()
	{
		EngineLoop.Reset();
		// A static of the game's that outlives a reboot, as in the player.
		DebugManager.RebootHostKey = null;
		// The GUID-named folder differs on each call, so files written by an earlier test are not
		// found.
		var data = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", data);
		PlayerPrefs.DeleteAll();
	}

	internal static void BootToDebugStart()
	{
		StartFresh();
		Program.BuildInitScene(Constants.Scene.DebugStart);
		// Fails the test after 120 frames instead of hanging.
		Assert.True(EngineLoop.RunUntil(() => GUIRecorder.LastFrame.Contains("Button:GAME START"), 120));
	}

	[Fact]
	public void BootLoadsTheShippedHostsAndShowsTheDebugStartMenu()
	{
		BootToDebugStart();

		var hosts = SingletonMonoBehaviour<MasterManager>.Instance.HostMasters;
		Assert.Equal(new[] { "custom", "stable" }, hosts.Keys.OrderBy(k => k).ToArray());
		Assert.Equal(Constants.Scene.DebugStart, SingletonMonoBehaviour<SceneManager>.Instance.CurrentScene);
		var scene = SingletonMonoBehaviour<SceneManager>.Instance.GetCurrentScene<DebugStartSceneController>();
		Assert.Same(SingletonMonoBehaviour<SceneManager>.Instance.sceneRoot.transform, scene.transform.parent);
		Assert.Contains(GUIRecorder.LastFrame, l => l.StartsWith("Label:") && l.Contains("Host Key: stable"));
	}

	[Fact]
	public void RebootComesBackToTheFirstSceneWithTheChosenHost()
	{
		BootToDebugStart();
		SingletonMonoBehaviour<DebugManager>.Instance.HostKey = "custom";
		SingletonMonoBehaviour<GameRuleManager>.Instance.OnDebugStart();
		// Kept so the wait below can see the reboot destroy it; a destroyed Unity object compares
		// equal to null.
		var firstScene = SingletonMonoBehaviour<SceneManager>.Instance.GetCurrentScene<DebugStartSceneController>();

		SingletonMonoBehaviour<GameRuleManager>.Instance.Reboot();

		Assert.True(EngineLoop.RunUntil(() => firstScene == null && UnityEngine.Object.FindObjectOfType<DebugStartSceneController>() != null, 300));
		// One more frame, so the new scene has drawn its menu before the recorded frame is read.
		EngineLoop.Step();
		Assert.Equal("custom", SingletonMonoBehaviour<DebugManager>.Instance.HostKey);
		Assert.NotNull(SingletonMonoBehaviour<SceneManager>.Instance.GetCurrentScene<DebugStartSceneController>());
		Assert.Contains("Button:GAME START", GUIRecorder.LastFrame);
	}
}
