using System;
using UnityEngine;

/// <summary>
/// A switch that moves between off (0) and on (1) over a short time. OnUpdated reports the value
/// each frame of the move; OnChanged reports the new state once the move is over.
/// </summary>
public class UIOnOffController : MonoBehaviour
{
	[SerializeField]
	private float changeTime = 0.15f;

	public event Action<bool> OnChanged;
	public event Action<float> OnUpdated;

	private bool isOn;
	private float value;
	private bool moving;

	/// <summary>
	/// Puts the switch in a state at once, without events.
	/// </summary>
	public void Setup(bool on)
	{
		isOn = on;
		value = on ? 1f : 0f;
		moving = false;
	}

	/// <summary>
	/// Starts a move to the given state; nothing happens when it is already there.
	/// </summary>
	public void Set(bool on)
	{
		if (isOn == on)
		{
			return;
		}
		isOn = on;
		moving = true;
		if (changeTime <= 0f || !gameObject.activeInHierarchy)
		{
			Finish();
		}
	}

	void Update()
	{
		if (!moving)
		{
			return;
		}
		float target = isOn ? 1f : 0f;
		value = Mathf.MoveTowards(value, target, Time.deltaTime / changeTime);
		if (OnUpdated != null)
		{
			OnUpdated(value);
		}
		if (value == target)
		{
			Finish();
		}
	}

	private void Finish()
	{
		value = isOn ? 1f : 0f;
		moving = false;
		if (OnUpdated != null)
		{
			OnUpdated(value);
		}
		if (OnChanged != null)
		{
			OnChanged(isOn);
		}
	}
}
