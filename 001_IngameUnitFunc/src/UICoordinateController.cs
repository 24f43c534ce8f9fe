using System;
using System.Collections;
using UniRx;
using UnityEngine;

/// <summary>
/// Moves this object's local position as an observable: it completes once the move is over.
/// </summary>
public class UICoordinateController : MonoBehaviour
{
	/// <summary>
	/// From from to to, easing out (sine).
	/// </summary>
	public IObservable<Unit> StartMoveOutSine(Vector3 from, Vector3 to, float time)
	{
		return Observable.FromCoroutine(observer => MoveRoutine(observer, from, to, time, EasingFuncs.EaseOutSine));
	}

	/// <summary>
	/// From localPosition + from to localPosition + to, easing out (cubic): the object jumps in from
	/// an offset of its place.
	/// </summary>
	public IObservable<Unit> StartJumpIn(Vector3 from, Vector3 to, float time)
	{
		return Observable.Defer(() =>
		{
			var basePos = transform.localPosition;
			return Observable.FromCoroutine(observer => MoveRoutine(observer, basePos + from, basePos + to, time, EasingFuncs.EaseOutCubic));
		});
	}

	private IEnumerator MoveRoutine(IObserver<Unit> observer, Vector3 from, Vector3 to, float duration, EasingFuncs.EasingFunc ease)
	{
		for (float time = 0f; time < duration; time += Time.deltaTime)
		{
			transform.localPosition = Vector3.LerpUnclamped(from, to, ease(0f, 1f, time / duration));
			yield return null;
		}
		transform.localPosition = to;
		observer.OnNext(Unit.Default);
		observer.OnCompleted();
	}
}
