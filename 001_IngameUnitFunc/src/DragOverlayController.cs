/*
 * Links this overlay's own tk2d UI item under the item given to Setup, which must run after Awake.
 */
using UnityEngine;

public class DragOverlayController : OverlayController
{
	[SerializeField]
	private GameObject uiItemObj;
	private tk2dUIItem uiItem;
	
	private void Awake()
	{
		uiItem = GameObjectHelper.GetComponent<tk2dUIItem>(uiItemObj);
	}
	
	public void Setup(tk2dUIItem _uiItem)
	{
		uiItem.ManuallySetParent(_uiItem);
	}
}
