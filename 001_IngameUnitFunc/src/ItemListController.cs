using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A scrolling grid of list items in a tk2dUIScrollableArea. Setup builds one item a row entry with
/// the create callback and fills it with the update callback; Refresh changes the entry count and
/// RebuildItems fills every item again (after a sort, for example).
/// </summary>
public class ItemListController : MonoBehaviour
{
	[SerializeField]
	private tk2dUIScrollableArea scrollArea;
	[SerializeField]
	private int columnCount = 5;
	[SerializeField]
	private float itemWidth = 120f;
	[SerializeField]
	private float itemHeight = 120f;

	/// <summary>
	/// Space above the first row.
	/// </summary>
	public float MarginTop { get; set; }
	/// <summary>
	/// Extra length added to the content below the last row.
	/// </summary>
	public float ContentLengthMargin { get; set; }

	private int count;
	private Func<GameObject> createItem;
	private Action<GameObject, int> updateItem;
	private readonly List<GameObject> items = new List<GameObject>();

	private tk2dUIScrollableArea ScrollArea
	{
		get
		{
			if (scrollArea == null)
			{
				scrollArea = gameObject.GetComponentInChildren<tk2dUIScrollableArea>(true);
			}
			return scrollArea;
		}
	}

	public float VisibleAreaLength
	{
		get { return ScrollArea != null ? ScrollArea.VisibleAreaLength : 0f; }
	}

	/// <summary>
	/// whenBuilt runs once every item is made and filled.
	/// </summary>
	public void Setup(int _count, Func<GameObject> _createItem, Action<GameObject, int> _updateItem, Action whenBuilt = null)
	{
		createItem = _createItem;
		updateItem = _updateItem;
		foreach (var item in items)
		{
			Destroy(item);
		}
		items.Clear();
		Refresh(_count);
		RebuildItems();
		Util.Invoke(whenBuilt);
	}

	/// <summary>
	/// Creates or removes items so that there are _count, and resizes the scroll content.
	/// </summary>
	public void Refresh(int _count)
	{
		count = Mathf.Max(0, _count);
		while (items.Count < count)
		{
			var obj = createItem();
			var parent = ScrollArea != null && ScrollArea.contentContainer != null ? ScrollArea.contentContainer.transform : transform;
			obj.transform.parent = parent;
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = ItemPosition(items.Count);
			items.Add(obj);
		}
		while (count < items.Count)
		{
			var last = items[items.Count - 1];
			items.RemoveAt(items.Count - 1);
			Destroy(last);
		}
		if (ScrollArea != null)
		{
			int rows = (count + columnCount - 1) / columnCount;
			ScrollArea.ContentLength = MarginTop + rows * itemHeight + ContentLengthMargin;
		}
	}

	public void RebuildItems()
	{
		for (int i = 0; i < items.Count; i++)
		{
			items[i].transform.localPosition = ItemPosition(i);
			updateItem(items[i], i);
		}
	}

	private Vector3 ItemPosition(int index)
	{
		int column = index % columnCount;
		int row = index / columnCount;
		return new Vector3(itemWidth * (column + 0.5f), -(MarginTop + itemHeight * (row + 0.5f)), 0f);
	}
}
