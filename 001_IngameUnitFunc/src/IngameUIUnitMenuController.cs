/*
 * Drives the in-game action menu for one selected unit. It is pushed on the menu navigation stack,
 * and Setup fills its labels, button states, HUD flags and attack-range marker from that unit.
 * OnCreate must run before Setup, because Setup uses the enable controllers that OnCreate attaches
 * to the buttons. Each button either pushes another view (skill menu, status view) or pops this
 * menu and hands the HUD a request such as a unit change. Auto-move along the road is switched off
 * while the menu is open and switched back on by every exit path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UnityEngine.Assertions;
using Extensions;

public class IngameUIUnitMenuController : MenuViewController
{
	[SerializeField]
	GameObject moveAnchorObj;

	protected override float MenuOutDuration { get { return 0f; } }

	[SerializeField]
	PrefabInPrefab uiUnitPrefab;
	public UIUnit2BaseController uiUnit;

	[SerializeField]
	UITouchController touchScreen;
	[SerializeField]
	UITouchController skillBtn;
	public IngameHudController.UIButtonEnableController skillBtnEnable;
	[SerializeField]
	UITouchController backBtn;
	[SerializeField]
	UITouchController statusBtn;
	[SerializeField]
	UITouchController unitChangeBtn;
	public IngameHudController.UIButtonEnableController unitChangeBtnEnable;

	[SerializeField]
	TextMeshController nActNameTm;
	[SerializeField]
	TextMeshController sActNameTm;
	[SerializeField]
	TextMeshController abilityNameTm;

	IngameUnitPieceController unit;

	public IngameHudController hud;

	/// <summary>
	/// The inner unit controller is looked up once, before Setup needs it.
	/// </summary>
	void Awake()
	{
		uiUnit = uiUnitPrefab.GetComponentFromChild<UIUnit2BaseController>();
	}

	public override void OnCreate()
	{
		base.OnCreate();

		touchScreen.onClick += OnClickBackBtn;
		skillBtn.onClick += OnClickSkillBtn;
		skillBtnEnable = IngameHudController.UIButtonEnableController.AddComponent(skillBtn, true);
		backBtn.onClick += OnClickBackBtn;
		statusBtn.onClick += OnClickStatusBtn;
		unitChangeBtn.onClick += OnClickUnitChangeBtn;
		unitChangeBtnEnable = IngameHudController.UIButtonEnableController.AddComponent(unitChangeBtn, true);
	}

	public override void OnActivated(Action whenFinished)
	{
		// Tutorial setup and the slide-in animation start only after the base activation has
		// finished and the caller's callback has run.
		base.OnActivated(()=>{
			Util.Invoke(whenFinished);

			var sgm = SingletonMonoBehaviour<GameRuleManager>.Instance;
			var userId = SingletonMonoBehaviour<UserManager>.Instance.User.tutorialId;
			// When the user's tutorial id equals this value, a tap-anywhere tutorial step is
			// entered and pointed at the skill button.
			if(userId == 5630) {
				sgm.tutorialStep = new Tutorial.TutorialStepAnyButtonTap(
					SingletonMonoBehaviour<UserManager>.Instance.User.tutorialId,
					0.6f,
					IngameSceneController.Instance.uiCamera,
					skillBtn.gameObject
				);
				Observable.FromCoroutine(sgm.tutorialStep.Enter, false).Subscribe();
				// First() makes the tutorial step exit only on the first deactivation after it was
				// entered.
				this.DeactivateStream.First().Subscribe(_=>{
					SingletonMonoBehaviour<GameRuleManager>.Instance.ExitTutorialStep();
				});
			}

			StartCoroutine(Routine_AfterActivated());
		});
	}
	/// <summary>
	/// Slides the transform up into place over about 0.2 s. It starts 128 units below its current
	/// local position, overshoots to 8 units above it, then settles back. It assumes the transform
	/// is at its resting position when called, because that position is read as the target.
	/// </summary>
	static public IEnumerator Routine_EnterEffect(Transform tr)
	{
		var basePos = tr.transform.localPosition;
		var pos0 = basePos + Vector3.down * 128;
		var pos1 = basePos + Vector3.up * 8;
		var pos2 = basePos;
		tr.transform.localPosition = pos0;
		iTween.MoveTo(tr.gameObject, iTween.Hash("time", 0.1f, "position", pos1, "islocal", true, "easetype", iTween.EaseType.easeOutSine));
		yield return new WaitForSeconds(0.1f);
		iTween.MoveTo(tr.gameObject, iTween.Hash("time", 0.1f, "position", pos2, "islocal", true, "easetype", iTween.EaseType.easeOutSine));
		yield return new WaitForSeconds(0.1f);
		// Snapping to the base position removes any offset the tween left behind, so the menu
		// always ends exactly in place.
		tr.transform.localPosition = pos2;
	}
	IEnumerator Routine_AfterActivated()
	{
		return Routine_EnterEffect(moveAnchorObj.transform);
	}

	public void Setup(IngameUnitPieceController _unit)
	{
		unit = _unit;

		uiUnit.Setup(unit);
		uiUnit.Reflesh(unit, false);

		nActNameTm.Text = unit.SelectedNAct.name;
		sActNameTm.Text = unit.SelectedSAct.name;
		var abilities = unit.unitWithLv.Abilities;
		// A unit with no abilities shows a fixed text, looked up by id, instead of a name;
		// otherwise only the first ability's name is shown.
		if(abilities.Length <= 0){
			abilityNameTm.Text = TextHelper.Get(10008);
		}
		else{
			var ability = abilities[0];
			abilityNameTm.Text = ability.name;
		}

		// The group leader has no unit-change option, so the button is hidden rather than greyed
		// out.
		if(unit.IsGroupLeader)
			unitChangeBtn.gameObject.SetActive(false);

		// A dead unit, or one the inner unit view reports as not exchangeable, gets both the
		// change and skill buttons disabled.
		if(unit.IsDead || !uiUnit.CanUnitExchange)
		{
			unitChangeBtnEnable.SetEnable(false);
			skillBtnEnable.SetEnable(false);
		}

		hud.IsAutoMoveInRoadEnabled = false;
		hud.IsRotateWithNavigation = false;

		hud.SetActiveAutoMoveBtn(false);

		uiUnit.RefleshDisplayDressIcon(unit, true);

		// The old markers are cleared first, so only the range of the selected normal action's
		// first function remains visible.
		IngameSceneController.Instance.AtkRangeMarker.AtkRangeClear();
		IngameSceneController.Instance.AtkRangeMarker.ShowAtkRangeMarker(unit, unit.SelectedNAct.FirstFunc);
	}

	void OnClickSkillBtn()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOK();

		navigation.PushView(
			IngameSceneController.Instance.hud.CreateSkillMenu,
			(MenuViewController baseView)=>{
				var skillMenuCtrl = (IngameSkillMenuController)baseView;
				// The callback acts only on successful completion. It re-enables auto-move, pops
				// the top view and queues requests in order: a unit change first (non-leaders
				// only), then the skill action, so the unit is swapped in before it acts.
				skillMenuCtrl.Setup(unit.AsPlayerUnit, delegate (bool onComplete)
				{
					if(onComplete)
					{
						hud.IsAutoMoveInRoadEnabled = true;

						navigation.PopView();
					
						if(!unit.IsGroupLeader)
							hud.AddRequest(new IngameUIRequest.UnitChange(unit.StagePieceId));

						hud.AddRequest(new IngameUIRequest.DoSAct(unit.StagePieceId));
					}
				});
			}
		);
	}

	void OnClickBackBtn()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlayCancel();

		navigation.PopView();

		hud.IsAutoMoveInRoadEnabled = true;

		// 공격 범위 표시를 원래대로
		IngameSceneController.Instance.AtkRangeMarker.ShowAtkRangeMarkerForPlayerUnitGroup();
	}

	void OnClickAbilityBtn()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOK();
		navigation.PushView(
			hud.CreateUnitStatus,
			(MenuViewController baseView)=>{
				((IngameUIUnitStatusController)baseView).Setup(unit, Types.UnitInformation.Ability);
			}
		);
	}
	void OnClickStatusBtn()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOK();
		hud.IsRotateWithNavigation = false;

		navigation.PushView(
			hud.CreateUnitStatus,
			(MenuViewController baseView)=>{
				((IngameUIUnitStatusController)baseView).Setup(unit, Types.UnitInformation.Status);
			}
		);
	}
	/// <summary>
	/// Pops this menu before queueing the change. AddRequestIfUnbusy is used here, while the skill
	/// path uses AddRequest.
	/// </summary>
	void OnClickUnitChangeBtn()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(3120);

		navigation.PopView();
		hud.AddRequestIfUnbusy(new IngameUIRequest.UnitChange(unit.StagePieceId));

		hud.IsAutoMoveInRoadEnabled = true;
	}
}
