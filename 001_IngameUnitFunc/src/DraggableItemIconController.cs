/*
 * Makes an item icon draggable by press-and-hold and shows a floating copy while it is dragged.
 * OnCreateItemIcon receives the created icon object and caches its CommonIconController and
 * tk2dUIItem. It then turns the item's down, up and release events into streams, so a hold starts
 * a drag on the sibling UIDragController and the next release ends it. Awake listens to that
 * controller's start, update and finish events to create, move and destroy a translucent enlarged
 * copy. Start passes uiItem to uiDrag.Setup, so it relies on OnCreateItemIcon having assigned it
 * first. Count changes gray the icon out or restore it and switch dragEnable.
 */
using System;
using UniRx;
using UnityEngine;

public class DraggableItemIconController : MonoBehaviour {
	/// <summary>
	/// With a zero delay the touch branch fires right after almost any press, well before the hold
	/// branch can start a drag at 0.2 s.
	/// </summary>
	const float TouchThreshold = 0.0f;
	const float HoldThreshold = 0.2f;

	public enum DragItemType {
		SetItem,
		ListItem,
		// The slot icons, as the drag controller names them.
		Default = SetItem,
	}

	public int itemId { get; private set; }
	public int itemCount { get; private set; }
	public DragItemType itemType { get; private set; }

	UIDragController uiDrag;
	public UIDragController UiDrag {
		get { return uiDrag; }
	}

	CommonIconController itemIcon;
	public CommonIconController CommonIcon {
		get { return itemIcon; }
	}

	tk2dUIItem uiItem;
	public tk2dUIItem UiItem {
		get { return uiItem; }
	}

	IObservable<Unit> itemDownStream;
	public IObservable<Unit> ItemDownStream {
		get { return itemDownStream; }
	}

	IObservable<Unit> itemUpStream;
	public IObservable<Unit> ItemUpStream {
		get { return itemUpStream; }
	}

	IObservable<Unit> itemReleaseStream;

	IObservable<Unit> itemTouchStream;
	public IObservable<Unit> ItemTouchStream {
		get { return itemTouchStream; }
	}

	IObservable<Unit> dragStartStream;
	IObservable<Unit> dragFinishStream;
	IObservable<Vector2> dragUpdateStream;

	/// <summary>
	/// Backing delegate for OnItemTouch, invoked from the touch branch with this controller as its
	/// argument.
	/// </summary>
	Action<DraggableItemIconController> itemTouchHandler;
	public event Action<DraggableItemIconController> OnItemTouch {
		add {
			itemTouchHandler += value;
		} remove {
			itemTouchHandler -= value;
		}
	}

	void Awake() {
		uiDrag = GameObjectHelper.GetComponent<UIDragController>(gameObject);

		dragStartStream = Observable.FromEvent(h => uiDrag.OnStarted += h, h => uiDrag.OnStarted -= h);
		dragFinishStream = Observable.FromEvent(h => uiDrag.OnFinished += h, h => uiDrag.OnFinished -= h);
		dragUpdateStream = Observable.FromEvent<Vector2>(h => uiDrag.OnUpdate += h, h => uiDrag.OnUpdate -= h);

		uiDrag.OnStarted += OnDragStarted;
		uiDrag.OnFinished += OnDragFinished;
		uiDrag.OnUpdate += OnDragUpdate;

		// Captured by the three subscriptions below, so the copy made at drag start is the one
		// moved on update and destroyed at finish.
		CommonIconController dragIcon = Util.NullOf<CommonIconController>();

		dragStartStream.Subscribe(_ => {
			// While dragging is disabled no copy is made, and the update and finish handlers find
			// no icon and skip their work.
			if(!dragEnable) { return; }
			dragIcon = CreateDragIcon();
		});
		dragFinishStream.Subscribe(_ => {
			if(dragIcon == null) { return; }
			Destroy(dragIcon.gameObject);
			// Redraws the source with the full itemCount, undoing the itemCount - 1 that
			// CreateDragIcon showed during the drag.
			itemIcon.Setup(itemId, itemCount, Vector3.zero, n => {});
		});
		dragUpdateStream.Subscribe(pos => {
			if(dragIcon == null) { return; }
			dragIcon.transform.localPosition = new Vector3(pos.x, pos.y, -1.0f);
		});

		// Dragging starts enabled; SubItemCount, AddItemCount and SetDragEnable change it later.
		dragEnable = true;
	}

	void Start() {
		uiDrag.Setup(uiItem);
	}

