using System;
using UnityEngine;

/// <summary>
/// A drag of this object by the finger on its tk2dUIItem. The owner decides when a drag starts and
/// ends (TriggerDragStart, TriggerDragEnd); in between, OnUpdate reports the finger each frame, in
/// world units relative to this object's position.
/// </summary>
public class UIDragController : MonoBehaviour
{
	public event Action OnStarted;
	public event Action OnFinished;
	public event Action<Vector2> OnUpdate;

	private tk2dUIItem uiItem;
	private bool dragging;

	/// <summary>
	/// The finger's last screen position, read by drop targets when the drag ends.
	/// </summary>
	public Vector2 TouchPosition { get; private set; }

	public void Setup(tk2dUIItem _uiItem)
	{
		uiItem = _uiItem;
	}

	public void TriggerDragStart()
	{
		if (dragging)
		{
			return;
		}
		dragging = true;
		ReadTouch();
		if (OnStarted != null)
		{
			OnStarted();
		}
	}

	public void TriggerDragEnd()
	{
		if (!dragging)
		{
			return;
		}
		ReadTouch();
		dragging = false;
		if (OnFinished != null)
		{
			OnFinished();
		}
	}

	void Update()
	{
		if (!dragging)
		{
			return;
		}
		ReadTouch();
		if (OnUpdate != null)
		{
			OnUpdate(ToLocal(TouchPosition));
		}
	}

	private void ReadTouch()
	{
		if (uiItem != null)
		{
			TouchPosition = uiItem.Touch.position;
		}
	}

	private Vector2 ToLocal(Vector2 screenPos)
	{
		var camera = Camera.main;
		if (camera == null)
		{
			return screenPos;
		}
		Vector3 world = camera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, camera.nearClipPlane));
		Vector3 diff = world - transform.position;
		return new Vector2(diff.x, diff.y);
	}
}
