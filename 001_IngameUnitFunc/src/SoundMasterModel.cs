/*
 * Master record for a sound, with the search that finds its AudioClip. It tries Resources under
 * "Sound/" + path, then an asset bundle entry named after the path's file name with ".mp3", then
 * with ".wav". If none is found, it gives an empty wrapper that still carries the sound id. Volume
 * and IsBgm derive playback values from the stored fields.
 */
using System;
using System.IO;
using UnityEngine;


/// <summary>
/// SoundMasterクラス(読み込み元定義: fix/sound_p6uyrJmK_master.json)
/// </summary>
public class SoundMasterModel : SoundMasterBaseModel
{
	#region Constructor
	public SoundMasterModel()
		: base()
	{
	}

	public SoundMasterModel(SoundMasterBaseModel model)
		: base(model)
	{ }

	public string ResourcePath { get { return "Sound/" + path; } }

	public SoundManager.ClipWrapper LoadAudioClip()
	{
		AudioClip result;
		//まずResources内を見る
		result = Resources.Load<AudioClip>(this.ResourcePath);
		// A clip found under Resources wins; the asset bundle is consulted only when this load
		// returns null.
		if (result != null)
		{
			return SoundManager.ClipWrapper.CreateForResources(this.id, result);
		}

		//AssetBundle
		var assetName = Path.GetFileName(this.ResourcePath);

		// mp3として探す
		{
			var mp3Name = assetName + ".mp3";
			// The name is the last segment of the resource path plus an extension: path
			// "bgm/field" gives "field.mp3". The entry is read only if HasResource reports it.
			if (AssetBundleManager.Instance.HasResource(mp3Name))
			{
				result = AssetBundleManager.Instance.GetOrNull<AudioClip>(mp3Name);
				if (result != null)
				{
					return SoundManager.ClipWrapper.CreateForAb(this.id, result);
				}
			}
		}

		{
			//wavにしてみる
			var wavName = assetName + ".wav";
			if (AssetBundleManager.Instance.HasResource(wavName))
			{
				result = AssetBundleManager.Instance.GetOrNull<AudioClip>(wavName);
				if (result != null)
				{
					return SoundManager.ClipWrapper.CreateForAb(this.id, result);
				}
			}
		}

		// Neither source had the clip; the wrapper carries only the id.
		return SoundManager.ClipWrapper.CreateEmpty(this.id);
	}

	/// <summary>
	/// volume is stored as a percentage: 80 gives 0.8f.
	/// </summary>
	public float Volume { get { return (float)volume / 100.0f; } }
	/// <summary>
	/// Any path containing "bgm" anywhere counts as BGM; string.Contains compares case-sensitively.
	/// </summary>
	public bool IsBgm { get { return path.Contains("bgm"); } }
	#endregion
}
