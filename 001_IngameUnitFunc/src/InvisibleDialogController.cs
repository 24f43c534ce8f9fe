using System;
using UnityEngine;

/// <summary>
/// A see-through dialog that covers the screen: it blocks touches to what lies under it and raises
/// OnClick on every tap (used to wait for a tap during effects).
/// </summary>
public class InvisibleDialogController : DialogController
{
	public event Action OnClick;

	private tk2dUIItem uiItem;

	protected override void Awake()
	{
		base.Awake();
		uiItem = GameObjectHelper.GetOrAddComponent<tk2dUIItem>(gameObject);
		uiItem.OnClick += HandleClick;
	}

	protected override void OnDestroy()
	{
		if (uiItem != null)
		{
			uiItem.OnClick -= HandleClick;
		}
		base.OnDestroy();
	}

	private void HandleClick()
	{
		if (OnClick != null)
		{
			OnClick();
		}
	}
}
