// Stand-in for Unity's engine: what Object.Instantiate does. Clones a GameObject tree with copies of its
// components; references inside the tree point at the copies. Game scripts copy their serialized fields
// (public or [SerializeField], not [NonSerialized]) as Unity does; engine and plugin stand-ins copy all fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

		internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Vector3? position, Quaternion? rotation)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
			if (srcRoot == null)
			{
				// A shallow MemberwiseClone here, so arrays, lists and other referenced objects
				// stay shared with the original, whereas Unity's Instantiate of an asset gives the
				// copy its own serialized data.
				var copy = (Object)MemberwiseCopy(original);
				copy.name = original.name + "(Clone)";
				return copy;
			}

			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var dstRoot = CloneTree(srcRoot, map);
			dstRoot.name = srcRoot.name + "(Clone)";
			foreach (var pair in map)
				if (pair.Value is Component c && !(c is Transform)) CopyFields((Component)pair.Key, c, map);

			var t = dstRoot.transform;
			if (parent != null)
			{
				if (position.HasValue)
				{
					t.SetParent(parent, false);
					t.position = position.Value;
					t.rotation = rotation.Value;
				}
				else if (worldPositionStays)
				{
					// keep the original's world placement
					t.parentRef = null;
					t.localPos = srcRoot.transform.position; t.localRot = srcRoot.transform.rotation; t.localScl = srcRoot.transform.lossyScale;
					AttachSilently(t, parent, true);
				}
				else AttachSilently(t, parent, false);
			}
			else if (position.HasValue)
			{
				t.localPos = position.Value;
				t.localRot = rotation.Value;
			}
			EngineLoop.ClonedTree(dstRoot);

			if (original is GameObject) return dstRoot;
			return (Object)map[original];
		}

		static void AttachSilently(Transform t, Transform parent, bool worldPositionStays)
		{
			if (!worldPositionStays) { t.parentRef = parent; parent.children.Add(t); return; }
			var wp = t.localPos; var wr = t.localRot; var ws = t.localScl;
			t.parentRef = parent; parent.children.Add(t);
			t.position = wp; t.rotation = wr;
			var ps = parent.lossyScale;
			t.localScl = new Vector3(ps.x == 0 ? 0 : ws.x / ps.x, ps.y == 0 ? 0 : ws.y / ps.y, ps.z == 0 ? 0 : ws.z / ps.z);
		}

		static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
		{
			var dst = new GameObject(src.name, true);
			dst.activeSelfFlag = src.activeSelfFlag;
			dst.layer = src.layer;
			dst.tag = src.tag;
			map[src] = dst;
			foreach (var c in src.components)
			{
				if (c.destroyed) continue;
				var nc = dst.AddComponentInternal(c.GetType(), false);
				if (nc is Transform nt) dst.SetTransform(nt);
				if (nc is Behaviour nb) nb.enabledFlag = ((Behaviour)c).enabledFlag;
				map[c] = nc;
			}
			var st = src.transform; var dt = dst.transform;
			dt.localPos = st.localPos; dt.localRot = st.localRot; dt.localScl = st.localScl;
			foreach (var child in st.children)
			{
				if (child.destroyed) continue;
				var cc = CloneTree(child.gameObject, map);
				cc.transform.parentRef = dt;
				dt.children.Add(cc.transform);
			}
			return dst;
		}

		static bool IsStandIn(Type t) { return t.Assembly == typeof(Object).Assembly; }

		static List<FieldInfo> Fields(Type type)
		{
			if (fieldCache.TryGetValue(type, out var list)) return list;
			list = new List<FieldInfo>();
			for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				bool standIn = IsStandIn(t);
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsInitOnly && !standIn) continue;
					// Interface-typed fields keep the clone's own value even when marked
					// [SerializeReference], which Unity copies.
					if (typeof(Delegate).IsAssignableFrom(f.FieldType) || f.FieldType.IsInterface) continue;
					if (!standIn)
					{
						if (f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
						if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
						if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					}
					list.Add(f);
				}
			}
			fieldCache[type] = list;
			return list;
		}

		static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
		{
			foreach (var f in Fields(src.GetType()))
			{
				var v = Remap(f.GetValue(src), map, IsStandIn(f.DeclaringType));
				if (!ReferenceEquals(v, Skip)) f.SetValue(dst, v);
			}
		}

		static object Remap(object value, Dictionary<object, object> map, bool standIn)
		{
			if (value == null) return null;
			if (value is Object o) return map.TryGetValue(o, out var m) ? m : o;
			if (value is Array arr)
			{
				var et = arr.GetType().GetElementType();
				// A multidimensional array is copied here, while Unity does not serialize such
				// arrays and leaves the clone's field at its own value.
				if (arr.Rank != 1) return arr.Clone();
				var copy = Array.CreateInstance(et, arr.Length);
				for (int i = 0; i < arr.Length; i++) copy.SetValue(Item(arr.GetValue(i), map, standIn), i);
				return copy;
			}
			var type = value.GetType();
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in (IList)value) list.Add(Item(item, map, standIn));
				return list;
			}
			if (!standIn && !type.IsValueType && type != typeof(string) && type.IsDefined(typeof(SerializableAttribute), false) && !(value is Delegate))
			{
				// serializable plain classes are copied by value in Unity
				var copy = MemberwiseCopy(value);
				// Every non-readonly instance field of the nested class is copied, including
				// private ones without [SerializeField], and fields this code will not copy keep a
				// reference shared with the original; Unity copies only the nested class's
				// serialized fields.
				for (var t = type; t != null && t != typeof(object); t = t.BaseType)
					foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (!f.IsInitOnly) f.SetValue(copy, Item(f.GetValue(value), map, false));
				return copy;
			}
			if (standIn && !type.IsValueType && type != typeof(string))
			{
				// engine-side data classes (e.g. AnimationState) are copied; other live objects stay the clone's own
				if (type.Namespace != null && type.Namespace.StartsWith("UnityEngine", StringComparison.Ordinal) && type.Assembly == typeof(Object).Assembly)
					return MemberwiseCopy(value);
				if (type.IsDefined(typeof(SerializableAttribute), false)) return MemberwiseCopy(value);
				return Skip;
			}
			// Unity does not serialize other reference types (dictionaries, subjects...): the clone keeps its own
			if (!type.IsValueType && type != typeof(string)) return Skip;
			return value;
		}

		static readonly object Skip = new object();
		static object Item(object item, Dictionary<object, object> map, bool standIn)
		{
			var v = Remap(item, map, standIn);
			return ReferenceEquals(v, Skip) ? item : v;
		}
		static readonly MethodInfo memberwiseClone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
		static object MemberwiseCopy(object o) { return memberwiseClone.Invoke(o, null); }
	}
}
