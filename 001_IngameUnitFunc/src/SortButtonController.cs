using System;
using UnityEngine;

/// <summary>
/// The unit-list sort button: shows the current sort type's name (text 18003 + sort id, as the sort
/// dialog does) and calls its handler when tapped.
/// </summary>
public class SortButtonController : MonoBehaviour
{
	private const int SortTextStartId = 18003;

	[SerializeField]
	private GameObject labelObj;

	private Types.SortType sortType = Types.SortType.None;
	private Action onClick;
	private bool playSe;

	public Types.SortType SortType
	{
		get { return sortType; }
		set
		{
			sortType = value;
			var label = labelObj != null ? labelObj : gameObject;
			AnyTextMeshController.GetOrAddComponent(label).Text = TextHelper.Get(SortTextStartId + (int)value);
		}
	}

	/// <summary>
	/// playSe: the tap plays the OK sound before the handler runs.
	/// </summary>
	public void Setup(Types.SortType _sortType, Action _onClick, bool _playSe = true)
	{
		SortType = _sortType;
		onClick = _onClick;
		playSe = _playSe;

		var touch = gameObject.GetComponentInChildren<UITouchController>(true);
		if (touch != null)
		{
			touch.SetSeType(Types.SeType.None);
			touch.onClick -= OnTouch;
			touch.onClick += OnTouch;
		}
	}

	private void OnTouch()
	{
		if (playSe)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlayOK();
		}
		Util.Invoke(onClick);
	}
}
