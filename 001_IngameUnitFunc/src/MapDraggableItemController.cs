/*
 * Runs one item slot made of a description label, a draggable icon and a drop target. SetItem
 * looks up the item master and fills the label and icon; ClearItem empties both and hides the
 * icon. Awake finds the icon among the children and gives the drop target the menu view camera, so
 * it must run before SetOnDrag.
 */
using System;
using UnityEngine;

public class MapDraggableItemController : MonoBehaviour
{
	[SerializeField]
	private UIDroppableController itemDrop;
	public UIDroppableController ItemDrop 
	{
		get
		{
			return itemDrop;
		}
	}

	[SerializeField]
	private TextMesh itemLabel;

	private ItemMasterModel itemMaster;
	public ItemMasterModel ItemMaster 
	{
		get
		{
			return itemMaster;
		}
	}
	
	private DraggableItemIconController dragItem;
	public DraggableItemIconController DragItem 
	{
		get
		{
			return dragItem;
		}
	}

	private int itemId;
	private int itemCount;


	void Awake()
	{
		dragItem = base.gameObject.GetComponentInChildren<DraggableItemIconController>();
		itemDrop.Setup(MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ViewCamera.GetComponent<Camera>());
	}

	public void ClearItem()
	{
		this.itemLabel.text = string.Empty;
		dragItem.gameObject.SetActive(false);
		itemMaster = null;
		itemId = 0;
		itemCount = 0;

		// The icon still receives id 0 and count 0 with the set-item type, so its own state is
		// reset as well as hidden.
		dragItem.SetItem(itemId, itemCount, DraggableItemIconController.DragItemType.SetItem);
	}

	public void SetItem(int _itemId, int _itemCount = 1)
	{
		this.itemId = _itemId;
		this.itemCount = _itemCount;
		itemMaster = SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(itemId);

		// The description is broken into lines using a width argument of 16.
		this.itemLabel.text = StringHelper.InsertReternForMultiLine(itemMaster.description, 16);
		
		dragItem.SetItem(itemId, itemCount, DraggableItemIconController.DragItemType.SetItem);
		dragItem.gameObject.SetActive(true);
	}

	public void SetOnDrag(Action<DraggableItemIconController> onDrop)
	{
		// The callback fires when a drag starts, and only while the icon's dragEnable flag is set.
		dragItem.UiDrag.OnStarted += () => { if (DragItem.dragEnable) onDrop(dragItem); };
	}

	public void SetOnDrop(Action<UIDragController> onDrop)
	{
		// Handlers accumulate: each call adds one more.
		itemDrop.OnDrop += onDrop;
	}

}
