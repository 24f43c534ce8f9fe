// Stand-in for 2D Toolkit's sprite animation (tk2dSpriteAnimation, tk2dSpriteAnimationClip with its
// WrapMode, tk2dSpriteAnimationFrame, tk2dSpriteAnimator): the animator steps the clip's frames at its
// fps on the frame loop and sets each frame's sprite on the tk2dBaseSprite of its GameObject.
using UnityEngine;

[System.Serializable]
public class tk2dSpriteAnimationFrame
{
	public tk2dSpriteCollectionData spriteCollection;
	public int spriteId;
	public string eventInfo = "";
}

[System.Serializable]
public class tk2dSpriteAnimationClip
{
	public enum WrapMode { Loop, Once, Single }

	public string name = "";
	public tk2dSpriteAnimationFrame[] frames = new tk2dSpriteAnimationFrame[0];
	public float fps = 30.0f;
	public WrapMode wrapMode = WrapMode.Loop;
}

/// The clip library an animator plays named clips from.
public class tk2dSpriteAnimation : MonoBehaviour
{
	public tk2dSpriteAnimationClip[] clips = new tk2dSpriteAnimationClip[0];

	public tk2dSpriteAnimationClip GetClipByName(string clipName)
	{
		foreach (var clip in clips)
			if (clip != null && clip.name == clipName) return clip;
		return null;
	}
}

public class tk2dSpriteAnimator : MonoBehaviour
{
	public tk2dSpriteAnimation Library;
	public tk2dSpriteAnimationClip DefaultClip;

	tk2dSpriteAnimationClip currentClip;
	float clipTime;
	bool playing;

	public bool Playing { get { return playing; } }
	public int CurrentFrame { get; private set; }

	public void Play()
	{
		Play(DefaultClip ?? currentClip);
	}

	public void Play(string clipName)
	{
		var clip = Library != null ? Library.GetClipByName(clipName) : null;
		if (clip == null)
		{
			Debug.LogWarning("tk2dSpriteAnimator: no clip named '" + clipName + "'");
			return;
		}
		Play(clip);
	}

	public void Play(tk2dSpriteAnimationClip clip)
	{
		if (clip == null) return;
		currentClip = clip;
		clipTime = 0;
		CurrentFrame = 0;
		ShowFrame(0);
		// A single-frame clip just shows its frame.
		playing = clip.wrapMode != tk2dSpriteAnimationClip.WrapMode.Single && clip.frames.Length > 0;
	}

	public void Stop()
	{
		playing = false;
	}

	void Update()
	{
		if (!playing || currentClip == null) return;
		int count = currentClip.frames.Length;
		clipTime += Time.deltaTime * (currentClip.fps > 0 ? currentClip.fps : 0);
		int frame = (int)clipTime;
		if (frame >= count)
		{
			if (currentClip.wrapMode == tk2dSpriteAnimationClip.WrapMode.Once)
			{
				ShowFrame(count - 1);
				playing = false;
				return;
			}
			frame %= count;
		}
		if (frame != CurrentFrame) ShowFrame(frame);
	}

	void ShowFrame(int index)
	{
		CurrentFrame = index;
		if (currentClip == null || index < 0 || index >= currentClip.frames.Length) return;
		var f = currentClip.frames[index];
		var sprite = GetComponent<tk2dBaseSprite>();
		if (sprite != null && f != null) sprite.SetSprite(f.spriteCollection, f.spriteId);
	}
}
