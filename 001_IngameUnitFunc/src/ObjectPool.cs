/*
 * ObjectPool<T>.Create builds all capacity objects up front through newObject(i) and keeps them in
 * a free list. Alloc moves one object to the active list and runs onAlloc; Free moves it back and
 * runs onFree. Nothing is created after Create, so Alloc returns null once every object is active.
 * The static helpers wrap this for Unity components, by default toggling GameObject activity or
 * cloning a template.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public static class ObjectPool
{
    public static ObjectPool<T> CreateForGameObject<T>(int capacity, Func<int, T> newObject)
        where T : Component
    {
        return ObjectPool<T>.Create(
            capacity,
            newObject,
            obj => obj.gameObject.SetActive(true),
            obj => obj.gameObject.SetActive(false));
    }

    public static ObjectPool<T> CreateForGameObject<T>(int capacity, T baseObj, Action<T> onAlloc, Action<T> onFree)
        where T : Component
    {
        return CreateForGameObject<T>(capacity, baseObj, null, onAlloc, onFree);
    }

    public static ObjectPool<T> CreateForGameObject<T>(int capacity, T baseObj, Action<T, int> onInstanciated, Action<T> onAlloc, Action<T> onFree)
        where T : Component
    {
        var baseName = baseObj.name;
        return ObjectPool<T>.Create(capacity, i =>
        {
			T instanciated;
			// The last index reuses baseObj itself. Capacity 3 yields clones named X_0 and X_1
			// plus the template renamed X_2. The template's name was already read into baseName.
			if (i == capacity-1) {
				instanciated = baseObj;
			} else {
				instanciated = GameObjectHelper.Instantiate<T>(baseObj);
			}
            // Every instance, the template included, goes under baseObj's current parent.
            instanciated.transform.parent = baseObj.transform.parent;
            instanciated.name = baseName + "_" + i;
            if (onInstanciated != null)
            {
                onInstanciated(instanciated, i);
            }
            return instanciated;
        }, onAlloc, onFree);
    }
}

// 使いまわすUnityObject(GameObject及び、その子要素)用のクラス
public class ObjectPool<T> where T : class
{
    protected readonly static Action<T> emptyAction = delegate { };

    List<T> frees;
    List<T> actives;
    IList<T> activesR; // activesは公開ArrayList用のwrapperも保持する。毎回GCアロケしないため。

    Action<T> onAlloc;
    Action<T> onFree;

    /// <summary>
    /// Private, so Create is the only way to build a pool.
    /// </summary>
    ObjectPool()
    {
    }

    public static ObjectPool<T> Create(int capacity, Func<int, T> newObject, Action<T> onAlloc = null, Action<T> onFree = null)
    {
        var list = new ObjectPool<T>();
        list.Capacity = capacity;
        list.frees = new List<T>();
        list.actives = new List<T>();
        list.activesR = list.actives.AsReadOnly();
        // Null callbacks become a shared no-op, so Alloc and Free call them without checks.
        list.onAlloc = onAlloc ?? emptyAction;
        list.onFree = onFree ?? emptyAction;

        for (int i = 0, count = list.Capacity; i < count; i++)
        {
            var t = newObject(i);
            list.frees.Add(t);
        }

        return list;
    }

    public int Capacity { get; private set; }
    public int FreesCount { get { return this.frees.Count; } }
    public bool CanAlloc { get { return 0 < this.FreesCount; } } // notice. FreesCount=0 ⇔ ActivesCount=Capasity
    public IList<T> Actives { get { return this.activesR; } }

    public T Alloc()
    {
        // A null from PopOr means the free list is empty, and Alloc passes that null back.
        T t = this.frees.PopOr(null);
        if (object.ReferenceEquals(t, null))
        {
            return null;
        }
        this.actives.Add(t);
        this.onAlloc(t);
        return t;
    }

    public void Free(T obj)
    {
        // Only currently active objects move back. An object not in actives, such as one from
        // another pool, changes nothing and skips onFree.
        bool removed = this.actives.Remove(obj);

        if (!removed) // 二重でFreeしようとしたとき
        {
            return;
        }
        this.frees.Add(obj);
        this.onFree(obj);
    }

    public void FreeAll()
    {
        // Walking from the end keeps the remaining indices valid as Free removes each entry.
        for (int i = this.actives.Count - 1; 0 <= i; i--)
        {
            // 都合上Freeで配列から削除するのでFor文で回す
            var obj = this.actives[i];
            this.Free(obj);
        }
    }
}
