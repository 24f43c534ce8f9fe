using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Scales this object in from, out to, or bumps it through a given scale. The scale it had in Awake
/// is its rest scale.
/// </summary>
public class ScaleController : MonoBehaviour
{
	private Vector3 baseScale = Vector3.one;
	private bool hasBaseScale;
	private Coroutine running;

	void Awake()
	{
		CaptureBaseScale();
	}

	private void CaptureBaseScale()
	{
		if (!hasBaseScale)
		{
			baseScale = transform.localScale;
			hasBaseScale = true;
		}
	}

	/// <summary>
	/// Grows from the given scale to the rest scale.
	/// </summary>
	public void StartScaleIn(Vector3 from, float duration, Action onComplete = null, float delay = 0f)
	{
		CaptureBaseScale();
		StartScale(from, baseScale, duration, delay, EasingFuncs.EaseOutCubic, onComplete);
	}

	/// <summary>
	/// Shrinks from the rest scale to the given scale.
	/// </summary>
	public void StartScaleOut(Vector3 to, float duration, Action onComplete = null, float delay = 0f)
	{
		CaptureBaseScale();
		StartScale(baseScale, to, duration, delay, EasingFuncs.EaseInCubic, onComplete);
	}

	/// <summary>
	/// Swells to the given scale in the first half of time and back to the rest scale in the second.
	/// </summary>
	public void StartBump(Vector3 scale, float time, Action onComplete)
	{
		CaptureBaseScale();
		StartScale(baseScale, scale, time * 0.5f, 0f, EasingFuncs.EaseOutSine, () =>
		{
			StartScale(scale, baseScale, time * 0.5f, 0f, EasingFuncs.EaseInSine, onComplete);
		});
	}

	private void StartScale(Vector3 from, Vector3 to, float duration, float delay, EasingFuncs.EasingFunc ease, Action onComplete)
	{
		if (running != null)
		{
			StopCoroutine(running);
			running = null;
		}
		transform.localScale = from;
		if (!gameObject.activeInHierarchy)
		{
			transform.localScale = to;
			Util.Invoke(onComplete);
			return;
		}
		running = StartCoroutine(ScaleRoutine(from, to, duration, delay, ease, onComplete));
	}

	private IEnumerator ScaleRoutine(Vector3 from, Vector3 to, float duration, float delay, EasingFuncs.EasingFunc ease, Action onComplete)
	{
		if (0f < delay)
		{
			yield return new WaitForSeconds(delay);
		}
		for (float time = 0f; time < duration; time += Time.deltaTime)
		{
			float rate = ease(0f, 1f, time / duration);
			transform.localScale = Vector3.LerpUnclamped(from, to, rate);
			yield return null;
		}
		transform.localScale = to;
		running = null;
		Util.Invoke(onComplete);
	}
}
