/*
 * Dialog that shows a list of player units in a nested unit group view and closes from its close
 * button. Awake resolves the nested prefab and the button, so Setup must come after it. Setup
 * fills the group, moves it to the dialog's sorting layer and layer, and hooks the button so a
 * press hides the dialog through DialogManager, passing whenEnd.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UnitDeckDialogController : DialogController {
	[SerializeField]
	GameObject unitGroupPrefab;
	PrefabInPrefab unitGroupPrefabInPrefab;
	UIUnitGroup1Controller unitGroup;
	[SerializeField]
	GameObject closeButtonObj;
	UITouchController closeButton;

	float unitGroupHalfSize = 62f;

	System.Action whenEnd;

	protected override void Awake ()
	{
		base.Awake ();
		unitGroupPrefabInPrefab = GameObjectHelper.GetComponent<PrefabInPrefab>( unitGroupPrefab);
		closeButton = GameObjectHelper.GetComponentWithAssert<UITouchController> (closeButtonObj);
	}
	
	public void Setup(IList<PlayerUnitModel> units, System.Action _whenEnd = null)
	{
		whenEnd = _whenEnd;
		unitGroup = unitGroupPrefabInPrefab.GetComponentFromChild<UIUnitGroup1Controller> ();
		unitGroup.SetupForTechquestRanking (units);
		GameObjectHelper.SetSortingLayerRecursively (unitGroup.gameObject, "Dialog");
		GameObjectHelper.SetLayerRecursively (unitGroup.gameObject, gameObject.layer);
		closeButton.onClick += TriggerClose;
	}
	
	void TriggerClose()
	{
		DialogManager.Instance.Hide (whenEnd);
	}
}
