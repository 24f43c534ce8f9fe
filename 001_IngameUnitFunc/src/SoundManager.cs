/*
 * Plays background music and sound effects through two channels, each of which owns a fixed set of
 * tracks, and each track has its own AudioSource on a child object made in Awake. A sound id is
 * looked up in the sound master data and turned into a ClipWrapper. The wrapper goes to a channel,
 * which stops any track already holding that id and then picks a track: an empty one, else one
 * that has finished, else the one started longest ago. Sound-effect wrappers are cached in an
 * eight-slot pool that evicts by least recent frame, while music wrappers are loaded again on each
 * call. Each track's volume is its clip volume times its channel's controllVolume. Awake must run
 * before any play, stop or volume call, because it creates the channels, pool and local clips.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Types;

public partial class SoundManager : SingletonMonoBehaviour<SoundManager>
{
	/// <summary>
	/// Indexes into the channels array; Count sets the array size and the range OnBoot walks.
	/// </summary>
	public static class ChannelId
	{
		public const int Bgm = 0;
		public const int Se = 1;
		public const int Count = 2;
	}

	/// <summary>
	/// A set of tracks that share one volume control and record the last sound id requested on the
	/// channel.
	/// </summary>
	public class Channel
	{
		public readonly int id;
		public readonly SoundManager mgr;
		public readonly Track[] tracks;
		public float controllVolume;
		public int soundId; // 最後に渡されたサウンドID。サウンドIDが０の場合でも記録する

		/// <summary>
		/// Each track gets its own AudioSource on mgr.audioSourceObj, so that object must exist
		/// before any channel is built.
		/// </summary>
		public Channel(SoundManager _mgr, int _id, int trackCount) {
			mgr = _mgr;
			id = _id;
			controllVolume = 1f;
			soundId = 0;
			tracks = new Track[trackCount];

			for (int i = 0; i < tracks.Length; ++i) {
				var audio = mgr.audioSourceObj.AddComponent<AudioSource>();
				var track = new Track(this, audio);
				tracks[i] = track;
			}
		}

		/// <summary>
		/// Matches by sound id rather than by AudioClip, so any wrapper with the same id counts as
		/// the same sound.
		/// </summary>
		public bool IsPlaying(ClipWrapper clip) {
			var track = FindTrack(clip);
			if (track == null) {
				return false;
			}

			return track.audio.isPlaying;
		}

		public bool IsPlaying() {
			for (int i = 0; i < tracks.Length; ++i) {
				var track = tracks[i];
				if (track.audio.isPlaying) {
					return true;
				}
			}

			return false;
		}

		public void StopAll() {
			for (int i = 0; i < tracks.Length; ++i) {
				var track = tracks[i];
				track.audio.Stop();
			}
		}

		/// <summary>
		/// Returns the first track whose wrapper has the same soundId, skipping empty tracks; clip
		/// must be non-null because its soundId is read.
		/// </summary>
		public Track FindTrack(ClipWrapper clip) {
			for (int i = 0; i < tracks.Length; ++i) {
				var track = tracks[i];
				if (track.Clip != null && track.Clip.soundId == clip.soundId) {
					return track;
				}
			}

			return null;
		}

		/// <summary>
		/// Example: if track A is playing from frame 10, B is playing from frame 5 and C has
		/// finished, then C is unloaded and returned. If all three are playing, B has the lowest
		/// frame, so the caller takes it over and cuts it off. With zero tracks the result is null.
		/// </summary>
		public Track FindFreeTrack() {
			Track oldestTrack = null;
			for (int i = 0; i < tracks.Length; ++i) {
				var track = tracks[i];
				if (track.Clip == null) {
					return track;
				}

				if (!track.audio.isPlaying) {
					// Only drops the track's wrapper reference; the next Clip assignment replaces
					// the AudioSource clip.
					track.Unload();
					return track;
				}

				if (oldestTrack == null || track.frame < oldestTrack.frame) {
					oldestTrack = track;
				}
			}

			return oldestTrack;
		}

		public void Stop(ClipWrapper clip) {
			var track = FindTrack(clip);
			if (track == null) {
				return;
			}

			track.audio.Stop();
		}

		/// <summary>
		/// With isReplay false, a sound whose id is already playing is left alone. Otherwise the
		/// track holding that id is stopped first, so the same sound never plays twice on this
		/// channel.
		/// </summary>
		public void Play(ClipWrapper clip, float volume, bool isLoop, bool isReplay) {
			if (!isReplay) {
				if (IsPlaying(clip)) {
					return;
				}
			}

			Stop(clip);
			var track = FindFreeTrack();
			if (track == null) {
				return;
			}

			track.Clip = clip;
			// The stamp that FindFreeTrack compares when it has to take over a playing track.
			track.frame = Time.frameCount;
			track.clipVolume = volume;
			track.RefleshAudioVolume();
			// The IsLoop setter turns the component off and on, which stops a source that is
			// playing, so it is set before audio.Play().
			track.IsLoop = isLoop;
			track.audio.Play();
		}

		/// <summary>
		/// Call after controllVolume changes so that tracks already playing pick up the new level.
		/// </summary>
		public void RefleshAudioVolume() {
			for (int i = 0; i < tracks.Length; ++i) {
				var track = tracks[i];
				track.RefleshAudioVolume();
			}
		}

		public void Unload() {
			for (int i = 0; i < tracks.Length; ++i) {
				tracks[i].Unload();
			}
		}

		public void Destroy() {
		}
	}

	/// <summary>
	/// Pairs one AudioSource with the wrapper it currently holds; frame is set by Channel.Play.
	/// </summary>
	public class Track
	{
		public readonly Channel channel;
		public readonly AudioSource audio;
		ClipWrapper clip;
		public float clipVolume;
		public int frame; // 最後に再生を開始したフレームカウント

		public Track(Channel _channel, AudioSource _audio) {
			channel = _channel;
			audio = _audio;
			clipVolume = 1f;
		}

		public void RefleshAudioVolume() {
			// Example: clipVolume 0.8 with controllVolume 0.5 gives an AudioSource volume of 0.4.
			audio.volume = clipVolume * channel.controllVolume;
		}

		public bool IsLoop {
			get { return audio.loop; }
			set {
				// Toggles only on a real change, so setting the same value again does not disturb
				// playback.
				if (value != audio.loop) {
					audio.loop = value;
					audio.enabled = false;
					audio.enabled = true; // audio.loopをtrueに変更すると、直前の音声が再生される不具合の対処
				}
			}
		}

		/// <summary>
		/// The setter reads value.clip, so it needs a non-null wrapper; Unload clears the backing
		/// field directly instead.
		/// </summary>
		public ClipWrapper Clip {
			get { return clip; }
			set {
				clip = value;
				audio.clip = clip.clip;
			}
		}

		public void Unload() {
			if (clip != null) {
				clip = null;
			}
		}
	}

	/// <summary>
	/// Ties a sound id to an AudioClip and to the unload routine that matches where the clip came
	/// from; frame is used by ClipPool and lastStartTime by the sound-effect throttle.
	/// </summary>
	public class ClipWrapper
	{
		public int soundId;
		public string name;
		public AudioClip clip;
		public int frame; // 最後に再生を開始したフレームカウント
		public float lastStartTime;
		public Action unloadFunc;

		/// <summary>
		/// Resets the pool stamp, then runs the delegate chosen by the factory that built this
		/// wrapper.
		/// </summary>
		public void Unload() {
			frame = 0;
			if (unloadFunc != null) {
				unloadFunc();
			}
		}

		public void UnloadForAb() {
			// The clip field is passed by ref, so the call can change this wrapper's field.
			SingletonMonoBehaviour<AssetBundleManager>.Instance.Unload(ref clip);
		}

		public void UnloadForResources() {
			Resources.UnloadAsset(clip);
			clip = null;
		}

		public void UnloadForLocal() {
			clip = null;
		}

		/// <summary>
		/// Static so that it accepts a null wrapper; a wrapper without an AudioClip also counts as
		/// empty, and the music path treats that as a request to stop.
		/// </summary>
		public static bool IsEmpty(ClipWrapper clip) {
			return clip == null || clip.clip == null;
		}

		public static ClipWrapper CreateEmpty(int soundId) {
			var wrapper = new ClipWrapper();
			wrapper.soundId = soundId;
			wrapper.unloadFunc = wrapper.UnloadForLocal;
			return wrapper;
		}

		public static ClipWrapper CreateForAb(int soundId, AudioClip clip) {
			var wrapper = new ClipWrapper();
			wrapper.soundId = soundId;
			wrapper.clip = clip;
			wrapper.unloadFunc = wrapper.UnloadForAb;
			return wrapper;
		}

		public static ClipWrapper CreateForResources(int soundId, AudioClip clip) {
			var wrapper = new ClipWrapper();
			wrapper.soundId = soundId;
			wrapper.clip = clip;
			wrapper.unloadFunc = wrapper.UnloadForResources;
			return wrapper;
		}

		public static ClipWrapper CreateForLocal(int soundId, AudioClip clip) {
			var wrapper = new ClipWrapper();
			wrapper.soundId = soundId;
			wrapper.clip = clip;
			wrapper.unloadFunc = wrapper.UnloadForLocal;
			return wrapper;
		}
	}

	/// <summary>
	/// Caches up to Capacity sound-effect wrappers and evicts the one used longest ago by frame.
	/// </summary>
	public class ClipPool
	{
		public const int Capacity = 8;
		public readonly ClipWrapper[] list = new ClipWrapper[Capacity];

		private ClipWrapper Find(int soundId) {
			for (int i = 0; i < list.Length; ++i) {
				var wrapper = list[i];
				if (wrapper == null) {
					continue;
				}

				if (wrapper.soundId == soundId) {
					return wrapper;
				}
			}

			return null;
		}

		/// <summary>
		/// Stamping before storing makes the new entry the newest, so the next eviction does not
		/// take it.
		/// </summary>
		private void Add(ClipWrapper clip) {
			clip.frame = Time.frameCount;
			var index = CreateIndex();
			list[index] = clip;
		}

		/// <summary>
		/// Returns the first null slot. When every slot is full, it returns the slot with the
		/// lowest frame and unloads that wrapper. Example: with frames 40, 12, 30 and higher after
		/// them, slot 1 is evicted. On a tie the earlier slot stays chosen because the comparison
		/// is strict.
		/// </summary>
		private int CreateIndex() {
			var index = 0;

			// 空いているリストがあるならそれを使う
			var oldest = list[0];
			if (oldest == null) {
				return index;
			}
			for (int i = 1; i < list.Length; ++i) {
				var wrapper = list[i];
				if (wrapper == null) {
					// 新規作成
					index = i;
					return index;
				}

				if (wrapper.frame < oldest.frame) {
					oldest = wrapper;
					index = i;
				}
			}

			// 最も古い要素をアンロード
			oldest.Unload();
			return index;
		}

		/// <summary>
		/// A hit refreshes the wrapper's frame so it counts as recently used. A miss loads the clip
		/// through the model and pools it. A null model returns null.
		/// </summary>
		public ClipWrapper GetOrLoad(SoundMasterModel model) {
			if (model == null) {
				return null;
			}

			var wrapper = Find(model.id);

			if (wrapper != null) {
				wrapper.frame = Time.frameCount;
				return wrapper;
			}

			// 新たに追加する。
			if (wrapper == null) {
				wrapper = model.LoadAudioClip();
				Add(wrapper);
			}

			return wrapper;
		}

		/// <summary>
		/// Runs each wrapper's own unload and frees its slot; Destroy below only drops the
		/// references.
		/// </summary>
		public void Unload() {
			for (int i = 0; i < list.Length; ++i) {
				var wrapper = list[i];
				if (wrapper == null) {
					continue;
				}

				wrapper.Unload();
				list[i] = null;
			}
		}

		public void Destroy() {
			for (int i = 0; i < list.Length; ++i) {
				list[i] = null;
			}
		}
	}

	/// <summary>
	/// Minimum number of seconds between two starts of the same wrapper in PlaySeByClip, here 50
	/// ms.
	/// </summary>
	private const float clipPlayIntarvalMin = 0.05f;

	/// <summary>
	/// Holds sound-effect wrappers only; music and the serialized UI clips never go through it.
	/// </summary>
	private ClipPool clipPool;

	/// <summary>SE(決定).</summary>
	[SerializeField] private AudioClip seOk;

	/// <summary>SE(キャンセル).</summary>
	[SerializeField] private AudioClip seCancel;

	/// <summary>SE(セレクト).</summary>
	[SerializeField] private AudioClip seSelect;

	/// <summary>SE(ウィンドウオープン).</summary>
	[SerializeField] private AudioClip seOpenWindow;

	/// <summary>SE(ウィンドウクローズ).</summary>
	[SerializeField] private AudioClip seCloseWindow;

	private Channel[] channels;
	/// <summary>
	/// Parent object of every track's AudioSource, created in Awake as a child of this object.
	/// </summary>
	private GameObject audioSourceObj;

	/// <summary>
	/// Wrappers for the serialized UI sounds, given the ids -1 to -5 in Awake.
	/// </summary>
	class LocalClips
	{
		public ClipWrapper ok;
		public ClipWrapper cancel;
		public ClipWrapper select;
		public ClipWrapper openWindow;
		public ClipWrapper closeWindow;
	}

	private LocalClips localClips;

	/// <summary>
	/// Returns -1 after PlayMusic(AudioClip) and the raw id, 0 included, after PlayMusic(int, ...).
	/// </summary>
	public int LastPlayBgmId {
		get { return BgmChannel.soundId; }
	}

	public bool IsPlaying {
		get { return BgmChannel.IsPlaying(); }
	}

	/// <summary>
	/// audioSourceObj is created before the channels because the Channel constructor adds
	/// AudioSources to it. Music gets 1 track and sound effects get 7.
	/// </summary>
	protected override void Awake() {
		base.Awake();

		audioSourceObj = new GameObject("audioSource");
		audioSourceObj.transform.parent = gameObject.transform;

		localClips = new LocalClips();
		localClips.ok = ClipWrapper.CreateForLocal(-1, seOk);
		localClips.cancel = ClipWrapper.CreateForLocal(-2, seCancel);
		localClips.select = ClipWrapper.CreateForLocal(-3, seSelect);
		localClips.openWindow = ClipWrapper.CreateForLocal(-4, seOpenWindow);
		localClips.closeWindow = ClipWrapper.CreateForLocal(-5, seCloseWindow);

		clipPool = new ClipPool();

		channels = new Channel[ChannelId.Count];
		// With a single track, FindFreeTrack always returns it, so each new piece of music
		// replaces the current one.
		channels[ChannelId.Bgm] = new Channel(this, ChannelId.Bgm, 1);
		channels[ChannelId.Se] = new Channel(this, ChannelId.Se, 7);
	}

	/// <summary>
	/// Channels are cleared in reverse order, and the pool is cleared without unloading its clips.
	/// </summary>
	protected override void OnDestroy() {
		if (channels != null) {
			for (int i = channels.Length - 1; 0 <= i; --i) {
				var channel = channels[i];
				channel.Destroy();
				channels[i] = null;
			}

			channels = null;
		}

		clipPool.Destroy();
		clipPool = null;

		audioSourceObj = null;

		base.OnDestroy();
	}

	/// <summary>
	/// Applies the saved volume for each channel index from 0 to Count-1; it needs Awake to have
	/// run and SaveManager to be loaded.
	/// </summary>
	public void OnBoot() {
		for (int i = 0; i < ChannelId.Count; ++i) {
			SetSoundVolume(i, (float)SaveManager.Instance.SaveData.userConfig.GetVolume(i));
		}
	}

	private void Dispose() {
		StopMusic();
	}

	/// <summary>
	/// BGM再生
	/// </summary>
	/// <param name="soundId">サウンドID</param>
	public void PlayMusic(int soundId) { PlayMusic(soundId, true, false); }
	/// <summary>
	/// Wraps a raw clip under id -1. Replay is forced unless the music track already holds id -1
	/// with this same clip, so passing the same clip again keeps it playing without a restart.
	/// </summary>
	public void PlayMusic(AudioClip clip) {
		BgmChannel.soundId = -1;
		var wrapper = ClipWrapper.CreateForLocal(-1, clip);
		var track = BgmChannel.FindTrack(wrapper);
		PlayMusic(wrapper, 1f, true, track == null || track.Clip.clip != clip);
	}
	/// <summary>
	/// Plays once, without looping, and always restarts.
	/// </summary>
	public void PlayOneShotMusic(int soundId) { PlayMusic(soundId, false, true); }

	public void ReplayMusic(int soundId) {
		PlayMusic(soundId, true, true);
	}

	/// <summary>
	/// An empty wrapper, such as one whose clip failed to load, stops the music.
	/// </summary>
	private void PlayMusic(ClipWrapper clip, float volume, bool isLoop, bool isReplay) {
		if (ClipWrapper.IsEmpty(clip)) {
			StopMusic();
			return;
		}

		if (!isReplay) {
			if (BgmChannel.IsPlaying(clip)) {
				// すでに再生中の音楽だった場合は処理しない
				return;
			}
		}

		BgmChannel.Play(clip, volume, isLoop, isReplay);
	}

	/// <summary>
	/// BGM一時停止
	/// </summary>
	public void PauseMusic() {
		if (!BgmChannel.IsPlaying()) {
			return;
		}

		BgmChannel.StopAll();
	}

	/// <summary>
	/// BGM停止
	/// </summary>
	public void StopMusic() {
		if (!BgmChannel.IsPlaying()) {
			return;
		}

		BgmChannel.StopAll();
	}

	/// <summary>SEを再生する
	/// </summary>
	/// <param name="clip">Clip.</param>
	/// <param name="volumeScale">Volume.</param>
	/// <param name="isLoop">ループするか.</param>
	private void PlaySeByClip(ClipWrapper clip, float volumeScale, bool isLoop) {
		// Each wrapper keeps its own throttle. Example: with lastStartTime 2.00, a call at 2.03 is
		// dropped and a call at 2.06 plays. It always replays, so an accepted call restarts the
		// sound.
		if (ClipWrapper.IsEmpty(clip)) {
			return;
		}

		var now = Time.time;
		if (now < (clip.lastStartTime + clipPlayIntarvalMin)) {
			return;
		}

		SeChannel.Play(clip, volumeScale, isLoop, true);
		clip.lastStartTime = now;
	}

	/// <summary>
	/// Skips the call if this id is already the playing music, unless replay is asked. Id 0, or an
	/// id missing from the master data, stops the music. The clip is loaded fresh on each call
	/// rather than taken from the pool.
	/// </summary>
	public void PlayMusic(int soundId, bool isLoop, bool isReplay) {
		if (!isReplay) {
			if (IsMusicPlaying(soundId)) {
				return;
			}
		}

		// This leaves the tracks without wrappers, so the id checks in the private PlayMusic and
		// in Channel.Play find nothing. The IsMusicPlaying check above is what prevents the same
		// music from restarting.
		BgmChannel.Unload();

		if (LastPlayBgmId != soundId) {
			BgmChannel.soundId = soundId;
		}

		SoundMasterModel model = null;
		if (soundId == 0) {
			;
		}
		else {
			model = SingletonMonoBehaviour<MasterManager>.Instance.SoundMasters.GetOrNullWithAssert(soundId, "m_sounds.id");
		}

		if (model == null) {
			StopMusic();
		}
		else {
			var clip = model.LoadAudioClip();
			PlayMusic(clip, model.Volume, isLoop, isReplay);
		}
	}

	/// <summary>
	/// True only when the last requested id matches and some music track is still sounding.
	/// </summary>
	private bool IsMusicPlaying(int soundId) {
		return LastPlayBgmId == soundId && BgmChannel.IsPlaying();
	}

	/// <summary>
	/// SE再生
	/// </summary>
	/// <param name="soundId">サウンドID</param>
	public void PlayOneShot(int soundId) { PlaySe(soundId, false); }
	/// <summary>
	/// Records the id even when it is 0, which plays nothing. Other ids go through the pool and the
	/// throttle.
	/// </summary>
	public void PlaySe(int soundId, bool isLoop) {
		SeChannel.soundId = soundId;
		if (soundId == 0) {
			return;
		}

		var model = SingletonMonoBehaviour<MasterManager>.Instance.SoundMasters.GetOrNullWithAssert(soundId, "m_sounds.id");
		if (model == null) {
			return;
		}

		var wrapper = clipPool.GetOrLoad(model);
		PlaySeByClip(wrapper, model.Volume, isLoop);
	}

	/// <summary>
	/// SE停止
	/// </summary>
	public void StopSe(int soundId) {
		// Uses GetOrLoad, so an id not yet in the pool is loaded and pooled before it is stopped.
		var model = SingletonMonoBehaviour<MasterManager>.Instance.SoundMasters.GetOrNullWithAssert(soundId, "m_sounds.id");
		if (model == null) {
			return;
		}

		var clip = clipPool.GetOrLoad(model);
		SeChannel.Stop(clip);
	}

	public void PlayOK() {
		PlaySeByClip(localClips.ok, 1f, false);
	}

	public void PlayCancel() {
		PlaySeByClip(localClips.cancel, 1f, false);
	}

	public void PlaySelect() {
		PlaySeByClip(localClips.select, 1f, false);
	}

	/// <summary>
	/// The window open and close sounds stop each other first, so only one of them sounds at a
	/// time.
	/// </summary>
	public void PlayOpenWindow() {
		StopCloseWindow();
		PlaySeByClip(localClips.openWindow, 1f, false);
	}

	public void StopOpenWindow() {
		SeChannel.Stop(localClips.openWindow);
	}

	public void PlayCloseWindow() {
		StopOpenWindow();
		PlaySeByClip(localClips.closeWindow, 1f, false);
	}

	public void StopCloseWindow() {
		SeChannel.Stop(localClips.closeWindow);
	}

	/// <summary>
	/// Enum values not listed here play nothing.
	/// </summary>
	public void PlaySe(Types.SeType seType) {
		switch (seType) {
		case Types.SeType.Decision:
			PlayOK();
			break;
		case Types.SeType.Cancel:
			PlayCancel();
			break;
		case Types.SeType.Select:
			PlaySelect();
			break;
		case Types.SeType.OpenWindow:
			PlayOpenWindow();
			break;
		case Types.SeType.CloseWindow:
			PlayCloseWindow();
			break;
		}
	}

	/// <summary>
	/// Maps each animation event to a fixed master sound id, played once without looping; unlisted
	/// values do nothing.
	/// </summary>
	public void PlaySe(AnimationSeType seType) {
		switch (seType) {
		case AnimationSeType.Success:
			PlayOneShot(3084);
			break;
		case AnimationSeType.Ultrasuccess:
			PlayOneShot(3085);
			break;
		case AnimationSeType.Achieve:
			PlayOneShot(3113);
			break;
		case AnimationSeType.FontStamp:
			PlayOneShot(3117);
			break;
		case AnimationSeType.ActmissionComplete:
			PlayOneShot(3130);
			break;
		}
	}

	/// <summary>
	/// channelId must be a ChannelId index. The new volume is applied at once to every track: for
	/// example, 0.5 halves each track's clip volume.
	/// </summary>
	public void SetSoundVolume(int channelId, float newVolume) {
		var channel = channels[channelId];
		channel.controllVolume = newVolume;
		channel.RefleshAudioVolume();
	}

	public Channel SeChannel {
		get { return channels[ChannelId.Se]; }
	}

	public Channel BgmChannel {
		get { return channels[ChannelId.Bgm]; }
	}

	/// <summary>
	/// Frees only the pooled sound-effect clips; music tracks and local clips are left untouched.
	/// </summary>
	public void Unload() {
		clipPool.Unload();
	}
}
