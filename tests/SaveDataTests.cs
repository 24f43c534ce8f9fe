using System;
using UnityEngine;
using Xunit;

/// <summary>The general save data as SaveManager loads it at boot: defaults, the legacy key, other versions.</summary>
public class SaveDataTests
{
	static SaveManager Saves { get { return SingletonMonoBehaviour<SaveManager>.Instance; } }

	static string GeneralKey { get { return SingletonMonoBehaviour<DebugManager>.Instance.HostKey + "_general"; } }

	static string Record(int version, string uuid)
	{
		return "{\"version\":" + version + ",\"uuid\":\"" + uuid + "\",\"userLv\":7,"
			+ "\"userConfig\":{\"bgmVolumePercent\":40,\"seVolumePercent\":60}}";
	}

	[Fact]
	public void AFirstStartGetsALoginIdAndFullVolumesThatTheNextLoadKeeps()
	{
		BootTests.BootToDebugStart();
		var uuid = Saves.GetUuid();
		Assert.False(string.IsNullOrEmpty(uuid));
		Assert.Equal(1f, Saves.SaveData.userConfig.GetVolume(SoundManager.ChannelId.Bgm));
		Assert.Equal(1f, Saves.SaveData.userConfig.GetVolume(SoundManager.ChannelId.Se));

		Saves.Load();

		Assert.Equal(uuid, Saves.GetUuid());
	}

	[Fact]
	public void TheLegacyRecordMovesToTheHostKeyOnce()
	{
		BootTests.BootToDebugStart();
		PlayerPrefs.SetString("savedata", Record(Constants.SAVEDATA_VERSION, "legacy-id"));

		Saves.Load();

		Assert.Equal("legacy-id", Saves.GetUuid());
		Assert.Equal(7, Saves.SaveData.userLv);
		Assert.False(PlayerPrefs.HasKey("savedata"));
		Assert.Contains("legacy-id", PlayerPrefs.GetString(GeneralKey));
	}

	[Fact]
	public void RecordsOfAnotherVersionAreReplaced()
	{
		BootTests.BootToDebugStart();

		// A legacy record of another version is dropped for new data.
		PlayerPrefs.SetString("savedata", Record(Constants.SAVEDATA_VERSION + 1, "legacy-id"));
		Saves.Load();
		Assert.NotEqual("legacy-id", Saves.GetUuid());
		Assert.Equal(Constants.SAVEDATA_VERSION, Saves.SaveData.version);
		Assert.Equal(100, Saves.SaveData.userConfig.bgmVolumePercent);
		Assert.False(PlayerPrefs.HasKey("savedata"));

		// A current-key record of an older layout keeps the login id and settings, the rest is new.
		PlayerPrefs.SetString(GeneralKey, Record(Constants.SAVEDATA_VERSION - 1, "old-id"));
		Saves.Load();
		Assert.Equal("old-id", Saves.GetUuid());
		Assert.Equal(Constants.SAVEDATA_VERSION, Saves.SaveData.version);
		Assert.Equal(40, Saves.SaveData.userConfig.bgmVolumePercent);
		Assert.Empty(Saves.SaveData.ingameProgresses);
		Assert.Empty(Saves.SaveData.theaterStories);
	}
}
