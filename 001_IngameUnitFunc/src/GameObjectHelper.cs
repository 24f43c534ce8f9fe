using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Shortcuts for game objects and their components: getting components, loading and making prefabs,
/// and setting layers and sorting over a whole tree.
/// </summary>
public static class GameObjectHelper
{
	/// <summary>The component of the object, null when the object is null or has none.</summary>
	public static T GetComponent<T>(GameObject obj)
	{
		if (obj == null)
		{
			return default(T);
		}
		return obj.GetComponent<T>();
	}

	public static void GetComponent<T>(this GameObject obj, out T component)
	{
		component = GetComponent<T>(obj);
	}

	/// <summary>Like GetComponent, with an error logged when the component is missing.</summary>
	public static T GetComponentWithAssert<T>(this GameObject obj)
	{
		var component = GetComponent<T>(obj);
		if (component == null)
		{
			Debug.LogError("GetComponentWithAssert: " + typeof(T).Name + " not found on " + (obj == null ? "null" : obj.name));
		}
		return component;
	}

	public static T GetComponentInChildren<T>(GameObject obj)
	{
		if (obj == null)
		{
			return default(T);
		}
		return obj.GetComponentInChildren<T>();
	}

	/// <summary>The component of the object, added first when it has none.</summary>
	public static T GetOrAddComponent<T>(this GameObject obj) where T : Component
	{
		var component = obj.GetComponent<T>();
		if (component == null)
		{
			component = obj.AddComponent<T>();
		}
		return component;
	}

	/// <summary>A prefab from the resources, e.g. "Effects/magic_circle" (null and an error when missing).</summary>
	public static GameObject GetPrefab(string path)
	{
		var prefab = Resources.Load<GameObject>(path);
		if (prefab == null)
		{
			Debug.LogError("GetPrefab: not found: " + path);
		}
		return prefab;
	}

	/// <summary>The component T of a prefab from the resources.</summary>
	public static T GetPrefab<T>(string path) where T : Component
	{
		var prefab = GetPrefab(path);
		return prefab == null ? null : prefab.GetComponent<T>();
	}

	/// <summary>A copy of the object (a component copies its whole game object).</summary>
	public static T Instantiate<T>(this T original) where T : UnityEngine.Object
	{
		if (original == null)
		{
			Debug.LogError("Instantiate: original is null");
			return null;
		}
		return UnityEngine.Object.Instantiate<T>(original);
	}

	/// <summary>A copy of the prefab under parent, at the local position and scale.</summary>
	public static GameObject Instantiate(GameObject prefab, Transform parent, Vector3 localPosition, Vector3 localScale)
	{
		var obj = Instantiate(prefab);
		if (obj == null)
		{
			return null;
		}
		obj.transform.parent = parent;
		obj.transform.localPosition = localPosition;
		obj.transform.localScale = localScale;
		obj.transform.localRotation = Quaternion.identity;
		return obj;
	}

	/// <summary>A copy of the object beside it: same parent, local position, rotation and scale.</summary>
	public static GameObject Clone(GameObject obj)
	{
		var clone = Instantiate(obj);
		if (clone == null)
		{
			return null;
		}
		clone.transform.parent = obj.transform.parent;
		clone.transform.localPosition = obj.transform.localPosition;
		clone.transform.localRotation = obj.transform.localRotation;
		clone.transform.localScale = obj.transform.localScale;
		clone.name = obj.name;
		return clone;
	}

	/// <summary>
	/// Copies the fields of src into dst, those T and its game base classes declare (the engine's own
	/// component state, such as the game object, stays).
	/// </summary>
	public static void CopyComponent<T>(T dst, T src) where T : Component
	{
		if (dst == null || src == null)
		{
			return;
		}
		for (var type = typeof(T); type != null && type != typeof(MonoBehaviour) && type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
		{
			foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				field.SetValue(dst, field.GetValue(src));
			}
		}
	}

	/// <summary>Destroys the component's game object, if any, and clears the reference.</summary>
	public static void SafeDestroyComponent<T>(ref T component) where T : Component
	{
		if (component != null)
		{
			UnityEngine.Object.Destroy(component.gameObject);
		}
		component = null;
	}

	/// <summary>True when the object is null or destroyed.</summary>
	public static bool Destroyed(UnityEngine.Object obj)
	{
		return obj == null;
	}

	/// <summary>Calls func for every object under root, children first in order, depth first; root itself is left out.</summary>
	public static void ForEachChildren(this Transform root, Action<GameObject> func)
	{
		for (int i = 0; i < root.childCount; i++)
		{
			var child = root.GetChild(i);
			func(child.gameObject);
			ForEachChildren(child, func);
		}
	}

	/// <summary>Calls func for root and every object under it.</summary>
	public static void ForEachChildrenWithSelf(this Transform root, Action<GameObject> func)
	{
		func(root.gameObject);
		ForEachChildren(root, func);
	}

	/// <summary>The first component T on root or under it (inactive objects too when includeInactive).</summary>
	public static T FindComponentRecursively<T>(this Transform root, bool includeInactive)
	{
		return root.GetComponentInChildren<T>(includeInactive);
	}

	public static void SetLayerRecursively(this GameObject root, int layer)
	{
		ForEachChildrenWithSelf(root.transform, obj => obj.layer = layer);
	}

	public static void SetLayerRecursively(this GameObject root, string layerName)
	{
		SetLayerRecursively(root, LayerMask.NameToLayer(layerName));
	}

	/// <summary>Sets the sorting layer of every renderer in the tree.</summary>
	public static void SetSortingLayerRecursively(this GameObject root, string sortingLayerName)
	{
		foreach (var renderer in root.GetComponentsInChildren<Renderer>(true))
		{
			renderer.sortingLayerName = sortingLayerName;
		}
	}

	/// <summary>Sets the sorting order of every renderer in the tree.</summary>
	public static void SetSortingOrderRecursively(this GameObject root, int sortingOrder)
	{
		foreach (var renderer in root.GetComponentsInChildren<Renderer>(true))
		{
			renderer.sortingOrder = sortingOrder;
		}
	}
}
