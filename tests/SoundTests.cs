using System;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>SoundManager: volumes from the save data, the one-track BGM channel, the seven-track SE channel.</summary>
public class SoundTests
{
	static SoundManager Sound { get { return SingletonMonoBehaviour<SoundManager>.Instance; } }

	static SoundManager.ClipWrapper Clip(int soundId)
	{
		return SoundManager.ClipWrapper.CreateForLocal(soundId, new AudioClip());
	}

	[Fact]
	public void SavedVolumesApplyAfterARestartAndChangesReachPlayingSounds()
	{
		BootTests.BootToDebugStart();
		var config = SingletonMonoBehaviour<SaveManager>.Instance.SaveData.userConfig;
		config.SetVolume(SoundManager.ChannelId.Bgm, 0.25f);
		config.SetVolume(SoundManager.ChannelId.Se, 0.5f);
		SingletonMonoBehaviour<SaveManager>.Instance.Save();

		// The app starts again on the same data folder.
		EngineLoop.Reset();
		Program.BuildInitScene(Constants.Scene.DebugStart);
		Assert.True(EngineLoop.RunUntil(() => GUIRecorder.LastFrame.Contains("Button:GAME START"), 120));

		Sound.PlayMusic(new AudioClip());
		Assert.Equal(0.25f, Sound.BgmChannel.tracks[0].audio.volume);
		Sound.SeChannel.Play(Clip(1), 0.8f, true, true);
		var se = Sound.SeChannel.FindTrack(Clip(1));
		Assert.Equal(0.4f, se.audio.volume, 4);

		Sound.SetSoundVolume(SoundManager.ChannelId.Se, 0.25f);
		Assert.Equal(0.2f, se.audio.volume, 4);
		Assert.Equal(0.25f, Sound.BgmChannel.tracks[0].audio.volume);
	}

	[Fact]
	public void MusicKeepsPlayingWhenAskedAgainAndAMusicWithoutAClipStopsIt()
	{
		BootTests.BootToDebugStart();
		var clip = new AudioClip();
		Sound.PlayMusic(clip);
		var track = Sound.BgmChannel.tracks[0];
		Assert.True(Sound.IsPlaying);
		Assert.True(track.audio.loop);
		EngineLoop.Step();
		EngineLoop.Step();
		var played = track.audio.time;
		Assert.True(played > 0f);

		Sound.PlayMusic(clip);
		Assert.Equal(played, track.audio.time);

		// A different clip takes over the track.
		var other = new AudioClip();
		Sound.PlayMusic(other);
		Assert.Same(other, track.audio.clip);
		Assert.True(Sound.IsPlaying);

		// A scene's music whose clip is in neither Resources nor an asset bundle.
		SingletonMonoBehaviour<MasterManager>.Instance.ImportSounds(
			JsonMapper.ToObject<SoundMasterBaseModel[]>("[{\"id\":1001,\"path\":\"bgm/bgm_missing\",\"volume\":80}]"));
		Sound.PlayMusic(1001);
		Assert.False(Sound.IsPlaying);
		Assert.Equal(1001, Sound.LastPlayBgmId);

		// A clip after it, then that music again: the clip stops.
		Sound.PlayMusic(clip);
		Assert.True(Sound.IsPlaying);
		Sound.PlayMusic(1001);
		Assert.False(Sound.IsPlaying);
	}

	[Fact]
	public void TheSeChannelPlaysSevenAndReusesAFinishedTrackBeforeTakingOverTheOldest()
	{
		BootTests.BootToDebugStart();
		var se = Sound.SeChannel;
		Assert.Equal(7, se.tracks.Length);
		for (int id = 1; id <= 7; id++)
		{
			// Sound 3 is a short one-shot that ends at once; the others loop.
			se.Play(Clip(id), 1f, id != 3, true);
			EngineLoop.Step();
		}
		Assert.False(se.IsPlaying(Clip(3)));

		se.Play(Clip(8), 1f, true, true);
		EngineLoop.Step();
		Assert.True(se.IsPlaying(Clip(1)));
		Assert.True(se.IsPlaying(Clip(8)));

		se.Play(Clip(9), 1f, true, true);
		Assert.False(se.IsPlaying(Clip(1)));
		Assert.True(se.IsPlaying(Clip(9)));
		Assert.Equal(new[] { 2, 4, 5, 6, 7, 8, 9 }, se.tracks.Select(t => t.Clip.soundId).OrderBy(i => i).ToArray());
	}
}
