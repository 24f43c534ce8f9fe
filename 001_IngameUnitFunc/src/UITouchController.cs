using System;
using UnityEngine;

/// <summary>
/// A button on a tk2dUIItem. A click plays the button's sound effect, calls onClick and, when
/// triggerMessage is set, sends it to targetObj (or up the hierarchy when no target is set). After a
/// click, further clicks are ignored for the input lock time; a disabled controller ignores them all.
/// </summary>
[RequireComponent(typeof(tk2dUIItem))]
public class UITouchController : MonoBehaviour
{
	private const float InputLockSecDefault = 1.0f;
	private const float InputLockSecShort = 0.3f;

	public Action onClick;
	public Action onDown;

	/// <summary>
	/// Receiver of triggerMessage.
	/// </summary>
	public GameObject targetObj;
	public string triggerMessage;

	private Types.SeType seType = Types.SeType.Decision;
	private float inputLockSec = InputLockSecDefault;
	private float lockedUntil = float.MinValue;

	private tk2dUIItem cachedUIItem;
	public tk2dUIItem uiItem
	{
		get
		{
			if (cachedUIItem == null)
			{
				cachedUIItem = GameObjectHelper.GetOrAddComponent<tk2dUIItem>(gameObject);
			}
			return cachedUIItem;
		}
	}

	void OnEnable()
	{
		uiItem.OnClick += HandleClick;
		uiItem.OnDown += HandleDown;
	}

	void OnDisable()
	{
		if (cachedUIItem != null)
		{
			cachedUIItem.OnClick -= HandleClick;
			cachedUIItem.OnDown -= HandleDown;
		}
	}

	public void SetSeType(Types.SeType type)
	{
		seType = type;
	}

	public void SetInputLockSecToShort()
	{
		inputLockSec = InputLockSecShort;
	}

	public void SetInputLockSecToNone()
	{
		inputLockSec = 0f;
	}

	private void HandleDown()
	{
		if (!enabled)
		{
			return;
		}
		Util.Invoke(onDown);
	}

	private void HandleClick()
	{
		if (!enabled)
		{
			return;
		}
		float now = Time.realtimeSinceStartup;
		if (now < lockedUntil)
		{
			return;
		}
		lockedUntil = now + inputLockSec;

		if (seType != Types.SeType.None)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(seType);
		}
		Util.Invoke(onClick);
		if (!string.IsNullOrEmpty(triggerMessage))
		{
			if (targetObj != null)
			{
				targetObj.SendMessage(triggerMessage, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				gameObject.SendMessageUpwards(triggerMessage, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
