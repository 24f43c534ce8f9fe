using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Horizontal paging over count items by dragging on a tk2dUIItem. The controller does not move any
/// object itself: it reports which item comes into view (OnActivate), where each visible item sits
/// (OnUpdate, x relative to the page), which one left the view (OnDeactivate) and when the page
/// changed (OnChanged, with ItemIndex already the new page). A tap without a drag raises OnClick.
/// The pages wrap around.
/// </summary>
public class UISwipeController : MonoBehaviour
{
	[SerializeField]
	private tk2dUIItem uiItem;
	/// <summary>
	/// Distance between two pages.
	/// </summary>
	[SerializeField]
	private float itemWidth = 640f;
	/// <summary>
	/// Share of itemWidth a drag must pass to turn the page.
	/// </summary>
	[SerializeField]
	private float changeThreshold = 0.2f;
	[SerializeField]
	private float tapDistance = 10f;
	[SerializeField]
	private float moveTime = 0.2f;

	public event Action<int> OnActivate;
	public event Action<int> OnDeactivate;
	public event Action<int, float> OnUpdate;
	public event Action<int, int> OnChanged;
	public event Action<int> OnClick;

	private int count;
	private int itemIndex;
	public int ItemIndex { get { return itemIndex; } }

	private bool dragging;
	private bool moving;
	private float dragStartX;
	private float offset;
	/// <summary>
	/// The neighbour in view: -1 when none, else the index of the page at -1 or +1 side.
	/// </summary>
	private int activeNeighbour = -1;
	private int activeSide;

	void Awake()
	{
		if (uiItem == null)
		{
			uiItem = GameObjectHelper.GetOrAddComponent<tk2dUIItem>(gameObject);
		}
		uiItem.OnDown += HandleDown;
		uiItem.OnRelease += HandleRelease;
	}

	public void Setup(int _count, int index)
	{
		count = _count;
		itemIndex = Mathf.Clamp(index, 0, Mathf.Max(0, count - 1));
		offset = 0f;
		dragging = false;
		activeNeighbour = -1;
		activeSide = 0;
	}

	/// <summary>
	/// Turns the page without a drag: to the right neighbour (next item) when right is true.
	/// </summary>
	public void ForceAutoSwipe(bool right)
	{
		if (moving || count <= 1)
		{
			return;
		}
		int side = right ? 1 : -1;
		ShowNeighbour(side);
		StartCoroutine(MoveTo(-side * itemWidth, true));
	}

	private int Wrap(int index)
	{
		return ((index % count) + count) % count;
	}

	private void HandleDown()
	{
		if (!enabled || moving || count <= 0)
		{
			return;
		}
		dragging = true;
		dragStartX = uiItem.Touch.position.x;
		offset = 0f;
	}

	void Update()
	{
		if (!dragging)
		{
			return;
		}
		float x = uiItem.Touch.position.x - dragStartX;
		if (count <= 1)
		{
			x = 0f;
		}
		SetOffset(Mathf.Clamp(x, -itemWidth, itemWidth));
	}

	private void HandleRelease()
	{
		if (!dragging)
		{
			return;
		}
		dragging = false;
		if (Mathf.Abs(offset) < tapDistance && activeNeighbour < 0)
		{
			SetOffset(0f);
			if (OnClick != null)
			{
				OnClick(itemIndex);
			}
			return;
		}
		bool change = itemWidth * changeThreshold <= Mathf.Abs(offset) && 0 <= activeNeighbour;
		float target = change ? Mathf.Sign(offset) * itemWidth : 0f;
		StartCoroutine(MoveTo(target, change));
	}

	/// <summary>
	/// A positive offset drags the page to the right and brings the previous item in.
	/// </summary>
	private void SetOffset(float value)
	{
		offset = value;
		int side = offset < 0f ? 1 : (0f < offset ? -1 : 0);
		if (side != 0 && side != activeSide)
		{
			ShowNeighbour(side);
		}
		if (OnUpdate != null)
		{
			OnUpdate(itemIndex, offset);
			if (0 <= activeNeighbour)
			{
				OnUpdate(activeNeighbour, offset + activeSide * itemWidth);
			}
		}
	}

	private void ShowNeighbour(int side)
	{
		HideNeighbour();
		if (count <= 1)
		{
			return;
		}
		activeSide = side;
		activeNeighbour = Wrap(itemIndex + side);
		if (OnActivate != null)
		{
			OnActivate(activeNeighbour);
		}
	}

	private void HideNeighbour()
	{
		if (0 <= activeNeighbour)
		{
			int hidden = activeNeighbour;
			activeNeighbour = -1;
			activeSide = 0;
			if (OnDeactivate != null)
			{
				OnDeactivate(hidden);
			}
		}
	}

	private IEnumerator MoveTo(float target, bool change)
	{
		moving = true;
		float from = offset;
		for (float time = 0f; time < moveTime; time += Time.deltaTime)
		{
			SetOffsetKeepingNeighbour(Mathf.Lerp(from, target, EasingFuncs.EaseOutCubic(0f, 1f, time / moveTime)));
			yield return null;
		}
		SetOffsetKeepingNeighbour(target);

		if (change)
		{
			int before = itemIndex;
			itemIndex = activeNeighbour;
			activeNeighbour = before;
			activeSide = -activeSide;
			offset = 0f;
			if (OnChanged != null)
			{
				OnChanged(before, itemIndex);
			}
			if (OnUpdate != null)
			{
				OnUpdate(itemIndex, 0f);
			}
		}
		else
		{
			offset = 0f;
			if (OnUpdate != null)
			{
				OnUpdate(itemIndex, 0f);
			}
		}
		HideNeighbour();
		moving = false;
	}

	private void SetOffsetKeepingNeighbour(float value)
	{
		offset = value;
		if (OnUpdate != null)
		{
			OnUpdate(itemIndex, offset);
			if (0 <= activeNeighbour)
			{
				OnUpdate(activeNeighbour, offset + activeSide * itemWidth);
			}
		}
	}
}
