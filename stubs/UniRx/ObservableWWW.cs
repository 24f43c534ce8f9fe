// Replacement for the UniRx library (UniRx.ObservableWWW): HTTP GET through UnityEngine.WWW as a stream,
// waited for on the frame loop; an error of the request ends the stream with WWWErrorException.
using System;
using System.Collections;
using UnityEngine;

namespace UniRx
{
	public static class ObservableWWW
	{
		/// <summary>Downloads the URL on subscription; sends the response text and completes.</summary>
		public static IObservable<string> Get(string url)
		{
			return Observable.FromCoroutine<string>((observer, cancellationToken) => Fetch(url, observer, cancellationToken, www => www.text, true));
		}

		/// <summary>Downloads the URL on subscription; sends the finished WWW and completes.</summary>
		public static IObservable<WWW> GetWWW(string url)
		{
			return Observable.FromCoroutine<WWW>((observer, cancellationToken) => Fetch(url, observer, cancellationToken, www => www, false));
		}

		static IEnumerator Fetch<T>(string url, IObserver<T> observer, CancellationToken cancellationToken, Func<WWW, T> result, bool disposeAfter)
		{
			var www = new WWW(url);
			while (!www.isDone)
			{
				if (cancellationToken.IsCancellationRequested)
				{
					www.Dispose();
					yield break;
				}
				yield return null;
			}
			if (cancellationToken.IsCancellationRequested)
			{
				www.Dispose();
				yield break;
			}
			if (!string.IsNullOrEmpty(www.error))
			{
				var error = new WWWErrorException(www);
				if (disposeAfter) www.Dispose();
				observer.OnError(error);
				yield break;
			}
			T value;
			try { value = result(www); }
			finally { if (disposeAfter) www.Dispose(); }
			observer.OnNext(value);
			observer.OnCompleted();
		}
	}

	/// <summary>The error of an ObservableWWW request: the WWW's error text.</summary>
	public class WWWErrorException : Exception
	{
		public WWWErrorException(WWW www) : base(www.error)
		{
		}
	}
}
