/*
 * Both fades go through RunAfter, which runs the fade either at once or after a coroutine delay.
 * The AlphaAnimationController is found or added on first use and then reused.
 */
using System;
using UnityEngine;

/// <summary>
/// Fades this object and its children in or out, through an AlphaAnimationController on the same
/// object.
/// </summary>
public class UIFadeController : MonoBehaviour
{
	private AlphaAnimationController alpha;

	private AlphaAnimationController Alpha
	{
		get
		{
			if (alpha == null)
			{
				alpha = GameObjectHelper.GetOrAddComponent<AlphaAnimationController>(gameObject);
			}
			return alpha;
		}
	}

	public void StartFadein(float duration, Action onComplete = null, float delay = 0f)
	{
		// Alpha drops to 0 before any delay, so the object stays hidden while it waits.
		Alpha.SetAlpha(0f);
		RunAfter(delay, () => Alpha.StartAppear(duration, onComplete));
	}

	public void StartFadeout(float duration, Action onComplete = null, float delay = 0f)
	{
		RunAfter(delay, () =>
		{
			// An inactive object cannot run the fade, so alpha jumps to 0 and the callback still
			// fires.
			if (gameObject.activeInHierarchy)
			{
				Alpha.StartDisappear(duration, onComplete);
			}
			else
			{
				Alpha.SetAlpha(0f);
				Util.Invoke(onComplete);
			}
		});
	}

	private void RunAfter(float delay, Action action)
	{
		// Coroutines cannot start on an inactive object, so there the delay is skipped and the
		// action runs at once.
		if (delay <= 0f || !gameObject.activeInHierarchy)
		{
			action();
			return;
		}
		StartCoroutine(DelayRoutine(delay, action));
	}

	private System.Collections.IEnumerator DelayRoutine(float delay, Action action)
	{
		yield return new WaitForSeconds(delay);
		action();
	}
}
