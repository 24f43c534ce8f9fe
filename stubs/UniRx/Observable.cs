// Replacement for the UniRx library (UniRx.Observable, factories): Create, Return, Empty, Throw, Defer, Start,
// FromEvent, Timer, EveryFixedUpdate, FromCoroutine and ToObservable/AsAsyncOperationObservable for
// coroutines; coroutines, frames and time run on the UnityEngine frame loop through MainThreadDispatcher.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace UniRx
{
	public static partial class Observable
	{
		/// <summary>Each subscription runs subscribe with the observer; its result ends that subscription.</summary>
		public static IObservable<T> Create<T>(Func<IObserver<T>, IDisposable> subscribe)
		{
			if (subscribe == null) throw new ArgumentNullException("subscribe");
			return new AnonymousObservable<T>(o => subscribe(o) ?? Disposable.Empty);
		}

		/// <summary>Sends the value and completes, at once on subscription.</summary>
		public static IObservable<T> Return<T>(T value)
		{
			return Create<T>(o =>
			{
				o.OnNext(value);
				o.OnCompleted();
				return Disposable.Empty;
			});
		}

		/// <summary>Completes at once without a value.</summary>
		public static IObservable<T> Empty<T>()
		{
			return Create<T>(o =>
			{
				o.OnCompleted();
				return Disposable.Empty;
			});
		}

		/// <summary>Ends at once with the error.</summary>
		public static IObservable<T> Throw<T>(Exception error)
		{
			if (error == null) throw new ArgumentNullException("error");
			return Create<T>(o =>
			{
				o.OnError(error);
				return Disposable.Empty;
			});
		}

		/// <summary>Calls the factory anew for every subscription and subscribes to what it returns.</summary>
		public static IObservable<T> Defer<T>(Func<IObservable<T>> observableFactory)
		{
			return Create<T>(o =>
			{
				IObservable<T> source;
				try { source = observableFactory(); }
				catch (Exception e)
				{
					o.OnError(e);
					return Disposable.Empty;
				}
				return (source ?? Empty<T>()).Subscribe(o);
			});
		}

		/// <summary>Runs the action on a worker thread; sends Unit and completes there (or the action's error).</summary>
		public static IObservable<Unit> Start(Action action)
		{
			return Create<Unit>(o =>
			{
				var cancel = new BooleanDisposable();
				ThreadPool.QueueUserWorkItem(_ =>
				{
					if (cancel.IsDisposed) return;
					try { action(); }
					catch (Exception e)
					{
						o.OnError(e);
						return;
					}
					o.OnNext(Unit.Default);
					o.OnCompleted();
				});
				return cancel;
			});
		}

		/// <summary>Sends Unit each time the event fires; the handler is added on subscription and removed on disposal.</summary>
		public static IObservable<Unit> FromEvent(Action<Action> addHandler, Action<Action> removeHandler)
		{
			return Create<Unit>(o =>
			{
				Action handler = () => o.OnNext(Unit.Default);
				addHandler(handler);
				return Disposable.Create(() => removeHandler(handler));
			});
		}

		/// <summary>Sends the event's argument each time the event fires; the handler is added on subscription and removed on disposal.</summary>
		public static IObservable<T> FromEvent<T>(Action<Action<T>> addHandler, Action<Action<T>> removeHandler)
		{
			return Create<T>(o =>
			{
				Action<T> handler = o.OnNext;
				addHandler(handler);
				return Disposable.Create(() => removeHandler(handler));
			});
		}

		/// <summary>Sends 0 and completes once dueTime has passed on Time.time.</summary>
		public static IObservable<long> Timer(TimeSpan dueTime)
		{
			return Create<long>(o => MainThreadDispatcher.Schedule(dueTime, () =>
			{
				o.OnNext(0L);
				o.OnCompleted();
			}));
		}

		/// <summary>Sends a count (0, 1, 2, ...) in every FixedUpdate of the frame loop.</summary>
		public static IObservable<long> EveryFixedUpdate()
		{
			return Create<long>(o =>
			{
				long count = 0;
				return MainThreadDispatcher.OnEveryFixedUpdate(() => o.OnNext(count++));
			});
		}

		/// <summary>
		/// Runs the coroutine on the frame loop for every subscription; sends Unit and completes when it ends
		/// (with publishEveryYield, sends Unit at every yield instead). An exception in it ends the stream with
		/// that error; disposal stops it.
		/// </summary>
		public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine, bool publishEveryYield = false)
		{
			return Create<Unit>(o =>
			{
				var cancel = new BooleanDisposable();
				var routine = RunCoroutine(coroutine(), cancel, o.OnError,
					publishEveryYield ? () => o.OnNext(Unit.Default) : (Action)null,
					() =>
					{
						if (!publishEveryYield) o.OnNext(Unit.Default);
						o.OnCompleted();
					});
				MainThreadDispatcher.StartUniRxCoroutine(routine);
				return cancel;
			});
		}

		/// <summary>Runs the coroutine, which sends to the observer itself, for every subscription.</summary>
		public static IObservable<Unit> FromCoroutine(Func<IObserver<Unit>, IEnumerator> coroutine)
		{
			return FromCoroutine<Unit>(coroutine);
		}

		/// <summary>Runs the coroutine, which sends to the observer itself, for every subscription.</summary>
		public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, IEnumerator> coroutine)
		{
			return Create<T>(o =>
			{
				var cancel = new BooleanDisposable();
				MainThreadDispatcher.StartUniRxCoroutine(RunCoroutine(coroutine(o), cancel, o.OnError, null, null));
				return cancel;
			});
		}

		/// <summary>
		/// Runs the coroutine, which sends to the observer itself, for every subscription; the token tells it
		/// when the subscription was disposed.
		/// </summary>
		public static IObservable<T> FromCoroutine<T>(Func<IObserver<T>, CancellationToken, IEnumerator> coroutine)
		{
			return Create<T>(o =>
			{
				var cancel = new BooleanDisposable();
				MainThreadDispatcher.StartUniRxCoroutine(RunCoroutine(coroutine(o, new CancellationToken(cancel)), cancel, o.OnError, null, null));
				return cancel;
			});
		}

		/// <summary>The coroutine as a stream: Unit and completion when it ends (see FromCoroutine).</summary>
		public static IObservable<Unit> ToObservable(this IEnumerator coroutine, bool publishEveryYield = false)
		{
			return FromCoroutine(() => coroutine, publishEveryYield);
		}

		/// <summary>Sends the operation and completes once it is done.</summary>
		public static IObservable<T> AsAsyncOperationObservable<T>(this T asyncOperation) where T : AsyncOperation
		{
			return FromCoroutine<T>((o, cancellationToken) => WaitAsyncOperation(asyncOperation, o, cancellationToken));
		}

		static IEnumerator WaitAsyncOperation<T>(T asyncOperation, IObserver<T> observer, CancellationToken cancellationToken) where T : AsyncOperation
		{
			while (!asyncOperation.isDone)
			{
				if (cancellationToken.IsCancellationRequested) yield break;
				yield return null;
			}
			observer.OnNext(asyncOperation);
			observer.OnCompleted();
		}

		/// <summary>
		/// Steps the coroutine for the frame loop. Nested enumerators are stepped here, so that their
		/// exceptions reach onError and disposal stops them too; other yields (null, WaitForSeconds, WWW,
		/// Coroutine, ...) go to the frame loop.
		/// </summary>
		static IEnumerator RunCoroutine(IEnumerator root, ICancelable cancel, Action<Exception> onError, Action onYield, Action onEnd)
		{
			var stack = new Stack<IEnumerator>();
			stack.Push(root);
			while (stack.Count > 0)
			{
				if (cancel.IsDisposed) yield break;
				var top = stack.Peek();
				bool moved;
				object current = null;
				try
				{
					moved = top.MoveNext();
					if (moved) current = top.Current;
				}
				catch (Exception e)
				{
					onError(e);
					yield break;
				}
				if (!moved)
				{
					stack.Pop();
					continue;
				}
				var nested = current as IEnumerator;
				if (nested != null)
				{
					stack.Push(nested);
					continue;
				}
				if (onYield != null) onYield();
				yield return current;
			}
			if (!cancel.IsDisposed && onEnd != null) onEnd();
		}
	}
}
