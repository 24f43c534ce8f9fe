using System;
using UnityEngine;

/// <summary>
/// The deck window of the deck editor: one slot a deck position, each with a draggable unit icon
/// and a drop target. Drops on a slot and drags of a slot's unit are passed on with the slot index.
/// </summary>
public class UnitPartyWindowController : MonoBehaviour
{
	/// <summary>
	/// One a deck position, in deck order.
	/// </summary>
	[SerializeField]
	private GameObject[] slotObjs;

	public event Action<int, UIDragController> OnDrop;
	public event Action<UIDragController> OnDragStart;
	public event Action<UIDragController> OnDragFinished;
	public event Action<UIDragController, Vector2> OnDragUpdate;

	private UIDroppableController[] deckDrops;
	private DraggableUnitIconController[] slotIcons;

	public UIDroppableController[] DeckDrops { get { return deckDrops; } }

	void Awake()
	{
		var viewCamera = MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ViewCamera.GetComponent<Camera>();

		deckDrops = new UIDroppableController[slotObjs.Length];
		slotIcons = new DraggableUnitIconController[slotObjs.Length];
		for (int i = 0; i < slotObjs.Length; i++)
		{
			int index = i;
			deckDrops[i] = GameObjectHelper.GetOrAddComponent<UIDroppableController>(slotObjs[i]);
			deckDrops[i].Setup(viewCamera);
			deckDrops[i].OnDrop += drag => { if (OnDrop != null) OnDrop(index, drag); };

			slotIcons[i] = slotObjs[i].GetComponentInChildren<DraggableUnitIconController>(true);
			var uiDrag = slotIcons[i].UiDrag;
			uiDrag.OnStarted += () =>
			{
				if (GetUnit(index).UnitModel != null && OnDragStart != null)
				{
					OnDragStart(uiDrag);
				}
			};
			uiDrag.OnFinished += () => { if (OnDragFinished != null) OnDragFinished(uiDrag); };
			uiDrag.OnUpdate += pos => { if (OnDragUpdate != null) OnDragUpdate(uiDrag, pos); };
		}
	}

	/// <summary>
	/// Shows the deck's units, empty slots for its empty positions.
	/// </summary>
	public void Setup(UnitDeckModel deckModel)
	{
		var user = SingletonMonoBehaviour<UserManager>.Instance.User;
		var uids = deckModel.Uids;
		for (int i = 0; i < slotObjs.Length; i++)
		{
			var unit = i < uids.Length && uids[i] != 0 ? user.GetUnit(uids[i]) : null;
			if (unit != null)
			{
				SetUnit(i, unit);
			}
			else
			{
				SetEmpty(i);
			}
			SetCursor(i, false);
		}
	}

	public void SetUnit(int index, PlayerUnitModel unitModel)
	{
		slotIcons[index].SetUnit(unitModel);
	}

	public void SetEmpty(int index)
	{
		GetUnit(index).SetEmpty();
	}

	/// <summary>
	/// The slot's icon; its UnitModel is null for an empty slot.
	/// </summary>
	public UnitIconController GetUnit(int index)
	{
		return slotIcons[index].UnitIcon;
	}

	/// <summary>
	/// The slot holding the unit, or -1.
	/// </summary>
	public int FindUnitIndex(long uid)
	{
		for (int i = 0; i < slotIcons.Length; i++)
		{
			var unit = GetUnit(i).UnitModel;
			if (unit != null && unit.id == uid)
			{
				return i;
			}
		}
		return -1;
	}

	public void SetCursor(int index, bool on)
	{
		GetUnit(index).Cursor = on;
	}
}
