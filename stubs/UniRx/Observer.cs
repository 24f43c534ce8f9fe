// Replacement for the UniRx library (observers): the observers behind Subscribe's delegates, and the
// wrapper that makes every stream stop after OnError or OnCompleted and after its subscription is disposed.
using System;
using System.Runtime.ExceptionServices;

namespace UniRx
{
	internal static class Observer
	{
		/// <summary>The default onError of Subscribe: the error is thrown again where it was raised.</summary>
		public static readonly Action<Exception> Rethrow = ex => ExceptionDispatchInfo.Capture(ex).Throw();

		public static IObserver<T> Create<T>(Action<T> onNext, Action<Exception> onError, Action onCompleted)
		{
			return new AnonymousObserver<T>(onNext, onError, onCompleted);
		}

		sealed class AnonymousObserver<T> : IObserver<T>
		{
			readonly Action<T> onNext;
			readonly Action<Exception> onError;
			readonly Action onCompleted;

			public AnonymousObserver(Action<T> onNext, Action<Exception> onError, Action onCompleted)
			{
				this.onNext = onNext;
				this.onError = onError;
				this.onCompleted = onCompleted;
			}

			public void OnNext(T value) { if (onNext != null) onNext(value); }
			public void OnError(Exception error) { (onError ?? Rethrow)(error); }
			public void OnCompleted() { if (onCompleted != null) onCompleted(); }
		}
	}

	/// <summary>
	/// Passes messages on until the first OnError/OnCompleted or until the subscription is disposed,
	/// and disposes the subscription after passing on the terminal message.
	/// </summary>
	internal sealed class SafeObserver<T> : IObserver<T>
	{
		readonly IObserver<T> observer;
		readonly SingleAssignmentDisposable subscription;
		bool stopped;

		public SafeObserver(IObserver<T> observer, SingleAssignmentDisposable subscription)
		{
			this.observer = observer;
			this.subscription = subscription;
		}

		public void OnNext(T value)
		{
			if (stopped || subscription.IsDisposed) return;
			observer.OnNext(value);
		}

		public void OnError(Exception error)
		{
			if (stopped || subscription.IsDisposed) return;
			stopped = true;
			try { observer.OnError(error); }
			finally { subscription.Dispose(); }
		}

		public void OnCompleted()
		{
			if (stopped || subscription.IsDisposed) return;
			stopped = true;
			try { observer.OnCompleted(); }
			finally { subscription.Dispose(); }
		}
	}

	/// <summary>An observable whose subscription runs the given function with a SafeObserver.</summary>
	internal sealed class AnonymousObservable<T> : IObservable<T>
	{
		readonly Func<IObserver<T>, IDisposable> subscribe;

		public AnonymousObservable(Func<IObserver<T>, IDisposable> subscribe)
		{
			this.subscribe = subscribe;
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			if (observer == null) throw new ArgumentNullException("observer");
			var subscription = new SingleAssignmentDisposable();
			subscription.Disposable = subscribe(new SafeObserver<T>(observer, subscription));
			return subscription;
		}
	}
}
