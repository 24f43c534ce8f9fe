/*
 * Builds the deck editor's row of unit icons for the user's active deck, plus edit and reset
 * buttons, a cost label and the deck number. Setup creates one icon per slot, places it under that
 * slot's root and fills it from the deck's uid or leaves it empty. Taps report the slot index
 * through the selection callback. The fixed-index trigger methods forward slots 0 to 3 to the
 * selection and hold callbacks. Other code then updates single slots, cursors, cost and button
 * state by slot index.
 */
using UnityEngine;
using System;

public class UnitEditUIController : MenuUIController {
	const int DECK_UNIT_SORTING_ORDER = 2;
	[SerializeField]
	GameObject[] deckUnitIconRoots;
	[SerializeField]
	GameObject editButtonObj;
	ColoredObjectCollection editButton;
	[SerializeField]
	GameObject resetButtonObj;
	ColoredObjectCollection resetButton;
	[SerializeField]
	GameObject partyTextOBj;
	TextMeshController partyText;
	[SerializeField]
	GameObject costOBj;
	TextMeshController cost;
	/// <summary>
	/// Sized to Constants.DECK_SLOT_MAX, and Setup indexes deckUnitIconRoots and deck.Uids by the
	/// same slot, so both need at least that many entries.
	/// </summary>
	UnitIconController[] deckUnits = new UnitIconController[Constants.DECK_SLOT_MAX];
	Action<int> onDeckSelected;
	Action<int> onDeckHold;
	Action whenCompound;
	Action whenReset;

	void Awake () {
		editButton = GameObjectHelper.GetComponent<ColoredObjectCollection>(editButtonObj);
		resetButton = GameObjectHelper.GetComponent<ColoredObjectCollection>(resetButtonObj);
		partyText = GameObjectHelper.GetComponent<TextMeshController>(partyTextOBj);
		cost = GameObjectHelper.GetComponent<TextMeshController>(costOBj);
	}

	public UnitIconController[] DeckUnits {
		get {
			return deckUnits;
	   }
	}

	public void Setup (Action<int> whenSelected, Action<int> onHold, Action _whenCompound, Action _whenReset) {
		onDeckSelected = whenSelected;
		onDeckHold = onHold;
		whenCompound = _whenCompound;
		whenReset = _whenReset;

		var user = SingletonMonoBehaviour<UserManager>.Instance.User;
		var deck = user.ActiveDeck;

		for (int i = 0; i < deckUnits.Length; ++i) {
			// A per-iteration copy so each tap handler keeps its own slot; capturing i would give
			// every handler the loop's final value.
			int index = i;
			var unit = UIFactory.CreateUnitIcon();
            GameObjectHelper.SetLayerRecursively(unit.gameObject, LayerMask.NameToLayer("Menu"));
            GameObjectHelper.SetSortingLayerRecursively(unit.gameObject, "Overlay");
			unit.transform.parent = deckUnitIconRoots[i].transform;
			unit.transform.localPosition = Vector3.zero;
			unit.SortingOrder = 0;
			var uid = deck.Uids[i];
			if (uid == Constants.INVALID_UNIT_UID) {
				unit.SetEmpty();
			} else {
				var model = user.GetUnit(uid);
				unit.SetUnit(model);
			}
			// Captures the whenSelected parameter directly, so taps use the callback passed to
			// this Setup call.
			unit.OnTouch = () => {
				if (whenSelected != null) {
					whenSelected(index);
				}
			};
			deckUnits[i] = unit;
		}
		// Both buttons start dimmed and untappable, and cost shows 0 until the caller sets it.
		SetEditButton(false);
		SetResetButton(false);
		cost.Text = "0";
		partyText.Text = deck.deckId.ToString();
	}

	public void SetUnit (int index, PlayerUnitModel unitModel) {
		deckUnits[index].SetUnit(unitModel);
	}

	public UnitIconController GetUnit (int index) {
		return deckUnits[index];
	}

	public bool GetCursor (int index) {
		return deckUnits[index].Cursor;
	}

	public void SetCursor (int index, bool cursor) {
		deckUnits[index].Cursor = cursor;
	}

	public void SetEmpty (int index) {
		deckUnits[index].SetEmpty();
	}

	public void SetCost (int _cost) {
		cost.Text = _cost.ToString();
	}

	/// <summary>
	/// Skips slots not yet created and icons with no unit. For example, with a deck holding only
	/// uid 5 in slot 0, asking for 5 returns true and any other uid returns false.
	/// </summary>
	public bool UidContains (long uid) {
		foreach (UnitIconController icon in deckUnits) {
			if (icon == null || icon.UnitModel == null) {
				continue;
			}
			if (icon.UnitModel.id == uid) {
				return true;
			}
		}
		return false;
	}

	void TriggerCompound () {
		if (whenCompound != null) {
			whenCompound();
		}
	}

	void TriggerReset () {
		if (whenReset != null) {
			whenReset();
		}
	}

	void TriggerDeck1 () {
		Util.Invoke(onDeckSelected, 0);
	}
	
	void TriggerDeck2 () {
		Util.Invoke(onDeckSelected, 1);
	}

	void TriggerDeck3 () {
		Util.Invoke(onDeckSelected, 2);
	}

	void TriggerDeck4 () {
		Util.Invoke(onDeckSelected, 3);
	}

	void TriggerHold1 () {
		Util.Invoke(onDeckHold, 0);
	}

	void TriggerHold2 () {
		Util.Invoke(onDeckHold, 1);
	}

	void TriggerHold3 () {
		Util.Invoke(onDeckHold, 2);
	}

	void TriggerHold4 () {
		Util.Invoke(onDeckHold, 3);
	}

	/// <summary>
	/// A disabled button is drawn at half brightness and its collider is turned off so it cannot be
	/// tapped. The button needs a Collider on the same object.
	/// </summary>
	void SetButton (ColoredObjectCollection button, bool enable) {
		button.SetBrightness(enable ? 1f : 0.5f);
		button.GetComponent<Collider>().enabled = enable;
	}

	public void SetEditButton (bool enable) {
		SetButton(editButton, enable);
	}

	public void SetResetButton (bool enable) {
		SetButton(resetButton, enable);
	}
}
