// Stand-in for 2D Toolkit's tk2dUIItem (and tk2dUITouch): a touchable UI item. Nothing is hit-tested;
// the host or a test presses it with SimulateDown / SimulateMove / SimulateRelease / SimulateClick, which
// raise the item's events (OnDown, OnUp, OnClick, OnRelease and the ...UIItem forms of the last three)
// and send the message names set on sendMessageTarget, as the real item does for a touch.
using System;
using UnityEngine;

public struct tk2dUITouch
{
	public Vector2 position;

	public tk2dUITouch(Vector2 position)
	{
		this.position = position;
	}
}

public class tk2dUIItem : MonoBehaviour
{
	public event Action OnDown;
	public event Action OnUp;
	public event Action OnClick;
	public event Action OnRelease;
	public event Action<tk2dUIItem> OnUpUIItem;
	public event Action<tk2dUIItem> OnClickUIItem;
	public event Action<tk2dUIItem> OnReleaseUIItem;

	/// Receiver of the messages below (each sent with this item as argument); empty names send nothing.
	public GameObject sendMessageTarget;
	public string SendMessageOnDownMethodName = "";
	public string SendMessageOnUpMethodName = "";
	public string SendMessageOnClickMethodName = "";
	public string SendMessageOnReleaseMethodName = "";

	tk2dUIItem parentUIItem;
	bool isPressed;

	public tk2dUIItem ParentUIItem { get { return parentUIItem; } }

	/// The touch that is pressing this item (its last position).
	public tk2dUITouch Touch { get; private set; }

	void Awake()
	{
		UpdateParent();
	}

	/// Sets the parent item to the nearest tk2dUIItem above this one in the hierarchy.
	public void UpdateParent()
	{
		parentUIItem = null;
		for (var t = transform.parent; t != null; t = t.parent)
		{
			var item = t.GetComponent<tk2dUIItem>();
			if (item != null)
			{
				parentUIItem = item;
				break;
			}
		}
	}

	public void ManuallySetParent(tk2dUIItem newParent)
	{
		parentUIItem = newParent;
	}

	public void RemoveParent()
	{
		parentUIItem = null;
	}

	bool CanTakeInput
	{
		get { return enabled && gameObject.activeInHierarchy && tk2dUIManager.AcceptsInput; }
	}

	/// A finger goes down on the item at the given screen position. Returns false when the item
	/// takes no input (disabled, inactive, or UI input switched off).
	public bool SimulateDown(Vector2 position)
	{
		if (!CanTakeInput || isPressed) return false;
		Touch = new tk2dUITouch(position);
		isPressed = true;
		Raise(OnDown, null, SendMessageOnDownMethodName);
		return true;
	}

	/// The pressing finger moves to a new screen position.
	public void SimulateMove(Vector2 position)
	{
		if (isPressed) Touch = new tk2dUITouch(position);
	}

	/// The finger lifts: OnUp, then OnClick when it lifts over the item, then OnRelease.
	public void SimulateRelease(bool overItem)
	{
		if (!isPressed) return;
		isPressed = false;
		Raise(OnUp, OnUpUIItem, SendMessageOnUpMethodName);
		if (overItem && CanTakeInput) Raise(OnClick, OnClickUIItem, SendMessageOnClickMethodName);
		Raise(OnRelease, OnReleaseUIItem, SendMessageOnReleaseMethodName);
	}

	/// A full tap on the item: down, then release over it. Returns false when the item takes no input.
	public bool SimulateClick()
	{
		if (!SimulateDown(Touch.position)) return false;
		SimulateRelease(true);
		return true;
	}

	void Raise(Action plain, Action<tk2dUIItem> withItem, string message)
	{
		if (plain != null) plain();
		if (withItem != null) withItem(this);
		if (sendMessageTarget != null && !string.IsNullOrEmpty(message))
			sendMessageTarget.SendMessage(message, this, SendMessageOptions.RequireReceiver);
	}

	void OnDisable()
	{
		if (isPressed) SimulateRelease(false);
	}
}