	public void SetItem(int _itemId, int _itemCount, DragItemType _itemType) {
		itemId = _itemId;
		itemCount = _itemCount;
		itemType = _itemType;
		// An itemId of 0 stores the values but leaves the icon undrawn, e.g. SetItem(0, 0,
		// SetItem) for an empty slot.
		if(itemId == 0) { return; }
		itemIcon.Setup(itemId, itemCount, Vector3.zero, n => {});
	}

	/// <summary>
	/// Example: with itemCount 3, SubItemCount() shows 2, grays the icon out and disables dragging,
	/// whatever count remains.
	/// </summary>
	public void SubItemCount(int count = 1) {
		itemCount -= count;
		itemIcon.Setup(itemId, itemCount, Vector3.zero, n => {});
		dragEnable = false;
		CommonIcon.ActiveOption(CommonIconController.CommonIconOption.GrayOut, true);
	}

	public void AddItemCount(int count = 1) {
		itemCount += count;
		itemIcon.Setup(itemId, itemCount, Vector3.zero, n => {});
		dragEnable = true;
		CommonIcon.ActiveOption(CommonIconController.CommonIconOption.DefaultColor, true);
	}

	public bool dragEnable { get; private set; }
	public void SetDragEnable(bool e) {
		dragEnable = e;
	}

	/// <summary>
	/// Disabling the icon's own UITouchController leaves presses to the streams built here.
	/// </summary>
	void OnCreateItemIcon(GameObject obj) {
		itemIcon = GameObjectHelper.GetComponent<CommonIconController>(obj);
		uiItem = GameObjectHelper.GetComponentInChildren<tk2dUIItem>(obj);
		UITouchController touch = GameObjectHelper.GetComponent<UITouchController>(obj);
		touch.enabled = false;

		itemDownStream = Observable.FromEvent(h => uiItem.OnDown += h, h => uiItem.OnDown -= h);
		itemUpStream = Observable.FromEvent(h => uiItem.OnUp += h, h => uiItem.OnUp -= h);
		itemReleaseStream = Observable.FromEvent(h => uiItem.OnRelease += h, h => uiItem.OnRelease -= h);

		Subject<Unit> hold_stream = new Subject<Unit>();
		// A press fires this only if no up arrives within HoldThreshold: pressed at 0 s and lifted
		// at 0.1 s, TakeUntil completes first and Repeat re-arms for the next press.
		itemDownStream.Delay(TimeSpan.FromSeconds(HoldThreshold)).TakeUntil(itemUpStream).Repeat().Subscribe(_ => {
			uiItem.RemoveParent();
			uiDrag.TriggerDragStart();
			hold_stream.OnNext(Unit.Default);
		});
		// Releases are ignored until a hold has fired; the first one after it ends the drag, and
		// Repeat waits for the next hold.
		itemReleaseStream.SkipUntil(hold_stream).First().Repeat().Subscribe(x => {
			uiDrag.TriggerDragEnd();
			uiItem.UpdateParent();
		});

		Subject<Unit> touch_stream = new Subject<Unit>();
		itemDownStream.Delay(TimeSpan.FromSeconds(TouchThreshold)).TakeUntil(itemUpStream).Repeat().Subscribe(_ => {
			uiDrag.TriggerDragEnd();
			Util.Invoke(itemTouchHandler, this);
			touch_stream.OnNext(Unit.Default);
		});
		itemTouchStream = touch_stream.AsObservable();
	}

	void OnDragStarted() {
	}

	void OnDragFinished() {
	}

	void OnDragUpdate(Vector2 pos) {
	}

	/// <summary>
	/// The copy always shows a count of 1, while the source below it drops by one, e.g. 5 becomes 4
	/// until the drag finishes.
	/// </summary>
	CommonIconController CreateDragIcon() {
		CommonIconController icon = UIFactory.CreateCommonIcon();
		icon.Setup(itemId, 1, Vector3.zero, null);
		icon.transform.parent = gameObject.transform;
		icon.transform.localPosition = Vector3.zero;
		icon.transform.localScale = Vector3.one * Constants.DragIconLargeScale;

		GameObjectHelper.SetSortingLayerRecursively(icon.gameObject, "Overlay");
		GameObjectHelper.SetSortingOrderRecursively(icon.gameObject, 1);

		AlphaAnimationController alphaAnim = GameObjectHelper.GetOrAddComponent<AlphaAnimationController>(icon.gameObject);
		alphaAnim.SetAlpha(Constants.DragIconAlpha);

		itemIcon.Setup(itemId, itemCount - 1, Vector3.zero, n => {});

		return icon;
	}
}
