using UnityEngine;

/// <summary>
/// Lays given page objects side by side under this object and pages through them with its
/// UISwipeController: only the page in view (and a neighbour while dragging) is active.
/// </summary>
public class UISwipeLayout1Controller : MonoBehaviour
{
	[SerializeField]
	private GameObject contentObj;

	private GameObject[] pages = new GameObject[0];

	private UISwipeController swipeController;
	public UISwipeController SwipeController
	{
		get
		{
			if (swipeController == null)
			{
				swipeController = GameObjectHelper.GetOrAddComponent<UISwipeController>(gameObject);
				swipeController.OnActivate += index => pages[index].SetActive(true);
				swipeController.OnDeactivate += index => pages[index].SetActive(false);
				swipeController.OnUpdate += (index, posX) => TransformHelper.SetLocalPositionX(pages[index].transform, posX);
			}
			return swipeController;
		}
	}

	public void Setup(GameObject[] _pages, int index)
	{
		pages = _pages;
		var parent = contentObj != null ? contentObj.transform : transform;
		for (int i = 0; i < pages.Length; i++)
		{
			pages[i].transform.parent = parent;
			pages[i].transform.localPosition = Vector3.zero;
			pages[i].SetActive(i == index);
		}
		SwipeController.Setup(pages.Length, index);
	}
}
