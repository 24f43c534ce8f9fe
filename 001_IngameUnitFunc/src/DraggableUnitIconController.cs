/*
 * Makes a unit icon draggable by press-and-hold and shows a floating enlarged copy of the unit
 * while it is dragged. OnCreateUnitIcon caches the created UnitIconController and tk2dUIItem and
 * builds down, up and release streams. A hold starts a drag on the sibling UIDragController, and
 * the release after it ends the drag. Awake reacts to that controller's events by creating, moving
 * and destroying the copy. Start hands uiItem to uiDrag.Setup, so OnCreateUnitIcon must have run
 * by then.
 */
using System;
using UniRx;
using UnityEngine;

public class DraggableUnitIconController : MonoBehaviour {
	const float TouchThreshold = 0.1f;
	/// <summary>
	/// Both thresholds are equal, so a press held 0.1 s fires the touch and hold branches together.
	/// </summary>
	const float HoldThreshold = 0.1f;

	UIDragController uiDrag;
	public UIDragController UiDrag {
		get { return uiDrag; }
	}

	UnitIconController unitIcon;
	public UnitIconController UnitIcon {
		get { return unitIcon; }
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

	void Awake() {
		uiDrag = GameObjectHelper.GetComponent<UIDragController>(gameObject);

		dragStartStream = Observable.FromEvent(h => uiDrag.OnStarted += h, h => uiDrag.OnStarted -= h);
		dragFinishStream = Observable.FromEvent(h => uiDrag.OnFinished += h, h => uiDrag.OnFinished -= h);
		dragUpdateStream = Observable.FromEvent<Vector2>(h => uiDrag.OnUpdate += h, h => uiDrag.OnUpdate -= h);

		uiDrag.OnStarted += OnDragStarted;
		uiDrag.OnFinished += OnDragFinished;
		uiDrag.OnUpdate += OnDragUpdate;

		// Shared by the three subscriptions below; it is reset to null at finish, so a later
		// update without a new copy does nothing.
		UnitIconController dragIcon = Util.NullOf<UnitIconController>();

		dragStartStream.Subscribe(_ => {
			// A masked unit icon still starts a drag, but no floating copy appears.
			if(!unitIcon.Mask) {
				dragIcon = CreateDragIcon();
			}
		});
		dragFinishStream.Subscribe(_ => {
			if(dragIcon != null) {
				Destroy(dragIcon.gameObject);
				dragIcon = null;
			}
		});
		dragUpdateStream.Subscribe(pos => {
			if(dragIcon == null) { return; }
			// Pointer positions are divided by the copy's scale, then lifted by the floating
			// offset: with scale 2, a pointer at (100, 40) puts the copy at (50, 20 + offset).
			dragIcon.transform.localPosition = new Vector3(
				pos.x / Constants.DragIconLargeScale, 
				pos.y / Constants.DragIconLargeScale + Constants.DragIconFloatingOffset,
				-1.0f);
		});
	}

	void Start() {
		uiDrag.Setup(uiItem);
	}

	public void SetUnit(PlayerUnitModel _unitModel) {
		unitIcon.SetUnit(_unitModel);
	}

	void OnCreateUnitIcon(GameObject obj) {
		unitIcon = GameObjectHelper.GetComponent<UnitIconController>(obj);
		uiItem = GameObjectHelper.GetComponentInChildren<tk2dUIItem>(obj);
		UITouchController touch = GameObjectHelper.GetComponent<UITouchController>(obj);
		// Disabling the icon's own UITouchController leaves presses to the streams built here.
		touch.enabled = false;

		itemDownStream = Observable.FromEvent(h => uiItem.OnDown += h, h => uiItem.OnDown -= h);
		itemUpStream = Observable.FromEvent(h => uiItem.OnUp += h, h => uiItem.OnUp -= h);
		itemReleaseStream = Observable.FromEvent(h => uiItem.OnRelease += h, h => uiItem.OnRelease -= h);

		Subject<Unit> hold_stream = new Subject<Unit>();
		// Fires only when no up arrives within HoldThreshold; an earlier up completes TakeUntil,
		// and Repeat re-arms for the next press.
		itemDownStream.Delay(TimeSpan.FromSeconds(HoldThreshold)).TakeUntil(itemUpStream).Repeat().Subscribe(_ => {
			uiItem.RemoveParent();
			uiDrag.TriggerDragStart();
			hold_stream.OnNext(Unit.Default);
		});
		// Releases are ignored until a hold has fired; the first one after it ends the drag and
		// restores the item's parent.
		itemReleaseStream.SkipUntil(hold_stream).First().Repeat().Subscribe(x => {
			uiDrag.TriggerDragEnd();
			uiItem.UpdateParent();
		});

		Subject<Unit> touch_stream = new Subject<Unit>();
		// Unlike the item version, this branch only emits on ItemTouchStream and leaves the drag
		// alone.
		itemDownStream.Delay(TimeSpan.FromSeconds(TouchThreshold)).TakeUntil(itemUpStream).Repeat().Subscribe(_ => {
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

	UnitIconController CreateDragIcon() {
		UnitIconController icon = UIFactory.CreateUnitIcon(unitIcon.UnitModel);
		icon.transform.parent = gameObject.transform;
		icon.transform.localPosition = Vector3.zero;
		icon.transform.localScale = Vector3.one * Constants.DragIconLargeScale;

		GameObjectHelper.SetSortingLayerRecursively(icon.gameObject, "Overlay");
		GameObjectHelper.SetSortingOrderRecursively(icon.gameObject, 1);

		AlphaAnimationController alphaAnim = GameObjectHelper.GetOrAddComponent<AlphaAnimationController>(icon.gameObject);
		alphaAnim.SetAlpha(Constants.DragIconAlpha);

		return icon;
	}
}
