// Replacement for the UniRx library (UniRx.Subject<T>): an observable that passes on to all its
// subscribers what it is told (OnNext/OnError/OnCompleted); after its end a late subscriber gets the end at once.
using System;
using System.Collections.Generic;

namespace UniRx
{
	public class Subject<T> : IObserver<T>, IObservable<T>, IDisposable
	{
		readonly List<Subscription> subscriptions = new List<Subscription>();
		bool stopped;
		Exception error;

		public void OnNext(T value)
		{
			if (stopped) return;
			foreach (var s in subscriptions.ToArray())
			{
				if (!s.IsDisposed) s.Observer.OnNext(value);
			}
		}

		public void OnError(Exception error)
		{
			if (error == null) throw new ArgumentNullException("error");
			if (stopped) return;
			stopped = true;
			this.error = error;
			var current = subscriptions.ToArray();
			subscriptions.Clear();
			foreach (var s in current)
			{
				if (!s.IsDisposed) s.Observer.OnError(error);
			}
		}

		public void OnCompleted()
		{
			if (stopped) return;
			stopped = true;
			var current = subscriptions.ToArray();
			subscriptions.Clear();
			foreach (var s in current)
			{
				if (!s.IsDisposed) s.Observer.OnCompleted();
			}
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			if (observer == null) throw new ArgumentNullException("observer");
			if (stopped)
			{
				if (error != null) observer.OnError(error);
				else observer.OnCompleted();
				return Disposable.Empty;
			}
			var s = new Subscription(this, observer);
			subscriptions.Add(s);
			return s;
		}

		/// <summary>Drops all subscribers without telling them anything.</summary>
		public void Dispose()
		{
			// After Dispose, this stub ignores OnNext, OnError and OnCompleted, and a later
			// Subscribe gets OnCompleted at once. UniRx instead throws ObjectDisposedException for
			// those calls.
			stopped = true;
			subscriptions.Clear();
		}

		sealed class Subscription : IDisposable
		{
			readonly Subject<T> parent;
			public readonly IObserver<T> Observer;
			public bool IsDisposed;

			public Subscription(Subject<T> parent, IObserver<T> observer)
			{
				this.parent = parent;
				Observer = observer;
			}

			public void Dispose()
			{
				if (IsDisposed) return;
				IsDisposed = true;
				parent.subscriptions.Remove(this);
			}
		}
	}

	/// <summary>
	/// Keeps only the last value and passes it on, with the completion, when the source completes;
	/// late subscribers get the same result.
	/// </summary>
	internal sealed class AsyncSubject<T> : IObserver<T>, IObservable<T>
	{
		readonly Subject<T> inner = new Subject<T>();
		bool hasValue;
		T lastValue;
		bool completed;
		Exception error;

		public void OnNext(T value)
		{
			if (completed || error != null) return;
			hasValue = true;
			lastValue = value;
		}

		public void OnError(Exception error)
		{
			if (completed || this.error != null) return;
			this.error = error;
			inner.OnError(error);
		}

		public void OnCompleted()
		{
			if (completed || error != null) return;
			completed = true;
			if (hasValue) inner.OnNext(lastValue);
			inner.OnCompleted();
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			if (completed)
			{
				if (hasValue) observer.OnNext(lastValue);
				observer.OnCompleted();
				return Disposable.Empty;
			}
			return inner.Subscribe(observer);
		}
	}

	/// <summary>An observable that shares one subscription to its source once Connect is called.</summary>
	public interface IConnectableObservable<T> : IObservable<T>
	{
		IDisposable Connect();
	}

	internal sealed class ConnectableObservable<T> : IConnectableObservable<T>
	{
		readonly IObservable<T> source;
		readonly IObserver<T> subjectObserver;
		readonly IObservable<T> subjectObservable;
		IDisposable connection;

		public ConnectableObservable(IObservable<T> source, IObserver<T> subjectObserver, IObservable<T> subjectObservable)
		{
			this.source = source;
			this.subjectObserver = subjectObserver;
			this.subjectObservable = subjectObservable;
		}

		public IDisposable Connect()
		{
			if (connection == null)
			{
				var subscription = source.Subscribe(subjectObserver);
				connection = Disposable.Create(() =>
				{
					subscription.Dispose();
					connection = null;
				});
			}
			return connection;
		}

		public IDisposable Subscribe(IObserver<T> observer)
		{
			return subjectObservable.Subscribe(observer);
		}
	}
}
