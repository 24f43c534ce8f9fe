/*
 * Shows the skill confirmation menu for a player unit: Setup reads the actor's selected skill,
 * wires the use and cancel buttons, fills the name, note and AP cost, draws the attack range and
 * zooms the world camera to fit it. OnActivated slides the window and buttons in and, during the
 * skill tutorial, runs a tap step on the use button. While open, Update flashes targeted group
 * members and redraws the range whenever the actor turns. MenuClose undoes the flashing, markers
 * and camera focus, pops the view and reports through the callback whether the skill was chosen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class IngameSkillMenuController : MenuViewController
{
	protected override float MenuOutDuration { get { return 0; } }

	[SerializeField] private GameObject	skillUseBtnObj;
	private IngameHudController.UIButtonEnableController	skillUseBtnEnable;
	[SerializeField] private GameObject	skillCancelBtnObj;
	private IngameHudController.UIButtonEnableController	skillCancelBtnEnable;

	[SerializeField] private GameObject	windowAnchorObj;
	[SerializeField] private TextMeshController	skillNameTm;
	[SerializeField] private TextMeshController	skillNoteTm;

	[SerializeField] private PrefabInPrefab		unitIconPrefab;
	UnitIconController unitIcon;

	[SerializeField] private tk2dTextMesh		needApTm;
	[SerializeField] private tk2dTextMesh		apTm;

	/// <summary>
	/// Attack range mask of the skill's first function; values 2 and 0 decide in Setup whether
	/// members are collected and flashed.
	/// </summary>
	private int targetType;

	private IngameSceneController scene;

	/// <summary>
	/// Group members whose colour is flashed in Update and restored in MenuClose.
	/// </summary>
	List<IngameUnitPieceController> members = new List<IngameUnitPieceController>();
	private IngameUnitPieceController skillActor;
	/// <summary>
	/// Last seen actor direction; Update redraws the range when it changes.
	/// </summary>
	private Vector2I actorDir;

	private UnitActMasterModel skillAction;

	const int left = 0, right = 1;
	private System.Action<bool> onMenuClose;
	private bool canUseSkill = false;

	public IngameHudController hud;
	private bool isUnitFlash = false;

	/// <summary>
	/// After the base activation finishes, whenFinished runs first; in the UseSkill tutorial a tap
	/// step targets the use button and is exited at the first deactivation.
	/// </summary>
	public override void OnActivated(System.Action whenFinished)
	{
		unitIcon = unitIconPrefab.GetComponentFromChild<UnitIconController>();

		hud.IsRotateWithNavigation = true;

		base.OnActivated(() =>
		{
			Util.Invoke(whenFinished);

			if (SingletonMonoBehaviour<UserManager>.Instance.User.tutorialId == Tutorial.Id.UseSkill)
			{
				SingletonMonoBehaviour<GameRuleManager>.Instance.tutorialStep = new Tutorial.TutorialStepAnyButtonTap(SingletonMonoBehaviour<UserManager>.Instance.User.tutorialId, 0.3f, IngameSceneController.Instance.uiCamera, skillUseBtnObj.gameObject);
				Observable.FromCoroutine(SingletonMonoBehaviour<GameRuleManager>.Instance.tutorialStep.Enter).Subscribe();
				this.DeactivateStream.First().Subscribe(_ => 
				{
					SingletonMonoBehaviour<GameRuleManager>.Instance.ExitTutorialStep();
				});
			}

			StartCoroutine(Routine_AfterActivated());
		});
	}

	private IEnumerator Routine_AfterActivated()
	{
		// Each panel is pushed 720 units off to one side and tweened back over 0.2 s, so the
		// window enters from the left and the buttons from the right.
		MoveMenu(windowAnchorObj, 0.0f, 0.2f, left);
		MoveMenu(skillUseBtnObj, 0.0f, 0.2f, right);
		MoveMenu(skillCancelBtnObj, 0.0f, 0.2f, right);

		yield return new WaitForSeconds(0.2f);
	}

	public override void OnDeactivated(System.Action _onDeactivatedComplete)
	{
		base.OnDeactivated(_onDeactivatedComplete);
	}

	public void Setup(IngamePlayerUnitPieceController _skillActor, System.Action<bool> _onMenuClose)
	{
		scene = IngameSceneController.Instance;

		{
			var btn = GameObjectHelper.GetComponentWithAssert<UITouchController>(skillUseBtnObj);
			skillUseBtnEnable = IngameHudController.UIButtonEnableController.AddComponent(btn);
			btn.onClick += OnTapSkillUseBtn;
		}

		{
			var btn = GameObjectHelper.GetComponentWithAssert<UITouchController>(skillCancelBtnObj);
			skillCancelBtnEnable = IngameHudController.UIButtonEnableController.AddComponent(btn);
			btn.onClick += OnTapSkillCancelBtn;
		}

		skillActor = _skillActor;
		actorDir = skillActor.GridDir;
		skillAction = _skillActor.SelectedSAct;
		targetType = skillAction.FirstFunc.AtkRangeMask;
		onMenuClose = _onMenuClose;
		// A group sub member also needs both the group and itself to allow unit exchange before
		// the skill can be used.
		canUseSkill = skillActor.CanSActSelf;

		if (skillActor.IsGroupSubMember)
		{
			if (!skillActor.Group.CanUnitExchange || !skillActor.CanUnitExchangeSelf)
				canUseSkill = false;
		}

		skillUseBtnEnable.SetEnable(IngameHudController.UIButtonEnableController.EnEnableFlags.Default, canUseSkill);

		skillNameTm.Text = skillAction.name;
		skillNoteTm.Text = skillAction.note.InsertReternForMultiLine(25);

		unitIcon.SetUnit(skillActor.PlayerUnit.Unit.UnitWithLv);
		IngameHelper.SetLayerParams2(unitIcon.gameObject, gameObject.layer);

		var unit = skillActor.PlayerUnit;

		// The cost comes from the first function and the unit's level; with dress 4013 the scene
		// recomputes it and the cost text turns red.
		var needAp = unit.SelectedSAct.FirstFunc.CalcNeedAp(unit.unitWithLv);

		if (skillActor.Dresser.HasDress(4013))
		{
			needAp = scene.GetNeedApWithDress(skillActor, needAp);
			needApTm.color = new Color(1, 0.2f, 0.2f, 1);
		}

		needApTm.text = needAp.ToString();
		apTm.text = string.Format("{0} / {1}", unit.Ap, unit.ApMax);

		scene.AtkRangeMarker.AtkRangeClear();
		scene.AtkRangeMarker.ShowAtkRangeMarker(skillActor, skillAction.FirstFunc);

		var rect = scene.AtkRangeMarker.GridRect;
		// The zoom factor is only assigned when at most 1; larger values leave the camera zoom as
		// it is.
		var saleFactor = IngameWorldCameraController.GetSaleFactor(unit.GridRect, rect);

		if (saleFactor <= 1)
			scene.worldCamera.targetZoomFactor = saleFactor;

		// ターゲットのユニット色点滅を仕込む
		if (targetType != 2)
		{
			// Members are kept for targetType values other than 2, but flashing starts only when
			// targetType is also not 0.
			members = skillActor.GroupMembers;

			if (targetType != 0)
				isUnitFlash = true;
		}

		scene.hud.logController.CloseLogWindow();
	}

	/// <summary>
	/// PingPong over 0.5 s swings each member between its base colour darkened halfway to black and
	/// pure red, one round trip per second.
	/// </summary>
	private void Update()
	{
		if (isUnitFlash)
		{
			var time = 0.5f;

			for (int i = members.Count-1; 0 <= i; i--)
			{
				var unitView = members[i].UnitBody;

				var from = Color32.Lerp(unitView.BodyColor.BaseColor, new Color32(0, 0, 0, 255), 0.5f);
				var to = new Color32(255, 0, 0, 255);
				var value = Color32.Lerp(from, to, Mathf.PingPong(Time.time, time)/time);

				unitView.BodyColor.SetEnable(IngameColorController.EnType.Ingame_SkillMenu);
				unitView.BodyColor.SetColor(IngameColorController.EnType.Ingame_SkillMenu, value);
			}
		}

		// When the actor turns, the range and zoom are recomputed, then the new direction is
		// stored so this runs once per turn.
		if (skillActor.GridDir != actorDir)
		{
			scene.AtkRangeMarker.AtkRangeClear();
			scene.AtkRangeMarker.ShowAtkRangeMarker(skillActor, skillAction.FirstFunc);

			var rect = scene.AtkRangeMarker.GridRect;
			var saleFactor = IngameWorldCameraController.GetSaleFactor(skillActor.PlayerUnit.GridRect, rect);

			if (saleFactor <= 1)
				scene.worldCamera.targetZoomFactor = saleFactor;

			actorDir = skillActor.GridDir;
		}
	}

	/// <summary>
	/// Restores every member's colour, the group range markers and the camera before popping the
	/// view; the callback runs last, so it sees the restored state, and must have been passed
	/// non-null to Setup.
	/// </summary>
	void MenuClose(bool isOnComplete)
	{
		if (isOnComplete)
			SingletonMonoBehaviour<SoundManager>.Instance.PlayOK();
		else
			SingletonMonoBehaviour<SoundManager>.Instance.PlayCancel();

		isUnitFlash = false;
		
		for (int i = members.Count-1; 0 <= i; i--)
		{
			var unitView = members[i].UnitBody;
			unitView.BodyColor.SetEnable(IngameColorController.EnType.Ingame_SkillMenu, false);
		}

		scene.AtkRangeMarker.AtkRangeClear();
		scene.AtkRangeMarker.ShowAtkRangeMarkerForPlayerUnitGroup();

		scene.worldCamera.speed = 0.25f;
		scene.waitInput_cameraUnzoomStartSec = 1;
		scene.Unfocus();
		
		navigation.PopView();

		hud.IsRotateWithNavigation = false;
		onMenuClose(isOnComplete);
	}

	private void OnTapSkillCancelBtn()
	{
		MenuClose(false);
	}

	private void OnTapSkillUseBtn()
	{
		// An unusable skill only plays the cancel sound and keeps the menu open.
		if (!canUseSkill)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlayCancel();
			return;
		}

		MenuClose(true);
	}

	private void MoveMenu(GameObject obj, float waitSec, float timeSec, int dir)
	{
		Vector3 from = obj.transform.position;

		float x = from.x;

		// Any dir other than right offsets to the left.
		switch (dir)
		{
			case left:
				x -= 720.0f;
				break;
			case right:
				x += 720.0f;
				break;
			default:
				x -= 720.0f;
				break;
		}

		obj.transform.position = new Vector3(x, from.y, from.z);

		iTween.MoveTo(obj, iTween.Hash(
			"position", from,
			"time", timeSec,
			"easeType", iTween.EaseType.easeOutSine,
			"delay", waitSec));
	}
}
