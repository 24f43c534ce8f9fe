using System;
using System.Collections;
using UniRx;
using UnityEngine;

/// <summary>
/// Small UniRx streams the screens share.
/// </summary>
public static class UniRxHelper
{
	/// <summary>One Unit at once: the start of a chain of SelectMany steps.</summary>
	public static IObservable<Unit> ReturnUnitDefault()
	{
		return Observable.Return(Unit.Default);
	}

	/// <summary>The coroutine as a stream: it gives its values to the observer it is handed.</summary>
	public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine)
	{
		return Observable.FromCoroutine<T>(coroutine);
	}

	/// <summary>Every frame, the seconds since the subscription (scaled time); never completes.</summary>
	public static IObservable<float> UpdateTimeCounter()
	{
		return Observable.FromCoroutine<float>(observer => TimeCounterRoutine(observer, -1f));
	}

	/// <summary>
	/// Every frame, a value going from 0 up to interval and back down, again and again (one way
	/// takes interval seconds); never completes.
	/// </summary>
	public static IObservable<float> PingPongValue(float interval)
	{
		return Observable.FromCoroutine<float>(observer => TimeCounterRoutine(observer, interval));
	}

	static IEnumerator TimeCounterRoutine(IObserver<float> observer, float pingPongLength)
	{
		float elapsed = 0f;
		while (true)
		{
			observer.OnNext(pingPongLength < 0f ? elapsed : Mathf.PingPong(elapsed, pingPongLength));
			yield return null;
			elapsed += Time.deltaTime;
		}
	}
}
