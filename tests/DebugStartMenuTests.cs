/*
 * Presses debug start menu buttons by their drawn labels, then checks the state they change and
 * the redrawn menu.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class DebugStartMenuTests
{
	[Fact]
	public void AHostButtonChoosesThatHost()
	{
		BootTests.BootToDebugStart();
		// The custom host's button is found by its label in the drawn frame and pressed without
		// the Button: prefix.
		var button = GUIRecorder.LastFrame.Single(l => l.StartsWith("Button:") && l.Contains("custom - "));

		GUIRecorder.Press(button.Substring("Button:".Length));
		EngineLoop.Step();
		EngineLoop.Step();

		Assert.Equal("custom", SingletonMonoBehaviour<DebugManager>.Instance.HostKey);
		Assert.Contains(GUIRecorder.LastFrame, l => l.Contains("Host Key: custom"));
	}

	[Fact]
	public void ClearLocalGeneralSaveDataResetsTheSaveData()
	{
		BootTests.BootToDebugStart();
		var saveManager = SingletonMonoBehaviour<SaveManager>.Instance;
		saveManager.SaveData.userLv = 42;
		saveManager.Save();

		GUIRecorder.Press("Clear Local GeneralSaveData");
		EngineLoop.Step();
		EngineLoop.Step();

		Assert.Equal(0, saveManager.SaveData.userLv);
		// Reloading shows the cleared data was also written out, not only reset in memory.
		saveManager.Load();
		Assert.Equal(0, saveManager.SaveData.userLv);
		Assert.Contains(GUIRecorder.LastFrame, l => l.Contains("Last Command: ") && l.Contains("Clear Local GeneralSaveData"));
	}
}
