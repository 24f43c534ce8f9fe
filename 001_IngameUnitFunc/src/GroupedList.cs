/*
 * Each tag string maps to its own List, which Add creates lazily. Find returns null for an unknown
 * tag. Add skips data already under that tag, so each list holds distinct items. Removing an item
 * keeps the tag's list even once it is empty; Remove(tag) drops the list.
 */
using System.Collections.Generic;
using System;

/// <summary>
/// 任意のtag（文字列）が付与されたデータ一覧を格納できるようにするクラス
/// tag==""を使うことで通常のリスト的に使用できる。
/// 使用例：敵オブジェクトにtagを付与し、自身と距離の近いオブジェクトを抽出する等。
/// </summary>
public class GroupedList<T>
{
	Dictionary<string, List<T>> taggedList = new Dictionary<string, List<T>>();

	List<T> GetOrCreate(string tag)
	{
		List<T> list = null;
		if (!taggedList.TryGetValue(tag, out list)) {
			list = new List<T>();
			taggedList.Add(tag, list);
		}
		return list;
	}

	public List<T> Find(string tag)
	{
		List<T> list = null;
		taggedList.TryGetValue(tag, out list);
		return list;
	}

	public void Add(string tag, T data)
	{
		var list = GetOrCreate(tag);
		if(!list.Contains(data))
		{
			list.Add(data);
		}
		return;
	}

	public bool Remove(string tag, T data)
	{
		var list = Find(tag);
		if(list == null)
		{
			return false;
		}
		return list.Remove(data);
	}

	// 指定tagに紐づくリストを削除。
	public void Remove(string tag)
	{
		taggedList.Remove(tag);
	}

	public bool Contains(string tag, T data)
	{
		var list = Find(tag);
		if(list == null)
		{
			return false;
		}
		return list.Contains(data);
	}
}
