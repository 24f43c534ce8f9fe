using System;
using UnityEngine;

/// <summary>
/// Pages through instances of given prefabs with a UISwipeController. OnChanged hands over the
/// instance that came into view; SetSwipeEnable stops and restarts the swiping.
/// </summary>
public class UISwipePrefabController : MonoBehaviour
{
	[SerializeField]
	private GameObject contentObj;

	public event Action<GameObject> OnChanged;

	private GameObject[] swipeObjects = new GameObject[0];
	private UISwipeController swipe;

	private UISwipeController Swipe
	{
		get
		{
			if (swipe == null)
			{
				swipe = GameObjectHelper.GetOrAddComponent<UISwipeController>(gameObject);
				swipe.OnActivate += index => swipeObjects[index].SetActive(true);
				swipe.OnDeactivate += index => swipeObjects[index].SetActive(false);
				swipe.OnUpdate += (index, posX) => TransformHelper.SetLocalPositionX(swipeObjects[index].transform, posX);
				swipe.OnChanged += (before, after) =>
				{
					if (OnChanged != null)
					{
						OnChanged(swipeObjects[after]);
					}
				};
			}
			return swipe;
		}
	}

	/// <summary>
	/// Replaces the pages with one instance of each prefab, the first in view. Returns the instances
	/// in the prefabs' order.
	/// </summary>
	public GameObject[] SetSwipeObjects(GameObject[] prefabs)
	{
		foreach (var old in swipeObjects)
		{
			Destroy(old);
		}
		var parent = contentObj != null ? contentObj.transform : transform;
		swipeObjects = new GameObject[prefabs.Length];
		for (int i = 0; i < prefabs.Length; i++)
		{
			var obj = (GameObject)Instantiate(prefabs[i]);
			obj.transform.parent = parent;
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;
			obj.SetActive(i == 0);
			swipeObjects[i] = obj;
		}
		Swipe.Setup(swipeObjects.Length, 0);
		return swipeObjects;
	}

	public void SetSwipeEnable(bool enable)
	{
		Swipe.enabled = enable;
	}
}
