// Stand-in for 2D Toolkit's tk2dUIScrollableArea and tk2dUIScrollbar: they keep their lengths and
// scroll value (0..1). Setting the scrollbar's Value raises its OnScroll and message;
// SetScrollPercentWithoutEvent does not. Nothing moves on screen.
using System;
using UnityEngine;

public class tk2dUIScrollableArea : MonoBehaviour
{
	public float ContentLength;
	public float VisibleAreaLength = 100;

	/// The object the scrolled content hangs under.
	public GameObject contentContainer;

	float value;

	public void SetScrollPercentWithoutEvent(float percent)
	{
		value = Mathf.Clamp01(percent);
	}
}

public class tk2dUIScrollbar : MonoBehaviour
{
	public float scrollBarLength = 100;
	public float thumbLength = 20;

	/// Receiver of SendMessageOnScrollMethodName (sent with this scrollbar) when Value changes.
	public GameObject SendMessageTarget;
	public string SendMessageOnScrollMethodName = "";

	float value;

	public event Action<tk2dUIScrollbar> OnScroll;

	public float Value
	{
		get { return value; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (v == this.value) return;
			this.value = v;
			if (OnScroll != null) OnScroll(this);
			if (SendMessageTarget != null && !string.IsNullOrEmpty(SendMessageOnScrollMethodName))
				SendMessageTarget.SendMessage(SendMessageOnScrollMethodName, this, SendMessageOptions.RequireReceiver);
		}
	}

	public void SetScrollPercentWithoutEvent(float percent)
	{
		value = Mathf.Clamp01(percent);
	}
}
