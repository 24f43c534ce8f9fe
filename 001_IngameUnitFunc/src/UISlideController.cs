/*
 * Slides this object's local position between a base point and that point plus an offset, with
 * cubic easing: a cut-in ends at the base and a cut-out leaves it. Both public calls record the
 * base once. StartSlide then stops any slide under way, puts the object at the start and runs
 * SlideRoutine. SlideRoutine waits the delay, eases over the duration, lands exactly on the end
 * and calls onComplete.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Slides this object in from, or out to, an offset from the local position it had in Awake.
/// </summary>
public class UISlideController : MonoBehaviour
{
	private Vector3 basePosition;
	private bool hasBasePosition;
	private Coroutine running;

	void Awake()
	{
		CaptureBasePosition();
	}

	private void CaptureBasePosition()
	{
		// Recorded only once, so later slides measure from the first position and not from where
		// an earlier slide left the object.
		if (!hasBasePosition)
		{
			basePosition = transform.localPosition;
			hasBasePosition = true;
		}
	}

	/// <summary>
	/// Moves from basePosition + offset to basePosition.
	/// </summary>
	public void StartCutin(Vector3 offset, float duration, Action onComplete = null, float delay = 0f)
	{
		CaptureBasePosition();
		StartSlide(basePosition + offset, basePosition, duration, delay, EasingFuncs.EaseOutCubic, onComplete);
	}

	/// <summary>
	/// Moves from basePosition to basePosition + offset.
	/// </summary>
	public void StartCutout(Vector3 offset, float duration, Action onComplete = null, float delay = 0f)
	{
		CaptureBasePosition();
		StartSlide(basePosition, basePosition + offset, duration, delay, EasingFuncs.EaseInCubic, onComplete);
	}

	private void StartSlide(Vector3 from, Vector3 to, float duration, float delay, EasingFuncs.EasingFunc ease, Action onComplete)
	{
		// A slide stopped here never calls its onComplete.
		if (running != null)
		{
			StopCoroutine(running);
			running = null;
		}
		transform.localPosition = from;
		// A coroutine can't run on an inactive object, so the slide ends at once and onComplete is
		// called right away.
		if (!gameObject.activeInHierarchy)
		{
			transform.localPosition = to;
			Util.Invoke(onComplete);
			return;
		}
		running = StartCoroutine(SlideRoutine(from, to, duration, delay, ease, onComplete));
	}

	private IEnumerator SlideRoutine(Vector3 from, Vector3 to, float duration, float delay, EasingFuncs.EasingFunc ease, Action onComplete)
	{
		if (0f < delay)
		{
			yield return new WaitForSeconds(delay);
		}
		// With a duration of 0 or less the loop is skipped and the object lands on the end at
		// once.
		for (float time = 0f; time < duration; time += Time.deltaTime)
		{
			transform.localPosition = Vector3.LerpUnclamped(from, to, ease(0f, 1f, time / duration));
			yield return null;
		}
		transform.localPosition = to;
		running = null;
		Util.Invoke(onComplete);
	}
}
