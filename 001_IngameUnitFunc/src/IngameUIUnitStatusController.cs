/*
 * Shows a unit's detailed information pages as an in-game view with the same slide-in effect as
 * the unit menu. Setup passes the unit's player-unit data to an embedded status controller and
 * selects the page the caller asked for. Touching the background, or the status controller's own
 * close event, pops the view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Extensions;

public class IngameUIUnitStatusController : MenuViewController
{
	[SerializeField]
	GameObject moveAnchorObj;

	protected override float MenuOutDuration { get { return 0f; } }

	[SerializeField]
	tk2dUIItem touchScreen;
	[SerializeField]
	PrefabInPrefab unitStatusPrefab;
	UnitStatusController unitStatus;

	IngameUnitPieceController unit;

	public IngameHudController hud;

	void Awake()
	{
		unitStatus = unitStatusPrefab.GetComponentFromChild<UnitStatusController>();
	}

	public override void OnCreate()
	{
		base.OnCreate();

		touchScreen.OnClick += OnClickBackBtn;
	}

	public override void OnActivated(Action whenFinished)
	{
		base.OnActivated(()=>{
			Util.Invoke(whenFinished);

			StartCoroutine(Routine_AfterActivated());
		});
	}
	IEnumerator Routine_AfterActivated()
	{
		return IngameUIUnitMenuController.Routine_EnterEffect(moveAnchorObj.transform);
	}

	public void Setup(IngameUnitPieceController _unit, Types.UnitInformation unitInformation)
	{
		unit = _unit;

		// The controller is fetched again here, so Setup does not depend on Awake having stored
		// it.
		unitStatus = unitStatusPrefab.GetComponentFromChild<UnitStatusController>();

		// Seven pages in fixed tab order; the unitInformation argument only chooses which one
		// opens first.
		var infos = new Types.UnitInformation[]{Types.UnitInformation.Status, Types.UnitInformation.NormalAction, Types.UnitInformation.SkillAction, Types.UnitInformation.LeaderSkill, Types.UnitInformation.Ability, Types.UnitInformation.Element, Types.UnitInformation.Flavor};

		var leader = _unit.PlayerUnit;

		// The tech-quest flag follows the current stage's realtime level-up setting.
		unitStatus.IsTechQuest = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.IsEnableRealtimeLvup;

		unitStatus.Setup(leader.Unit, infos, unitInformation, true);

		// The embedded prefab is moved onto the IngameUI layer along with all its children, so it
		// is drawn with the rest of the in-game UI.
		GameObjectHelper.SetLayerRecursively(unitStatus.gameObject, "IngameUI");

		unitStatus.OnClose += ()=>{
			navigation.PopView();
		};
	}
	void OnClickBackBtn()
	{
		navigation.PopView();
	}
	
}
