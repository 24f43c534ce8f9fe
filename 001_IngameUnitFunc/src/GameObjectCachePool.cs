/*
 * Obsolete holder of GameObjects in a list. Add ignores null, Remove reports whether the object
 * was present, and Capacity only adjusts the list's preallocation.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ある程度の数のGameObjectをアロケーションして、キャッシュプールから
/// Activate/Deactivateを行いたい場合はこのクラスを使用する。
/// </summary>
[System.Obsolete()]
public class GameObjectCachePool
{
	List<GameObject> list = new List<GameObject> ();

	int Capacity
	{
		get { return list.Capacity; }
		set { list.Capacity = value; }
	}

	public void Add(GameObject obj)
	{
		if (obj == null) {
			return;
		}
		list.Add (obj);
	}

	public bool Remove(GameObject obj)
	{
		return list.Remove (obj);
	}
}
