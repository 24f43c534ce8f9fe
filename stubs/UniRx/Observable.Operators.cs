// Replacement for the UniRx library (UniRx.Observable, operators): Select, Where, SelectMany, AsUnitObservable, Do, First, Last, Take,
// TakeWhile, TakeUntil, SkipWhile, SkipUntil, DistinctUntilChanged, IgnoreElements, AsObservable, Finally,
// Catch, Repeat, Merge, Concat, Publish/PublishLast/RefCount, Delay, DelayFrame, Timeout, ObserveOnMainThread.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UniRx
{
	public static partial class Observable
	{
		public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector)
		{
			return Create<TR>(o => source.Subscribe(Observer.Create<T>(x =>
			{
				TR result;
				try { result = selector(x); }
				catch (Exception e)
				{
					o.OnError(e);
					return;
				}
				o.OnNext(result);
			}, o.OnError, o.OnCompleted)));
		}

		public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
		{
			return Create<T>(o => source.Subscribe(Observer.Create<T>(x =>
			{
				bool pass;
				try { pass = predicate(x); }
				catch (Exception e)
				{
					o.OnError(e);
					return;
				}
				if (pass) o.OnNext(x);
			}, o.OnError, o.OnCompleted)));
		}

		/// <summary>
		/// Subscribes to the stream made from each value and passes on all their values; completes when the
		/// source and all made streams have completed.
		/// </summary>
		public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, Func<T, IObservable<TR>> selector)
		{
			return Create<TR>(o =>
			{
				var group = new CompositeDisposable();
				int active = 1;
				Action oneCompleted = () =>
				{
					if (--active == 0) o.OnCompleted();
				};
				var outer = new SingleAssignmentDisposable();
				group.Add(outer);
				outer.Disposable = source.Subscribe(Observer.Create<T>(x =>
				{
					IObservable<TR> inner;
					try { inner = selector(x); }
					catch (Exception e)
					{
						o.OnError(e);
						return;
					}
					active++;
					var innerSubscription = new SingleAssignmentDisposable();
					group.Add(innerSubscription);
					innerSubscription.Disposable = inner.Subscribe(Observer.Create<TR>(o.OnNext, o.OnError, () =>
					{
						group.Remove(innerSubscription);
						oneCompleted();
					}));
				}, o.OnError, oneCompleted));
				return group;
			});
		}

		/// <summary>Subscribes to other for each value of the source (see the selector form).</summary>
		public static IObservable<TR> SelectMany<T, TR>(this IObservable<T> source, IObservable<TR> other)
		{
			return SelectMany(source, _ => other);
		}

		/// <summary>Runs the coroutine for each value of the source (see FromCoroutine); Unit when each run ends.</summary>
		public static IObservable<Unit> SelectMany<T>(this IObservable<T> source, Func<IEnumerator> coroutine, bool publishEveryYield = false)
		{
			return SelectMany(source, _ => FromCoroutine(coroutine, publishEveryYield));
		}

		/// <summary>Each value as Unit.</summary>
		public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source)
		{
			return Select(source, _ => Unit.Default);
		}

		public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext)
		{
			return Do(source, onNext, null, null);
		}

		public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted)
		{
			return Do(source, onNext, null, onCompleted);
		}

		/// <summary>Calls the actions with each message before passing it on; an exception of an action becomes the stream's error.</summary>
		public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError, Action onCompleted)
		{
			return Create<T>(o => source.Subscribe(Observer.Create<T>(x =>
			{
				try { if (onNext != null) onNext(x); }
				catch (Exception e)
				{
					o.OnError(e);
					return;
				}
				o.OnNext(x);
			}, ex =>
			{
				try { if (onError != null) onError(ex); }
				catch (Exception e)
				{
					o.OnError(e);
					return;
				}
				o.OnError(ex);
			}, () =>
			{
				try { if (onCompleted != null) onCompleted(); }
				catch (Exception e)
				{
					o.OnError(e);
					return;
				}
				o.OnCompleted();
			})));
		}

		/// <summary>Passes on the first value and completes; a source that completes empty ends with InvalidOperationException.</summary>
		public static IObservable<T> First<T>(this IObservable<T> source)
		{
			return Create<T>(o => source.Subscribe(Observer.Create<T>(x =>
			{
				o.OnNext(x);
				o.OnCompleted();
			}, o.OnError, () => o.OnError(new InvalidOperationException("sequence is empty")))));
		}

		/// <summary>Passes on the last value when the source completes, then completes; a source that completes empty ends with InvalidOperationException.</summary>
		public static IObservable<T> Last<T>(this IObservable<T> source)
		{
			return Create<T>(o =>
			{
				bool hasValue = false;
				T last = default(T);
				return source.Subscribe(Observer.Create<T>(x =>
				{
					hasValue = true;
					last = x;
				}, o.OnError, () =>
				{
					if (!hasValue)
					{
						o.OnError(new InvalidOperationException("sequence is empty"));
						return;
					}
					o.OnNext(last);
					o.OnCompleted();
				}));
			});
		}

		public static IObservable<T> Take<T>(this IObservable<T> source, int count)
		{
			if (count <= 0) return Empty<T>();
			return Create<T>(o =>
			{
				int left = count;
				return source.Subscribe(Observer.Create<T>(x =>
				{
					if (left <= 0) return;
					left--;
					o.OnNext(x);
					if (left == 0) o.OnCompleted();
				}, o.OnError, o.OnCompleted));
			});
		}

		/// <summary>Passes values on while the predicate holds; completes at the first value for which it doesn't.</summary>
		public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate)
		{
			return Create<T>(o => source.Subscribe(Observer.Create<T>(x =>
			{
				bool pass;
				try { pass = predicate(x); }
				catch (Exception e)
				{
					o.OnError(e);
					return;
				}
				if (pass) o.OnNext(x);
				else o.OnCompleted();
			}, o.OnError, o.OnCompleted)));
		}

		/// <summary>Passes values on until other sends a value; then completes.</summary>
		public static IObservable<T> TakeUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other)
		{
			return Create<T>(o =>
			{
				var group = new CompositeDisposable();
				var otherSubscription = new SingleAssignmentDisposable();
				group.Add(otherSubscription);
				otherSubscription.Disposable = other.Subscribe(Observer.Create<TOther>(_ => o.OnCompleted(), o.OnError, null));
				if (!group.IsDisposed)
				{
					group.Add(source.Subscribe(o));
				}
				return group;
			});
		}

		/// <summary>Drops values while the predicate holds; from the first value for which it doesn't, passes all on.</summary>
		public static IObservable<T> SkipWhile<T>(this IObservable<T> source, Func<T, bool> predicate)
		{
			return Create<T>(o =>
			{
				bool open = false;
				return source.Subscribe(Observer.Create<T>(x =>
				{
					if (!open)
					{
						try { open = !predicate(x); }
						catch (Exception e)
						{
							o.OnError(e);
							return;
						}
					}
					if (open) o.OnNext(x);
				}, o.OnError, o.OnCompleted));
			});
		}

		/// <summary>Drops values until other sends a value; from then on passes them on.</summary>
		public static IObservable<T> SkipUntil<T, TOther>(this IObservable<T> source, IObservable<TOther> other)
		{
			return Create<T>(o =>
			{
				bool open = false;
				var group = new CompositeDisposable();
				var otherSubscription = new SingleAssignmentDisposable();
				group.Add(otherSubscription);
				otherSubscription.Disposable = other.Subscribe(Observer.Create<TOther>(_ =>
				{
					open = true;
					otherSubscription.Dispose();
				}, o.OnError, null));
				group.Add(source.Subscribe(Observer.Create<T>(x =>
				{
					if (open) o.OnNext(x);
				}, o.OnError, o.OnCompleted)));
				return group;
			});
		}

		/// <summary>Drops a value equal to the one before it.</summary>
		public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source)
		{
			return Create<T>(o =>
			{
				bool hasLast = false;
				T last = default(T);
				var comparer = EqualityComparer<T>.Default;
				return source.Subscribe(Observer.Create<T>(x =>
				{
					if (hasLast && comparer.Equals(last, x)) return;
					hasLast = true;
					last = x;
					o.OnNext(x);
				}, o.OnError, o.OnCompleted));
			});
		}

		/// <summary>Passes on only the end of the source.</summary>
		public static IObservable<T> IgnoreElements<T>(this IObservable<T> source)
		{
			return Create<T>(o => source.Subscribe(Observer.Create<T>(null, o.OnError, o.OnCompleted)));
		}

		/// <summary>Hides what the source is (e.g. a Subject), keeping only its stream.</summary>
		public static IObservable<T> AsObservable<T>(this IObservable<T> source)
		{
			return Create<T>(o => source.Subscribe(o));
		}

		/// <summary>Calls the action once the stream ends by completion, error or disposal, after the end is passed on.</summary>
		public static IObservable<T> Finally<T>(this IObservable<T> source, Action finallyAction)
		{
			return Create<T>(o =>
			{
				var subscription = source.Subscribe(o);
				return Disposable.Create(() =>
				{
					subscription.Dispose();
					finallyAction();
				});
			});
		}

		/// <summary>On an error of type TException, goes on with the stream the handler returns for it; other errors pass on.</summary>
		public static IObservable<T> Catch<T, TException>(this IObservable<T> source, Func<TException, IObservable<T>> errorHandler)
			where TException : Exception
		{
			return Create<T>(o =>
			{
				var serial = new SerialDisposable();
				var first = new SingleAssignmentDisposable();
				serial.Disposable = first;
				first.Disposable = source.Subscribe(Observer.Create<T>(o.OnNext, ex =>
				{
					var typed = ex as TException;
					if (typed == null)
					{
						o.OnError(ex);
						return;
					}
					IObservable<T> next;
					try { next = errorHandler(typed); }
					catch (Exception e)
					{
						o.OnError(e);
						return;
					}
					var second = new SingleAssignmentDisposable();
					serial.Disposable = second;
					second.Disposable = next.Subscribe(o);
				}, o.OnCompleted));
				return serial;
			});
		}

		/// <summary>Subscribes to the source again each time it completes, until disposed or an error.</summary>
		public static IObservable<T> Repeat<T>(this IObservable<T> source)
		{
			return Create<T>(o =>
			{
				var serial = new SerialDisposable();
				Action subscribe = null;
				subscribe = () =>
				{
					if (serial.IsDisposed) return;
					var current = new SingleAssignmentDisposable();
					serial.Disposable = current;
					current.Disposable = source.Subscribe(Observer.Create<T>(o.OnNext, o.OnError, subscribe));
				};
				subscribe();
				return serial;
			});
		}

		/// <summary>Passes on the values of all sources as they come; completes when all have completed.</summary>
		public static IObservable<T> Merge<T>(params IObservable<T>[] sources)
		{
			return Merge((IEnumerable<IObservable<T>>)sources, int.MaxValue);
		}

		/// <summary>
		/// Passes on the values of all sources as they come, subscribed to at most maxConcurrent at a time, in
		/// order; completes when all have completed.
		/// </summary>
		public static IObservable<T> Merge<T>(IEnumerable<IObservable<T>> sources, int maxConcurrent)
		{
			return Create<T>(o =>
			{
				var queue = new Queue<IObservable<T>>(sources);
				if (queue.Count == 0)
				{
					o.OnCompleted();
					return Disposable.Empty;
				}
				var group = new CompositeDisposable();
				int active = 0;
				Action subscribeMore = null;
				subscribeMore = () =>
				{
					while (active < maxConcurrent && queue.Count > 0 && !group.IsDisposed)
					{
						var next = queue.Dequeue();
						active++;
						var subscription = new SingleAssignmentDisposable();
						group.Add(subscription);
						subscription.Disposable = next.Subscribe(Observer.Create<T>(o.OnNext, o.OnError, () =>
						{
							group.Remove(subscription);
							active--;
							if (active == 0 && queue.Count == 0) o.OnCompleted();
							else subscribeMore();
						}));
					}
				};
				subscribeMore();
				return group;
			});
		}

		/// <summary>Subscribes to the sources one after another, each when the one before has completed.</summary>
		public static IObservable<T> Concat<T>(params IObservable<T>[] sources)
		{
			return Concat((IEnumerable<IObservable<T>>)sources);
		}

		/// <summary>Subscribes to the sources one after another, each when the one before has completed.</summary>
		public static IObservable<T> Concat<T>(IEnumerable<IObservable<T>> sources)
		{
			return Create<T>(o =>
			{
				var e = sources.GetEnumerator();
				var serial = new SerialDisposable();
				Action subscribeNext = null;
				subscribeNext = () =>
				{
					if (serial.IsDisposed) return;
					if (!e.MoveNext())
					{
						o.OnCompleted();
						return;
					}
					var current = new SingleAssignmentDisposable();
					serial.Disposable = current;
					current.Disposable = e.Current.Subscribe(Observer.Create<T>(o.OnNext, o.OnError, subscribeNext));
				};
				subscribeNext();
				return serial;
			});
		}

		/// <summary>Shares one subscription to the source among the subscribers once connected.</summary>
		public static IConnectableObservable<T> Publish<T>(this IObservable<T> source)
		{
			var subject = new Subject<T>();
			return new ConnectableObservable<T>(source, subject, subject);
		}

		/// <summary>Like Publish, but passes on only the last value with the completion, to late subscribers too.</summary>
		public static IConnectableObservable<T> PublishLast<T>(this IObservable<T> source)
		{
			var subject = new AsyncSubject<T>();
			return new ConnectableObservable<T>(source, subject, subject);
		}

		/// <summary>Connects on the first subscription and disconnects when the last one is disposed.</summary>
		public static IObservable<T> RefCount<T>(this IConnectableObservable<T> source)
		{
			int count = 0;
			IDisposable connection = null;
			return Create<T>(o =>
			{
				var subscription = source.Subscribe(o);
				if (++count == 1) connection = source.Connect();
				return Disposable.Create(() =>
				{
					subscription.Dispose();
					if (--count == 0 && connection != null)
					{
						var c = connection;
						connection = null;
						c.Dispose();
					}
				});
			});
		}

		/// <summary>Passes on each value and the completion dueTime later on Time.time; an error passes on at once.</summary>
		public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime)
		{
			return Create<T>(o =>
			{
				var group = new CompositeDisposable();
				Action<Action> later = action =>
				{
					var scheduled = new SingleAssignmentDisposable();
					group.Add(scheduled);
					scheduled.Disposable = MainThreadDispatcher.Schedule(dueTime, () =>
					{
						group.Remove(scheduled);
						action();
					});
				};
				group.Add(source.Subscribe(Observer.Create<T>(x => later(() => o.OnNext(x)), o.OnError, () => later(o.OnCompleted))));
				return group;
			});
		}

		/// <summary>Passes on each value and the completion frameCount frames later; an error passes on at once.</summary>
		public static IObservable<T> DelayFrame<T>(this IObservable<T> source, int frameCount, FrameCountType frameCountType = FrameCountType.Update)
		{
			return Create<T>(o =>
			{
				var group = new CompositeDisposable();
				Action<Action> later = action =>
				{
					var scheduled = new SingleAssignmentDisposable();
					group.Add(scheduled);
					scheduled.Disposable = MainThreadDispatcher.ScheduleFrames(frameCount, frameCountType, () =>
					{
						group.Remove(scheduled);
						action();
					});
				};
				group.Add(source.Subscribe(Observer.Create<T>(x => later(() => o.OnNext(x)), o.OnError, () => later(o.OnCompleted))));
				return group;
			});
		}

		/// <summary>Ends with TimeoutException when no value comes within dueTime (on Time.time) of the subscription or the last value.</summary>
		public static IObservable<T> Timeout<T>(this IObservable<T> source, TimeSpan dueTime)
		{
			return Create<T>(o =>
			{
				var timer = new SerialDisposable();
				Action arm = () => timer.Disposable = MainThreadDispatcher.Schedule(dueTime, () => o.OnError(new TimeoutException()));
				arm();
				var subscription = source.Subscribe(Observer.Create<T>(x =>
				{
					arm();
					o.OnNext(x);
				}, ex =>
				{
					timer.Dispose();
					o.OnError(ex);
				}, () =>
				{
					timer.Dispose();
					o.OnCompleted();
				}));
				return Disposable.Create(() =>
				{
					timer.Dispose();
					subscription.Dispose();
				});
			});
		}

		/// <summary>Passes every message on in the next Update of the main-thread dispatcher, from whatever thread it came.</summary>
		public static IObservable<T> ObserveOnMainThread<T>(this IObservable<T> source)
		{
			return Create<T>(o =>
			{
				MainThreadDispatcher.EnsureCreated();
				var cancel = new BooleanDisposable();
				var subscription = source.Subscribe(Observer.Create<T>(
					x => MainThreadDispatcher.Post(() => { if (!cancel.IsDisposed) o.OnNext(x); }),
					ex => MainThreadDispatcher.Post(() => { if (!cancel.IsDisposed) o.OnError(ex); }),
					() => MainThreadDispatcher.Post(() => { if (!cancel.IsDisposed) o.OnCompleted(); })));
				return Disposable.Create(() =>
				{
					cancel.Dispose();
					subscription.Dispose();
				});
			});
		}
	}
}
