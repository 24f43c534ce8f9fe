/*
 * Plays the popup for a chain or overkill score bonus. SetupChainEffect or SetupOverKillEffect
 * fills the texts, drops the sub clip when there is no bonus percentage, records the effect type,
 * and fetches the Animation component. PlayEffect then moves through Start, EndStandby and End,
 * and each state launches a coroutine only on entry. The End coroutine fades the sprites out and
 * destroys the GameObject.
 */
using System;
using System.Collections;
using UnityEngine;

public class IngameScoreBonusEffectController : MonoBehaviour
{
	private const string SUB_VALUE_FORMAT = "+ {0} %";

	[SerializeField]
	private GameObject anchor;

	[SerializeField]
	private tk2dTextMesh mainValueText;

	[SerializeField]
	private tk2dTextMesh subValueText;

	private Animation Animation;

	[SerializeField]
	private AnimationClip startClip;

	[SerializeField]
	private AnimationClip endClip;

	[SerializeField]
	private AnimationClip subStartClip;

	[SerializeField]
	private IngameColorAnimController[] spriteColors;

	public IngameScoreBonusEffectController.EffectType BonusEffectType
	{
		get;
		private set;
	}

	public IngameScoreBonusEffectController.EffectState State
	{
		get;
		private set;
	}

	public bool IsEffectActive
	{
		get
		{
			return this.anchor.activeSelf;
		}
		set
		{
			this.anchor.SetActive( value );
		}
	}

	public void SetupOverKillEffect()
	{
		// A positive rate is shown as a percentage. Otherwise the sub text is blanked and
		// subStartClip is set to null, so Routine_EffectStart skips the follow-up clip.
		float num = IngameScoreHelper.GetOverkillBonusRate();
		if( num > 0f )
		{
			float num2 = num * 100f;
			this.subValueText.text = string.Format( "+ {0} %", num2 );
			if( num2 <= 0f )
			{
				this.subStartClip = null;
			}
		}
		else
		{
			this.subStartClip = null;
			this.subValueText.text = string.Empty;
		}
		this.BonusEffectType = IngameScoreBonusEffectController.EffectType.Overkill;
		this.Setup();
	}

	public void SetupChainEffect( int chainCount, bool isSubValue = true )
	{
		this.mainValueText.text = chainCount.ToString();
		// The percentage appears only from a chain of 2 upward and when isSubValue is true. For
		// example, a rate of 0.25 gives "+ 25 %".
		if( chainCount >= 2 && isSubValue != false )
		{
			float num = IngameScoreHelper.GetChainBonusRate( chainCount ) * 100f;
			this.subValueText.text = string.Format( "+ {0} %", num );
			if( num <= 0f )
			{
				this.subStartClip = null;
			}
		}
		else
		{
			this.subStartClip = null;
			this.subValueText.text = string.Empty;
		}
		this.BonusEffectType = IngameScoreBonusEffectController.EffectType.Chain;
		this.Setup();
	}

	private void Setup()
	{
		// Setup must run before PlayEffect, which reads Animation. Both public Setup methods call
		// it, and it resets State to None.
		this.Animation = GameObjectHelper.GetComponentWithAssert<Animation>( base.gameObject );
		this.State = IngameScoreBonusEffectController.EffectState.None;
	}

	public void PlayEffect( IngameScoreBonusEffectController.EffectState state )
	{
		// Requesting the current state again does nothing, so repeated calls cannot stack
		// coroutines. Before dimming, a playing default clip is jumped to its end.
		if( state == IngameScoreBonusEffectController.EffectState.EndStandby && this.State != IngameScoreBonusEffectController.EffectState.EndStandby )
		{
			if( this.Animation.isPlaying )
			{
				this.Animation[this.Animation.clip.name].time = this.Animation.clip.length;
			}
			base.StartCoroutine( this.Routine_EndStandby() );
			this.State = state;
		}
		if( state == IngameScoreBonusEffectController.EffectState.End && this.State != IngameScoreBonusEffectController.EffectState.End )
		{
			base.StartCoroutine( this.Routine_EffectEnd() );
			this.State = state;
		}
		if( state == IngameScoreBonusEffectController.EffectState.Start && this.State != IngameScoreBonusEffectController.EffectState.Start )
		{
			base.StartCoroutine( this.Routine_EffectStart() );
			this.State = state;
		}
	}

	private IEnumerator Routine_EndStandby()
	{
		float endTime = 0.2f;
		float time = 0f;
		Vector3 startSize = base.gameObject.transform.localScale;
		Vector3 endSize = new Vector3( 0.8f, 0.8f, 1f );
		// The color start is re-read every step, so each step closes a growing share of the
		// remaining gap toward white at 0.6 alpha. The scale, by contrast, moves linearly to 0.8
		// over 0.2 seconds.
		while( time <= endTime )
		{
			int i = 0;
			while( i < this.spriteColors.Length )
			{
				Color startColor = this.spriteColors[i].Color;
				Color endColor = new Color( 1f, 1f, 1f, 0.6f );
				Color color = Color.Lerp( startColor, endColor, time / endTime );
				this.spriteColors[i].Color = color;
				i++;
			}
			Vector3 scale = VectorHelper.Lerp( startSize, endSize, time / endTime, EasingFuncs.Linear );
			base.gameObject.transform.localScale = scale;
			time += Time.fixedDeltaTime;
			yield return new WaitForFixedUpdate();
		}
		yield break;
	}

	private IEnumerator Routine_EffectEnd()
	{
		float endTime = 0.1f;
		float time = 0f;
		// Fades every sprite toward alpha 0 over 0.1 seconds in fixed steps, then destroys this
		// GameObject. Any later PlayEffect call has no object to act on.
		while( time <= endTime )
		{
			int i = 0;
			while( i < this.spriteColors.Length )
			{
				Color startColor = this.spriteColors[i].Color;
				Color endColor = new Color( 1f, 1f, 1f, 0f );
				Color color = Color.Lerp( startColor, endColor, time / endTime );
				this.spriteColors[i].Color = color;
				i++;
			}
			time += Time.fixedDeltaTime;
			yield return new WaitForFixedUpdate();
		}
		UnityEngine.Object.Destroy( base.gameObject );
		yield break;
	}

	private IEnumerator Routine_EffectStart()
	{
		// Without a start clip or a fetched Animation, no sound or clip plays.
		if( this.startClip == null || this.Animation == null )
		{
			yield break;
		}
		// Only Chain and Overkill have a sound; Other plays silently.
		switch( this.BonusEffectType )
		{
			case IngameScoreBonusEffectController.EffectType.Chain:
				SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot( 3123 );
				break;
			case IngameScoreBonusEffectController.EffectType.Overkill:
				SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot( 3122 );
				break;
		}
		this.Animation.Play( this.startClip.name );
		// The sub clip waits until the start clip finishes, polled at each fixed update.
		while( this.Animation.isPlaying )
		{
			yield return new WaitForFixedUpdate();
		}
		if( this.subStartClip != null )
		{
			this.Animation.Play( this.subStartClip.name );
		}
		yield break;
	}

	public enum EffectType
	{
		Other,
		Chain,
		Overkill
	}

	public enum EffectState
	{
		/// <summary>
		/// None sits below the playable states so that Setup can mark a fresh effect before any
		/// state has been entered.
		/// </summary>
		None = -1,
		Start,
		End,
		SubStart,
		EndStandby,
		StateCount
	}
}
