// Stand-in for Unity's engine (UnityEngine.GameObject): holds a Transform and components, activity,
// layer/tag, component look-ups, AddComponent (runs Awake/OnEnable when active), SendMessage, Find.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		Transform transformRef;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, null) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			EngineLoop.Register(this);
			transformRef = (Transform)AddComponentInternal(typeof(Transform), false);
			if (components != null)
				foreach (var t in components) AddComponent(t);
		}

		// used by the cloner: no Transform yet, not registered activity-wise until finished
		internal GameObject(string name, bool raw)
		{
			this.name = name;
			EngineLoop.Register(this);
		}
		internal void SetTransform(Transform t) { transformRef = t; }

		public Transform transform { get { return transformRef; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// This stub accepts any layer number and any tag string. Unity reports an error for a
		/// layer outside 0 to 31, and throws for a tag that is not defined in the project.
		/// </summary>
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";

		public bool activeSelf { get { return activeSelfFlag; } }
		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || !activeSelfFlag) return false;
				var p = transformRef != null ? transformRef.parentRef : null;
				return p == null || p.gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (activeSelfFlag == value) return;
			var p = transformRef != null ? transformRef.parentRef : null;
			bool parentActive = p == null || p.gameObject.activeInHierarchy;
			activeSelfFlag = value;
			if (!parentActive) return;
			if (value) EngineLoop.ActivateTree(this);
			else EngineLoop.DeactivateTree(this);
		}

		// ---- components ----
		internal Component AddComponentInternal(Type type, bool runLifecycle)
		{
			Component c;
			try { c = (Component)Activator.CreateInstance(type, true); }
			catch (TargetInvocationException e) { throw e.InnerException ?? e; }
			c.gameObjectRef = this;
			c.objectName = name;
			components.Add(c);
			if (runLifecycle) EngineLoop.ComponentAdded(c);
			return c;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform) && transformRef != null) return transformRef;
			foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var need in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (need != null && GetComponent(need) == null) AddComponent(need);
			return AddComponentInternal(componentType, true);
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(Type type)
		{
			foreach (var c in components)
				if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>() { var l = new List<T>(); GetComponents(l); return l.ToArray(); }
		public void GetComponents<T>(List<T> results)
		{
			results.Clear();
			foreach (var c in components)
				if (!c.destroyed && c is T t) results.Add(t);
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return null;
			var c = GetComponent(type);
			if (c != null) return c;
			foreach (var child in transformRef.children)
			{
				var r = child.gameObject.GetComponentInChildren(type, includeInactive);
				if (r != null) return r;
			}
			return null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var l = new List<T>();
			GetComponentsInChildren(includeInactive, l);
			return l.ToArray();
		}
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			CollectInChildren(includeInactive, results);
		}
		void CollectInChildren<T>(bool includeInactive, List<T> results)
		{
			if (!includeInactive && !activeInHierarchy) return;
			foreach (var c in components)
				if (!c.destroyed && c is T t) results.Add(t);
			foreach (var child in transformRef.children)
				child.gameObject.CollectInChildren(includeInactive, results);
		}

		// ---- messages ----
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool found = false;
			foreach (var c in components.ToArray())
			{
				if (c.destroyed || !(c is MonoBehaviour mb)) continue;
				if (EngineLoop.InvokeMessage(mb, methodName, value)) found = true;
			}
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		/// <summary>
		/// The options argument is ignored, and every object up the parent chain is sent the
		/// message without requiring a receiver. So a missing receiver gives no error here, unlike
		/// Unity, which logs one when RequireReceiver is in effect.
		/// </summary>
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			for (var t = transformRef; t != null; t = t.parentRef)
				t.gameObject.SendMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}

		// ---- static find ----
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.Contains("/"))
			{
				var path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string first = slash < 0 ? path : path.Substring(0, slash);
				foreach (var go in EngineLoop.RootObjects())
				{
					if (go.name != first || !go.activeInHierarchy) continue;
					if (slash < 0) return go;
					var t = go.transform.Find(path.Substring(slash + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (var go in EngineLoop.AllObjects())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}
	}

	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
