using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The banner of the base map a new map is made from: its name, rank and level. A tap calls the
/// handler when touch is on. SlidinMap slides the banner in from the left; ActionMap makes it bump
/// when the base map's growth is applied.
/// </summary>
public class MapBaseDetailBannerController : MonoBehaviour
{
	private const float SlideDistance = 640f;
	private const float SlideTime = 0.3f;

	[SerializeField]
	private GameObject nameTextObj;
	[SerializeField]
	private GameObject rankTextObj;
	[SerializeField]
	private GameObject levelTextObj;

	private Action whenTouch;

	public void Setup(PlayerMapBaseModel map, Action _whenTouch, bool isTouchEnabled)
	{
		whenTouch = _whenTouch;
		if (map != null)
		{
			AnyTextMeshController.GetOrAddComponent(nameTextObj).Text = map.mapName;
			AnyTextMeshController.GetOrAddComponent(rankTextObj).Text = map.mapRank.ToString();
			AnyTextMeshController.GetOrAddComponent(levelTextObj).Text = "LV." + map.mapLevel;
		}

		var touch = gameObject.GetComponentInChildren<UITouchController>(true);
		if (touch != null)
		{
			touch.enabled = isTouchEnabled;
			touch.onClick -= OnTouch;
			touch.onClick += OnTouch;
		}
	}

	private void OnTouch()
	{
		Util.Invoke(whenTouch);
	}

	public void SlidinMap()
	{
		var to = transform.localPosition;
		var from = to - new Vector3(SlideDistance, 0f, 0f);
		StartCoroutine(SlideRoutine(from, to));
	}

	public void ActionMap()
	{
		GameObjectHelper.GetOrAddComponent<ScaleController>(gameObject).StartBump(new Vector3(1.1f, 1.1f, 1f), 0.3f, null);
	}

	private IEnumerator SlideRoutine(Vector3 from, Vector3 to)
	{
		for (float time = 0f; time < SlideTime; time += Time.deltaTime)
		{
			transform.localPosition = Vector3.LerpUnclamped(from, to, EasingFuncs.EaseOutCubic(0f, 1f, time / SlideTime));
			yield return null;
		}
		transform.localPosition = to;
	}
}
