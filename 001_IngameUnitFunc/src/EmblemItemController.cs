/*
 * Shows one owned emblem in a list: its name, a blinking new mark for low state ids, and a setting
 * button. The button opens the equip dialog, and a Yes answer makes this emblem the user's current
 * one and runs the optional callback. The public properties expose the emblem's id, creation time
 * and master category and sort values, which callers can sort or group by.
 */
using System;
using UniRx;
using UnityEngine;

public class EmblemItemController : MonoBehaviour {

	[SerializeField] GameObject nameObj;
	[SerializeField] GameObject settingButtonObj;
	[SerializeField] GameObject newMarkObj;

	PlayerEmblemModel model;

	Action whenYes;

	public int EmblemId {
		get { return model.emblemId; }
	}
	public DateTime CreatedTime {
		get { return model.createdAt; }
	}
	public int CategoryId {
		get { return model.GetEmblem().emblemCategoryId; }
	}
	public int SortId {
		get { return model.GetEmblem().emblemSort; }
	}

	public void Set(Transform parent, PlayerEmblemModel _model, Action _whenYes = null) {
		model = _model;

		// The mark appears for stateId 0, 1 or 2 and is hidden from 3 up.
		newMarkObj.SetActive(model.stateId < 3);
		if(newMarkObj.activeSelf) {
			UIBlinkController markBlink = GameObjectHelper.GetOrAddComponent<UIBlinkController>(newMarkObj);
			markBlink.Blinking = true;
		}

		whenYes = _whenYes;

		transform.parent = parent;

		EmblemMasterModel emblem = model.GetEmblem();
		AnyTextMeshController.GetOrAddComponent(nameObj).Text = emblem.name;
		UITouchController touchCtrl = settingButtonObj.GetComponent<UITouchController>();
		// Each Set call adds TriggerSet to the button's onClick.
		touchCtrl.onClick += TriggerSet;
	}

	void TriggerSet() {
		IObservable<CommonDialogResultModel> dialog = SingletonMonoBehaviour<DialogManager>.Instance.ShowEmblemEquipDialog(model);

		dialog.Subscribe(res => {

			// Any answer other than Yes leaves the user's emblem unchanged and skips whenYes.
			if(res.code == CommonDialogResultModel.Code.Yes) {
				SingletonMonoBehaviour<UserManager>.Instance.User.emblemId = model.emblemId;
				if(whenYes != null) { whenYes(); }
			}
		});
	}
}
