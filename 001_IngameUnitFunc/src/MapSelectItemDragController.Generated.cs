/*
 * Manages a row of item slots that the player fills by dragging item icons from a list, keeping
 * each list icon's count in step with what the slots hold. Awake wires every slot and the two drop
 * areas, and CreateDragItem adds list icons. Dropping a list icon on a slot or on the in area
 * places it, and dropping a slot icon on the out area removes it and closes the gap. Occupied
 * slots are kept packed at the front, because a new item goes into the slot whose index equals the
 * number of occupied slots. Each change reports the slotted items through the callback given to
 * SetItemUpdate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MapSelectItemDragController : MonoBehaviour
{
    [SerializeField]
    private GameObject DraggableItemIcon;

    [SerializeField]
    private UIDroppableController itemIn_Drop;

    [SerializeField]
    private UIDroppableController itemOut_Drop;

    [SerializeField]
    private PrefabInPrefab[] dragPrefabs;

    public bool isLockDrag { get; private set; }
    /// <summary>
    /// Slots in layout order; a slot's index is used as its placement position, so this order
    /// matters.
    /// </summary>
    private List<MapDraggableItemController> dragItems;
    /// <summary>
    /// Icons in the item list, searched by item id to adjust counts when items enter or leave
    /// slots.
    /// </summary>
    private List<DraggableItemIconController> listItem;
    private Action<ItemMasterModel[]> whenItemUpdate;

    /// <summary>
    /// Disables dragging on every slot and list icon, and sets the flag that OnDragStart checks.
    /// </summary>
    public void LockItemDrag()
    {
        isLockDrag = true;

        foreach (MapDraggableItemController items in dragItems)
        {
            items.DragItem.SetDragEnable(false);
        }

        foreach (DraggableItemIconController item in listItem)
        {
            item.SetDragEnable(false);
        }
    }

    private void Awake()
    {
        dragItems = new List<MapDraggableItemController>();
        listItem = new List<DraggableItemIconController>();

        foreach (var prefab in dragPrefabs)
        {
            var dragItem = prefab.GetComponentFromChild<MapDraggableItemController>();
            dragItem.ClearItem();
            dragItem.SetOnDrag(OnDragStart);
            // A drop onto this slot hands the slot and the dropped icon to OnItemDrop.
            dragItem.SetOnDrop((UIDragController drag) =>
            {
                var item = drag.gameObject.GetComponentInChildren<DraggableItemIconController>();
                OnItemDrop(dragItem, item);
            });

            dragItems.Add(dragItem);
        }

        // Both drop areas resolve drops with the menu view camera.
        itemIn_Drop.Setup(MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ViewCamera.GetComponent<Camera>());
        itemIn_Drop.OnDrop += OnInDrop;

        itemOut_Drop.Setup(MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ViewCamera.GetComponent<Camera>());
        itemOut_Drop.OnDrop += OnOutDrop;
    }

    public void CreateDragItem(Transform parent, Vector3 pos, int itemId, int itemCount, Action<DraggableItemIconController> whenTouch)
    {
        var obj = Instantiate(this.DraggableItemIcon);
        obj.transform.parent = parent;
        obj.transform.localPosition = pos;
        obj.transform.localScale = Vector3.one;

        var drag = obj.GetComponent<DraggableItemIconController>();
        drag.SetItem(itemId, itemCount, DraggableItemIconController.DragItemType.ListItem);

        drag.UiDrag.OnStarted += () => { OnDragStart(drag); };

        drag.OnItemTouch += (DraggableItemIconController item) =>
        {
            whenTouch.Invoke(item);
        };

        this.listItem.Add(drag);
    }

    public void ClearDraggableItemList()
    {
        // Only forgets the icons; their game objects are not destroyed here.
        this.listItem.Clear();
    }

    /// <summary>
    /// Takes one unit from the first list icon with this id, marking it as placed in a slot; an
    /// unknown id changes nothing, and ReleaseItem is the inverse.
    /// </summary>
    void SetItem(int ItemId)
    {
        foreach (var item in listItem)
        {
            if (item.itemId == ItemId)
            {
                item.SubItemCount(1);
                break;
            }
        }
    }

    void ReleaseItem(int ItemId)
    {
        foreach (var item in listItem)
        {
            if (item.itemId == ItemId)
            {
                item.AddItemCount(1);
                break;
            }
        }
    }

    void OnItemDrop(MapDraggableItemController target, DraggableItemIconController icon)
    {
        // Only icons from the list can be dropped on a slot; anything else plays the cancel sound.
        if (icon.itemType == DraggableItemIconController.DragItemType.ListItem)
        {
            ItemMasterModel dragMaster = SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(icon.itemId);

            List<int> itemIds = new List<int>();

            // For itype 3, slots holding another itype are emptied first. An item whose funcId is
            // already slotted may then only replace it when dropped on a slot holding that funcId;
            // any other drop of it is refused.
            if (dragMaster.itype == 3)
            {
                foreach (var item in dragItems)
                {
                    if (item.ItemMaster != null && item.ItemMaster.itype != dragMaster.itype)
                    {
                        ReleaseItem(item.ItemMaster.id);
                        item.ClearItem();
                        doItemUpdate();
                    }
                }

                foreach (var item in dragItems)
                {
                    if (item.ItemMaster != null)
                    {
                        if (item.ItemMaster.funcId == dragMaster.funcId)
                        {
                            if (target.ItemMaster != null && target.ItemMaster.funcId == dragMaster.funcId)
                            {
                                ReleaseItem(target.DragItem.itemId);
                                target.SetItem(icon.itemId, 1);
                                SetItem(icon.itemId);
                                doItemUpdate();
                                SingletonMonoBehaviour<SoundManager>.Instance.PlayOK();
                            }
                            else
                            {
                                SingletonMonoBehaviour<SoundManager>.Instance.PlayCancel();
                            }
                            return;
                        }
                        else
                        {
                            // Counts occupied slots with other funcIds, and the count becomes the
                            // placement index below.
                            itemIds.Add(item.DragItem.itemId);
                        }
                    }
                }
            }
            else if (dragMaster.itype == 6)
            {
                // An itype 6 item empties every slot and returns each item to the list, so itemIds
                // stays empty and it lands in slot 0.
                foreach (var item in dragItems)
                {
                    if (item.ItemMaster != null)
                    {
                        ReleaseItem(item.ItemMaster.id);
                        item.ClearItem();
                    }
                }
            }

            // An occupied target is replaced in place, and its old item goes back to the list.
            if (target.ItemMaster != null)
            {
                ReleaseItem(target.DragItem.itemId);
                target.SetItem(icon.itemId, 1);
                SetItem(icon.itemId);
                SingletonMonoBehaviour<SoundManager>.Instance.PlayOK();
            }
            else
            {
                // An empty target is not used directly: the item goes to the first slot after the
                // packed occupied ones. Example: with other-funcId items in slots 0 and 1, a drop
                // on slot 2 or slot 3 fills slot 2.
                dragItems[itemIds.Count].SetItem(icon.itemId, 1);
                SetItem(icon.itemId);
                SingletonMonoBehaviour<SoundManager>.Instance.PlayOK();
            }

            doItemUpdate();
        }
        else
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayCancel();
        }
    }

    void OnInDrop(UIDragController drag)
    {
        DraggableItemIconController icon = drag.gameObject.GetComponentInChildren<DraggableItemIconController>();
        if (icon.itemType == DraggableItemIconController.DragItemType.ListItem)
        {
            ItemMasterModel dragMaster = SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(icon.itemId);

            List<int> itemIds = new List<int>();

            if (dragMaster.itype == 3)
            {
                foreach (var item in dragItems)
                {
                    if (item.ItemMaster != null && item.ItemMaster.itype != dragMaster.itype)
                    {
                        ReleaseItem(item.ItemMaster.id);
                        item.ClearItem();
                        doItemUpdate();
                    }
                }

                foreach (var item in dragItems)
                {
                    if (item.ItemMaster != null)
                    {
                        if (item.ItemMaster.funcId != dragMaster.funcId)
                        {
                            itemIds.Add(item.ItemMaster.id);
                        }
                        else
                        {
                            SingletonMonoBehaviour<SoundManager>.Instance.PlayCancel();
                            return;
                        }
                    }
                }

                // Every slot already holds an item with a different funcId, so no slot is free.
                if (itemIds.Count >= dragItems.Count)
                {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlayCancel();
                    return;
                }
            }
            else if (dragMaster.itype == 6)
            {
                foreach (var item in dragItems)
                {
                    if (item.ItemMaster != null)
                    {
                        ReleaseItem(item.ItemMaster.id);
                        item.ClearItem();
                    }
                }
            }

            // Placement follows the packing rule, so the index equals the number of occupied
            // slots, for example 0 after an itype 6 clear.
            dragItems[itemIds.Count].SetItem(icon.itemId, 1);
            SetItem(icon.itemId);
            doItemUpdate();
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOK();
        }
        else
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayCancel();
        }
    }

    void OnOutDrop(UIDragController drag)
    {
        DraggableItemIconController icon = drag.gameObject.GetComponentInChildren<DraggableItemIconController>();
        // Only icons of Default type, not list icons, can be removed this way.
        if (icon.itemType == DraggableItemIconController.DragItemType.Default)
        {
            int outItemId = icon.itemId;

            List<int> itemIds = new List<int>();

            // Gathers the remaining slotted ids in order, skipping empty slots and every slot
            // holding the dropped id.
            foreach (var item in dragItems)
            {
                if (item.DragItem.itemId != 0 && item.ItemMaster.id != icon.itemId)
                {
                    itemIds.Add(item.DragItem.itemId);
                }
            }

            // Rewrites the survivors from slot 0 and clears the slot just after them. Example:
            // slots holding A, B, C with B dragged out become A, C and an empty third slot.
            for (int i = 0; i < itemIds.Count; i++)
            {
                dragItems[i].SetItem(itemIds[i], 1);
            }

            dragItems[itemIds.Count].ClearItem();

            // Returns one unit of the removed item to its list icon.
            ReleaseItem(outItemId);
            doItemUpdate();
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOK();
        }
        else
        {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayCancel();
        }
    }

    private void OnDragStart(DraggableItemIconController uiDragItem)
    {
        // Drop targets are subscribed per drag, and only when dragging is unlocked and the icon
        // allows it.
        if (!isLockDrag)
        {
            if (uiDragItem.dragEnable)
            {
                SingletonMonoBehaviour<SoundManager>.Instance.PlayOK();
                itemIn_Drop.StartSubscribe(uiDragItem.UiDrag);
                itemOut_Drop.StartSubscribe(uiDragItem.UiDrag);

                foreach (var item in dragItems)
                {
                    item.ItemDrop.StartSubscribe(uiDragItem.UiDrag);
                }
            }
        }
    }

    public void SetItemUpdate(Action<ItemMasterModel[]> func)
    {
        whenItemUpdate = func;
    }

    /// <summary>
    /// Collects the items of occupied slots in slot order. whenItemUpdate must be set through
    /// SetItemUpdate before any drop is handled, since invoking a null delegate throws.
    /// </summary>
    private void doItemUpdate()
    {
        var items = new List<ItemMasterModel>();
        dragItems.ForEach((d) =>
        { if (d.ItemMaster != null) items.Add(d.ItemMaster); });
        whenItemUpdate.Invoke(items.ToArray());
    }
}
