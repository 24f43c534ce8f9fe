// Stand-in for Unity's engine: the frame loop. Tracks live objects, runs the magic methods found by
// reflection (Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable, OnDestroy, ...), steps
// coroutines, and performs Destroy at the end of the frame.
// Host and tests: EngineLoop.Step(), EngineLoop.RunUntil(cond, maxFrames), EngineLoop.Reset().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		sealed class DestroyEntry { public Object target; public float due; }

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<DestroyEntry> destroyQueue = new List<DestroyEntry>();
		static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
		static readonly List<Action> sceneLoads = new List<Action>();
		static readonly List<IFrameTicker> tickers = new List<IFrameTicker>();
		internal static Action beforeFrame;

		// ---------------- public API ----------------

		/// <summary>Runs one frame.</summary>
		public static void Step()
		{
			beforeFrame?.Invoke();
			Time.Advance();

			// Start before the first Update
			foreach (var b in behaviours.ToArray())
				if (!b.started && b.awoken && !b.destroyed && b.isActiveAndEnabled)
				{
					b.started = true;
					Call(b, "Start");
				}
			while (Time.NextFixedStep())
			{
				Time.inFixedStep = true;
				try
				{
					foreach (var b in behaviours.ToArray())
						if (b.started && !b.destroyed && b.isActiveAndEnabled) Call(b, "FixedUpdate");
				}
				finally { Time.inFixedStep = false; }
			}
			foreach (var b in behaviours.ToArray())
				if (b.started && !b.destroyed && b.isActiveAndEnabled) Call(b, "Update");

			foreach (var tk in tickers.ToArray())
				if (tk.TickAlive) tk.Tick(Time.deltaTime);
			tickers.RemoveAll(tk => !tk.TickAlive);
			foreach (var c in coroutines.ToArray())
				if (!c.finished && c.wait != Coroutine.Wait.EndOfFrame && c.Ready()) c.Advance();
			coroutines.RemoveAll(c => c.finished);

			foreach (var b in behaviours.ToArray())
				if (b.started && !b.destroyed && b.isActiveAndEnabled) Call(b, "LateUpdate");

			GUIRecorder.BeginFrame();
			try
			{
				// OnGUI runs once per frame here, unlike Unity, which calls it several times per
				// frame, once for each layout, repaint and input event.
				foreach (var b in behaviours.ToArray())
					if (!b.destroyed && b.isActiveAndEnabled) Call(b, "OnGUI");
			}
			finally { GUIRecorder.EndFrame(); }

			foreach (var c in coroutines.ToArray())
				if (!c.finished && c.wait == Coroutine.Wait.EndOfFrame) c.Advance();
			coroutines.RemoveAll(c => c.finished);

			ProcessDestroyQueue();
			if (sceneLoads.Count > 0)
			{
				var loads = sceneLoads.ToArray();
				sceneLoads.Clear();
				foreach (var load in loads) load();
			}
		}

		/// <summary>Steps frames until the condition holds (checked before each frame); returns whether it did.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				Step();
			}
			return condition();
		}

		/// <summary>Destroys every object, drops coroutines and pending destroys, and resets Time.</summary>
		public static void Reset()
		{
			// OnDestroy handlers may create objects again (e.g. a singleton's Instance): repeat a few times
			for (int pass = 0; pass < 5 && objects.Count > 0; pass++)
			{
				foreach (var go in objects.ToArray())
					if (!go.destroyed && go.transform != null && go.transform.parentRef == null) DestroyNow(go);
				foreach (var go in objects.ToArray()) if (!go.destroyed) DestroyNow(go);
				objects.RemoveAll(o => o.destroyed);
			}
			foreach (var go in objects) go.destroyed = true;
			objects.Clear();
			behaviours.Clear();
			foreach (var c in coroutines) c.finished = true;
			coroutines.Clear();
			tickers.Clear();
			destroyQueue.Clear();
			sceneLoads.Clear();
			Time.Reset();
			SceneManagement.SceneManager.ResetState();
			Application.ResetState();
			Random.InitState(0);
			GUIRecorder.Reset();
			Input.Reset();
		}

		// ---------------- registry ----------------

		internal static void Register(GameObject go) { objects.Add(go); }
		internal static IEnumerable<GameObject> AllObjects()
		{
			foreach (var go in objects.ToArray()) if (!go.destroyed) yield return go;
		}
		internal static IEnumerable<GameObject> RootObjects()
		{
			foreach (var go in objects.ToArray())
				if (!go.destroyed && go.transform != null && go.transform.parentRef == null) yield return go;
		}
		internal static IEnumerable<Object> FindAll(Type type)
		{
			foreach (var go in objects.ToArray())
			{
				if (go.destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (var c in go.components.ToArray())
					if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		// ---------------- lifecycle ----------------

		internal static void ComponentAdded(Component c)
		{
			if (c is MonoBehaviour mb)
			{
				behaviours.Add(mb);
				if (c.gameObject.activeInHierarchy) Activate(mb);
			}
		}

		// Registers behaviours created by the cloner, then runs Awake/OnEnable on the active ones.
		internal static void ClonedTree(GameObject root)
		{
			var all = new List<Component>();
			Collect(root, all);
			foreach (var c in all) if (c is MonoBehaviour mb) behaviours.Add(mb);
			ActivateTree(root);
		}
		static void Collect(GameObject go, List<Component> into)
		{
			into.AddRange(go.components);
			foreach (var child in go.transform.children) Collect(child.gameObject, into);
		}

		static void Activate(MonoBehaviour mb)
		{
			if (!mb.awoken)
			{
				mb.awoken = true;
				Call(mb, "Awake");
			}
			if (!mb.destroyed && mb.enabledFlag && !mb.enableCalled && mb.gameObject.activeInHierarchy)
			{
				mb.enableCalled = true;
				Call(mb, "OnEnable");
			}
		}
		static void Deactivate(MonoBehaviour mb)
		{
			if (mb.enableCalled)
			{
				mb.enableCalled = false;
				Call(mb, "OnDisable");
			}
		}

		internal static void ActivateTree(GameObject go)
		{
			if (go.destroyed || !go.activeInHierarchy) return;
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed && go.activeInHierarchy) Activate(mb);
			foreach (var child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) ActivateTree(child.gameObject);
		}
		internal static void DeactivateTree(GameObject go)
		{
			foreach (var c in go.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed)
				{
					Deactivate(mb);
					mb.StopAllCoroutines();
				}
			foreach (var child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf) DeactivateTree(child.gameObject);
		}
		internal static void EnabledChanged(Behaviour b)
		{
			if (!(b is MonoBehaviour mb) || mb.destroyed || mb.gameObject == null || !mb.gameObject.activeInHierarchy) return;
			if (mb.enabledFlag) Activate(mb);
			else Deactivate(mb);
		}

		internal static void AddTicker(IFrameTicker t) { tickers.Add(t); }
		internal static void RequestSceneLoad(Action load) { sceneLoads.Add(load); }

		// ---------------- destroy ----------------

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			destroyQueue.Add(new DestroyEntry { target = obj, due = Time.time + delay });
		}
		static void ProcessDestroyQueue()
		{
			if (destroyQueue.Count == 0) return;
			var due = destroyQueue.FindAll(e => e.due <= Time.time + 1e-6f);
			destroyQueue.RemoveAll(e => e.due <= Time.time + 1e-6f);
			foreach (var e in due)
				if (!e.target.destroyed) DestroyNow(e.target);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.destroyed) return;
			if (obj is GameObject go)
			{
				if (go.activeInHierarchy) DeactivateTree(go);
				DestroyTree(go);
				var t = go.transform;
				if (t != null && t.parentRef != null) { t.parentRef.children.Remove(t); t.parentRef = null; }
				objects.RemoveAll(o => o.destroyed);
			}
			else if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			}
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					Deactivate(mb);
					if (mb.awoken) Call(mb, "OnDestroy");
					Release(mb);
				}
				c.destroyed = true;
				c.gameObject?.components.Remove(c);
			}
			else obj.destroyed = true;
		}
		static void DestroyTree(GameObject go)
		{
			foreach (var child in go.transform != null ? go.transform.children.ToArray() : new Transform[0])
				DestroyTree(child.gameObject);
			foreach (var c in go.components.ToArray())
			{
				if (c is MonoBehaviour mb)
				{
					if (mb.awoken) Call(mb, "OnDestroy");
					Release(mb);
				}
				c.destroyed = true;
			}
			go.destroyed = true;
		}
		static void Release(MonoBehaviour mb)
		{
			mb.StopAllCoroutines();
			behaviours.Remove(mb);
		}

		// ---------------- coroutines & invoke ----------------

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			var c = new Coroutine(owner, routine, methodName);
			owner.coroutines.Add(c);
			coroutines.Add(c);
			c.Advance();
			return c;
		}

		// ---------------- reflection ----------------

		static MethodInfo Find(Type type, string name, int paramCount)
		{
			var key = (type, name + "/" + paramCount);
			if (methodCache.TryGetValue(key, out var mi)) return mi;
			mi = null;
			for (var t = type; t != null && t != typeof(MonoBehaviour) && mi == null; t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == paramCount && !m.IsGenericMethodDefinition) { mi = m; break; }
			methodCache[key] = mi;
			return mi;
		}

		static void Call(MonoBehaviour mb, string name)
		{
			var m = Find(mb.GetType(), name, 0);
			if (m != null) Run(mb, m, null);
		}
		static void Run(MonoBehaviour mb, MethodInfo m, object[] args)
		{
			object result;
			try { result = m.Invoke(mb, args); }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return; }
			// Any called method that returns an IEnumerator is started as a coroutine here,
			// including Update, LateUpdate and FixedUpdate. Unity does this only for methods that
			// may be coroutines, such as Start, and reports an error for Update-style methods.
			if (result is IEnumerator routine && !mb.destroyed) mb.StartCoroutine(routine);
		}

		// SendMessage / OnApplicationPause-style calls: finds the method with 0 or 1 parameter.
		internal static bool InvokeMessage(MonoBehaviour mb, string name, object value)
		{
			var m = value == null ? Find(mb.GetType(), name, 0) ?? Find(mb.GetType(), name, 1) : Find(mb.GetType(), name, 1) ?? Find(mb.GetType(), name, 0);
			if (m == null) return false;
			Run(mb, m, m.GetParameters().Length == 1 ? new[] { value } : null);
			return true;
		}
		internal static IEnumerator InvokeForEnumerator(MonoBehaviour mb, string name, object value)
		{
			var m = value == null ? Find(mb.GetType(), name, 0) ?? Find(mb.GetType(), name, 1) : Find(mb.GetType(), name, 1);
			if (m == null) return null;
			var args = m.GetParameters().Length == 1 ? new[] { value } : null;
			try { return m.Invoke(mb, args) as IEnumerator; }
			catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
		}

		/// <summary>Sends OnApplicationPause(paused) to every active behaviour, as the player does when the app is suspended or resumed.</summary>
		public static void ApplicationPause(bool paused) { Broadcast("OnApplicationPause", paused); }

		/// <summary>Sends an application message (e.g. "OnApplicationPause" with true/false, "OnApplicationQuit") to every live behaviour.</summary>
		internal static void Broadcast(string name, object value)
		{
			foreach (var b in behaviours.ToArray())
				if (!b.destroyed && b.gameObject != null && b.gameObject.activeInHierarchy) InvokeMessage(b, name, value);
		}
	}
}
