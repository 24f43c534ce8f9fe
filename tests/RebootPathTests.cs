/*
 * Tests GameRuleManager's error handling: cancels, other exceptions, Reboot and broken save data.
 * Each test boots to the debug start scene first. CaptureLog sends console output and errors into
 * one buffer, and the tests check that buffer for exception text and the common dialog's prefab
 * path. Save checks read PlayerPrefs under the host key plus "_general".
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>GameRuleManager's error end: TryAction, CatchForReboot and Reboot.</summary>
public class RebootPathTests
{
	static GameRuleManager Rules { get { return SingletonMonoBehaviour<GameRuleManager>.Instance; } }

	static string GeneralKey { get { return SingletonMonoBehaviour<DebugManager>.Instance.HostKey + "_general"; } }

	internal static string CaptureLog(Action action)
	{
		var log = new StringWriter();
		// Both streams are kept so the finally block restores them even when the action throws,
		// for example on a failed assertion.
		var (output, error) = (Console.Out, Console.Error);
		Console.SetOut(log);
		Console.SetError(log);
		try {
			action();
		} finally {
			Console.SetOut(output);
			Console.SetError(error);
		}
		return log.ToString();
	}

	[Fact]
	public void ACancelEndsQuietlyAndAnyOtherErrorAsksForAReboot()
	{
		BootTests.BootToDebugStart();

		// A cancel passes only if the log has neither exception text nor any dialog path.
		var log = CaptureLog(() => Rules.TryAction(() => { throw new Exceptions.CancelException(null); }));
		Assert.DoesNotContain("Exception", log);
		Assert.DoesNotContain("Dialog", log);

		log = CaptureLog(() => Rules.TryAction(() => { throw new InvalidOperationException("broken rule"); }));
		Assert.Contains("broken rule", log);
		Assert.Contains("Prefabs/Dialog/CommonDialog", log);
	}

	[Fact]
	public void RebootWritesPendingSaveData()
	{
		BootTests.BootToDebugStart();
		var saves = SingletonMonoBehaviour<SaveManager>.Instance;
		saves.SaveData.userLv = 9;
		// The dirty flag marks unsaved data, so Reboot must write it out and then clear the flag.
		saves.IsDirtySaveData = true;

		Rules.Reboot();

		Assert.Contains("\"userLv\":9", PlayerPrefs.GetString(GeneralKey));
		Assert.False(saves.IsDirtySaveData);
	}

	[Fact]
	public void AnUnreadableSaveRecordStillBootsOnNewDataAndAsksForAReboot()
	{
		BootTests.BootToDebugStart();
		var key = GeneralKey;
		BootTests.StartFresh();
		// The value breaks off inside an array, so it cannot parse as JSON.
		PlayerPrefs.SetString(key, "{\"version\":[broken");

		var log = CaptureLog(() => {
			Program.BuildInitScene(Constants.Scene.DebugStart);
			Assert.True(EngineLoop.RunUntil(() => GUIRecorder.LastFrame.Contains("Button:GAME START"), 120));
		});

		var saveData = SingletonMonoBehaviour<SaveManager>.Instance.SaveData;
		// A current version and a new login id show that fresh data replaced the broken record.
		Assert.Equal(Constants.SAVEDATA_VERSION, saveData.version);
		Assert.False(string.IsNullOrEmpty(saveData.uuid));
		Assert.Contains("Prefabs/Dialog/CommonDialog", log);
	}
}
