using UnityEngine;

/// <summary>
/// The turn counter shown over a unit that is counting down to a big attack: a number, a scale
/// anchor the scene pulses when the number ticks, and one animation clip per state.
/// </summary>
public class IngameCountDownEffectController : MonoBehaviour
{
	/// <summary>
	/// Alert loops while the attack is due, End hides the counter, Finish plays when the attack
	/// goes off.
	/// </summary>
	public enum AnimState
	{
		Alert,
		End,
		Finish,
	}

	[SerializeField]
	Animation anim;
	[SerializeField]
	AnimationClip alertClip;
	[SerializeField]
	AnimationClip endClip;
	[SerializeField]
	AnimationClip finishClip;
	[SerializeField]
	tk2dTextMesh valueText;
	[SerializeField]
	Transform anchor;

	Animation Anim
	{
		get
		{
			if (this.anim == null)
			{
				this.anim = GetComponent<Animation>();
			}
			return this.anim;
		}
	}

	Transform Anchor
	{
		get { return (this.anchor != null) ? this.anchor : this.transform; }
	}

	public Vector3 AnchorScale
	{
		get { return this.Anchor.localScale; }
		set { this.Anchor.localScale = value; }
	}

	public void SetValue(int value)
	{
		if (this.valueText != null)
		{
			this.valueText.text = value.ToString();
		}
	}

	/// <summary>
	/// Stops whatever plays and starts the state's clip from its start. A state without a clip
	/// plays nothing, so IsPlayAnimation turns false at once.
	/// </summary>
	public void PlayAnimationByState(AnimState state)
	{
		var clip = GetClip(state);
		var a = this.Anim;
		if (a == null)
		{
			return;
		}
		a.Stop();
		if (clip == null)
		{
			return;
		}
		if (a[clip.name] == null)
		{
			a.AddClip(clip, clip.name);
		}
		a.Play(clip.name);
	}

	public bool IsPlayAnimation
	{
		get { return this.Anim != null && this.Anim.isPlaying; }
	}

	AnimationClip GetClip(AnimState state)
	{
		switch (state)
		{
		case AnimState.Alert:
			return this.alertClip;
		case AnimState.End:
			return this.endClip;
		case AnimState.Finish:
			return this.finishClip;
		}
		return null;
	}
}
