// Replacement for the UniRx library (UniRx.MainThreadDispatcher): a hidden DontDestroyOnLoad GameObject whose
// MonoBehaviour runs UniRx's coroutines, per-frame and FixedUpdate callbacks, timers (on Time.time) and the
// work posted back to the main thread, on the UnityEngine frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
	public enum FrameCountType
	{
		Update,
		FixedUpdate,
	}

	internal sealed class MainThreadDispatcher : MonoBehaviour
	{
		static MainThreadDispatcher instance;

		static readonly object postedLock = new object();
		static readonly Queue<Action> posted = new Queue<Action>();

		readonly List<FrameCallback> updateCallbacks = new List<FrameCallback>();
		readonly List<FrameCallback> fixedUpdateCallbacks = new List<FrameCallback>();

		/// <summary>Counts the FixedUpdate steps this dispatcher has run.</summary>
		internal long fixedStepCount;

		public static MainThreadDispatcher Instance
		{
			get
			{
				if (instance == null)
				{
					var go = new GameObject("MainThreadDispatcher");
					go.hideFlags = HideFlags.HideAndDontSave;
					DontDestroyOnLoad(go);
					instance = go.AddComponent<MainThreadDispatcher>();
				}
				return instance;
			}
		}

		/// <summary>Creates the dispatcher if there is none yet; call it on the main thread.</summary>
		public static void EnsureCreated()
		{
			if (Instance == null) throw new InvalidOperationException("MainThreadDispatcher could not be created");
		}

		/// <summary>Runs the action on the main thread in the dispatcher's next Update. Any thread may call it.</summary>
		public static void Post(Action action)
		{
			lock (postedLock) posted.Enqueue(action);
		}

		public static Coroutine StartUniRxCoroutine(IEnumerator routine)
		{
			return Instance.StartCoroutine(routine);
		}

		/// <summary>Calls the action in every Update of the frame loop until the result is disposed.</summary>
		public static IDisposable OnEveryUpdate(Action action)
		{
			return Instance.Register(Instance.updateCallbacks, action);
		}

		/// <summary>Calls the action in every FixedUpdate of the frame loop until the result is disposed.</summary>
		public static IDisposable OnEveryFixedUpdate(Action action)
		{
			return Instance.Register(Instance.fixedUpdateCallbacks, action);
		}

		/// <summary>Calls the action once, in the first Update at which Time.time has passed dueTime from now.</summary>
		public static IDisposable Schedule(TimeSpan dueTime, Action action)
		{
			var due = Time.time + (float)dueTime.TotalSeconds;
			var holder = new SingleAssignmentDisposable();
			holder.Disposable = OnEveryUpdate(() =>
			{
				if (Time.time < due) return;
				holder.Dispose();
				action();
			});
			return holder;
		}

		/// <summary>Calls the action once, frameCount frames (Update or FixedUpdate ones) from now.</summary>
		public static IDisposable ScheduleFrames(int frameCount, FrameCountType type, Action action)
		{
			var holder = new SingleAssignmentDisposable();
			if (type == FrameCountType.FixedUpdate)
			{
				var due = Instance.fixedStepCount + frameCount;
				holder.Disposable = OnEveryFixedUpdate(() =>
				{
					if (Instance.fixedStepCount < due) return;
					holder.Dispose();
					action();
				});
			}
			else
			{
				var due = Time.frameCount + frameCount;
				holder.Disposable = OnEveryUpdate(() =>
				{
					if (Time.frameCount < due) return;
					holder.Dispose();
					action();
				});
			}
			return holder;
		}

		IDisposable Register(List<FrameCallback> list, Action action)
		{
			var callback = new FrameCallback(action);
			list.Add(callback);
			return callback;
		}

		void Update()
		{
			while (true)
			{
				Action action;
				lock (postedLock)
				{
					if (posted.Count == 0) break;
					action = posted.Dequeue();
				}
				Guarded(action);
			}
			Run(updateCallbacks);
		}

		void FixedUpdate()
		{
			fixedStepCount++;
			Run(fixedUpdateCallbacks);
		}

		static void Run(List<FrameCallback> list)
		{
			foreach (var callback in list.ToArray())
			{
				if (!callback.IsDisposed) Guarded(callback.Action);
			}
			list.RemoveAll(c => c.IsDisposed);
		}

		/// <summary>An exception of one callback is logged, as Unity does for Update, and the others still run.</summary>
		static void Guarded(Action action)
		{
			try { action(); }
			catch (Exception e) { Debug.LogException(e); }
		}

		/// <summary>Work still posted when the dispatcher goes (e.g. on EngineLoop.Reset) is dropped with it.</summary>
		void OnDestroy()
		{
			if (instance != this) return;
			instance = null;
			lock (postedLock) posted.Clear();
		}

		sealed class FrameCallback : IDisposable
		{
			public readonly Action Action;
			public bool IsDisposed;

			public FrameCallback(Action action) { Action = action; }

			public void Dispose() { IsDisposed = true; }
		}
	}
}
