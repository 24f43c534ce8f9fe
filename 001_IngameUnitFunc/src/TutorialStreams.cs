/*
 * Runs the in-game tutorial steps as coroutines, and most of them are wrapped as UniRx observables
 * through Observable.FromCoroutine so callers can chain them. Most steps follow one pattern: pause
 * unit animations, fade a gray screen out around a focus target, create the step view from
 * TutorialStepMasterManager by id, raise the focused objects' sorting order or change their layer,
 * then wait and undo those changes. The wait is a local isNeedWait flag polled once per frame. It
 * is cleared either by the ShowInvisible then Hide callback chain, by Routine_WaitScreenTap, or by
 * a UniRx stream completing. Every step reads the scene through IngameSceneController.Instance and
 * relies on its HUD, unit manager and cameras.
 */
using System;
using System.Collections;
using UniRx;
using UnityEngine;

/// <summary>
/// Has only static methods and no fields. Each step keeps its saved values, such as the old culling
/// mask or layer, in locals captured by its lambdas, so nothing carries over from one step to the
/// next.
/// </summary>
public class TutorialStreams {
	/// <summary>
	/// Step 700 highlights the player's unit group. It also switches off most HUD buttons under the
	/// Tutorial flag, and those buttons stay off after this step ends.
	/// </summary>
	private static IEnumerator _PartyFocus() {
		IngameSceneController scene = IngameSceneController.Instance;
		IngameUnitGroup ownUnitGroup = scene.unitManager.ownUnitGroup;

		// Each button controller is given the Tutorial flag set to false. _Battle2Init later sets
		// the same flag back to true for the attack and minimap buttons only, so the speed button
		// is not turned back on anywhere in this class.
		scene.hud.UINeutralMenu.attackBtnEnable.SetEnable(IngameHudController.UIButtonEnableController.EnEnableFlags.Tutorial, false);
		scene.hud.UINeutralMenu.minimapBtnEnable.SetEnable(IngameHudController.UIButtonEnableController.EnEnableFlags.Tutorial, false);
		scene.hud.UINeutralMenu.speedBtnEnable.SetEnable(IngameHudController.UIButtonEnableController.EnEnableFlags.Tutorial, false);
		scene.hud.UINeutralMenu.uiUnitGroup.SetEnable(IngameHudController.UIButtonEnableController.EnEnableFlags.Tutorial, false);
		scene.hud.menuBtnEnable.SetEnable(IngameHudController.UIButtonEnableController.EnEnableFlags.Tutorial, false);
		scene.hud.infoBtnEnable.SetEnable(IngameHudController.UIButtonEnableController.EnEnableFlags.Tutorial, false);
		scene.hud.UINeutralMenu.moveTypeBtnEnable.SetEnable(IngameHudController.UIButtonEnableController.EnEnableFlags.Tutorial, false);

		float fadeTime = 0.2f;
		// Uses the board gray screen (scene.grayScreen), centred on the group's view. The
		// UI-focused steps use hud.grayScreenForUI instead.
		scene.grayScreen.FadeOutGray(fadeTime, ownUnitGroup.View.transform, 0.5f);

		GameObject tutorialStepObj = TutorialStepMasterManager.Instance.GetById(700).CreateView();
		// The step view must contain children named "unitAnchor" and "uiAnchor". One is placed on
		// the board and the other on the HUD, so a single view can point at both at once.
		GameObject unitAnchorObj = tutorialStepObj.transform.Find("unitAnchor").gameObject;
		GameObject uiAnchorObj = tutorialStepObj.transform.Find("uiAnchor").gameObject;
		unitAnchorObj.transform.position = ownUnitGroup.View.transform.position;
		// The same 90 degree X rotation is applied to every board-placed marker in this class
		// (AtkRange, EnemyTap).
		unitAnchorObj.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
		// Gives the anchor sorting order 72, the same order given to the unit pieces below, so the
		// marker and the pieces are drawn in one order.
		IngameHelper.SetLayerParams2(unitAnchorObj, inLayer: "Ingame", worldEffectLayer: "Ingame", sortingOrder: 72);

		uiAnchorObj.transform.position = scene.hud.anchorMiddle.position;
		IngameHelper.SetLayerParams2(uiAnchorObj, inLayer: "Overlay", worldEffectLayer: "Default", sortingOrder: 0);

		// Unit animations are paused before the wait and resumed inside the callback, so they stay
		// frozen for the whole step.
		scene.unitManager.SetAnimPause(true);
		foreach (var unit in scene.unitManager.ownUnitGroup.units) {
			unit.PieceView.SortingOrder = 72;
		}
		int beforeMask = scene.uiCamera.cullingMask;
		// The UI camera is limited to the Overlay layer only. For example, if Overlay were layer 8
		// the mask becomes 256 and every other UI layer disappears. The previous mask is kept in
		// beforeMask and restored in the callback.
		scene.uiCamera.cullingMask = 1 << LayerMask.NameToLayer("Overlay");

		bool isNeedWait = true;
		// Cleanup runs inside the ShowInvisible callback, not after the loop. The step view,
		// camera mask and sorting orders are only restored once that callback fires.
		DialogHelper.ShowInvisible(() => {
			scene.unitManager.SetAnimPause(false);
			foreach (var unit in scene.unitManager.ownUnitGroup.units) {
				unit.PieceView.SortingOrder = unit.PieceView.defaultSortingOrder;
			}

			scene.grayScreen.FadeInGray(fadeTime, ownUnitGroup.View.transform);
			UnityEngine.Object.Destroy(tutorialStepObj);
			scene.uiCamera.cullingMask = beforeMask;
			// The flag is cleared only from Hide's own callback, so the coroutine and the
			// observable finish after the dialog has been hidden, not merely when it was
			// dismissed.
			DialogHelper.Hide(() => isNeedWait = false);
		});

		// Polls once per frame. If the dialog callbacks never run, this coroutine never ends and
		// the observable never completes.
		while (isNeedWait) {
			yield return null;
		}
	}

	/// <summary>
	/// Wraps the coroutine so the step starts when the observable is subscribed and completes when
	/// the coroutine returns. The other public IObservable methods follow the same pattern.
	/// </summary>
	public static IObservable<Unit> PartyFocus() {
		return Observable.FromCoroutine(_PartyFocus);
	}

	/// <summary>
	/// Step 800 focuses the leader's HUD unit card rather than the board, using the UI gray screen.
	/// </summary>
	private static IEnumerator _HpFocus() {
		IngameSceneController scene = IngameSceneController.Instance;
		IngameUnitGroup ownUnitGroup = scene.unitManager.ownUnitGroup;
		IngameUnitPieceController ownUnit = ownUnitGroup.Leader;
		float fadeTime = 0.2f;

		IngameGrayScreenController grayScreen = scene.hud.grayScreenForUI;
		GameObject tutorialStepObj = TutorialStepMasterManager.Instance.GetById(800).CreateView();

		scene.unitManager.SetAnimPause(true);

		// Looks up the HUD card by the leader's StagePieceId. Raising its sorting order to 2 keeps
		// it above the UI gray screen, and the callback puts it back to 0, not to a saved value.
		var uiUnitMain = scene.hud.UINeutralMenu.uiUnitGroup.GetUIUnit(ownUnit.StagePieceId);
		GameObjectHelper.SetSortingOrderRecursively(uiUnitMain.gameObject, 2);

		grayScreen.FadeOutGray(fadeTime, uiUnitMain.transform, 0.5f);

		// The step view is parented to the lower HUD anchor and zeroed there, so it moves with the
		// HUD rather than the world.
		tutorialStepObj.transform.parent = scene.hud.anchorLower;
		tutorialStepObj.transform.localPosition = Vector3.zero;
		IngameHelper.SetLayerParams2(tutorialStepObj, inLayer: "IngameUI", worldEffectLayer: "Ingame", sortingOrder: 72);

		bool isNeedWait = true;
		// Fades back, resets the card order, resumes animation and destroys the view before
		// hiding, in the same order as _PartyFocus.
		DialogHelper.ShowInvisible(()=>{
			grayScreen.FadeInGray(fadeTime, uiUnitMain.transform);

			GameObjectHelper.SetSortingOrderRecursively(uiUnitMain.gameObject, 0);
			scene.unitManager.SetAnimPause(false);
			UnityEngine.Object.Destroy(tutorialStepObj);

			DialogHelper.Hide(()=> {
				isNeedWait = false;
			});
		});

		while (isNeedWait) {
			yield return null;
		}
	}

	public static IObservable<Unit> HpFocus() {
		return Observable.FromCoroutine(_HpFocus);
	}

	/// <summary>
	/// Same flow as _HpFocus with step 810. Both focus the leader's HUD card.
	/// </summary>
	private static IEnumerator _ApFocus() {
		IngameSceneController scene = IngameSceneController.Instance;
		IngameUnitGroup ownUnitGroup = scene.unitManager.ownUnitGroup;
		IngameUnitPieceController ownUnit = ownUnitGroup.Leader;
		float fadeTime = 0.2f;

		IngameGrayScreenController grayScreen = scene.hud.grayScreenForUI;
		TutorialStepMasterModel tutorialStep = TutorialStepMasterManager.Instance.GetById(810);
		GameObject tutorialStepObj = tutorialStep.CreateView();
		scene.unitManager.SetAnimPause(true);

		var uiUnitMain = scene.hud.UINeutralMenu.uiUnitGroup.GetUIUnit(ownUnit.StagePieceId);
		GameObjectHelper.SetSortingOrderRecursively(uiUnitMain.gameObject, 2);

		grayScreen.FadeOutGray(fadeTime, uiUnitMain.transform, 0.5f);

		tutorialStepObj.transform.parent = scene.hud.anchorLower;
		tutorialStepObj.transform.localPosition = Vector3.zero;
		IngameHelper.SetLayerParams2(tutorialStepObj, inLayer: "IngameUI", worldEffectLayer: "Ingame", sortingOrder: 72);

		bool isNeedWait = true;
		DialogHelper.ShowInvisible(() => {
			grayScreen.FadeInGray(fadeTime, uiUnitMain.transform);

			GameObjectHelper.SetSortingOrderRecursively(uiUnitMain.gameObject, 0);
			scene.unitManager.SetAnimPause(false);
			UnityEngine.Object.Destroy(tutorialStepObj);

			DialogHelper.Hide(() => {
				isNeedWait = false;
			});
		});

		while (isNeedWait) {
			yield return null;
		}
	}

	public static IObservable<Unit> ApFocus() {
		return Observable.FromCoroutine(_ApFocus);
	}

	/// <summary>
	/// Step 900 grays the UI around the middle HUD anchor instead of a unit. Nothing's sorting
	/// order is raised here, so only the step view draws above the gray.
	/// </summary>
	private static IEnumerator _FlickSwipe() {
		IngameSceneController scene = IngameSceneController.Instance;
		IngameUnitGroup ownUnitGroup = scene.unitManager.ownUnitGroup;
		IngameUnitPieceController ownUnit = ownUnitGroup.Leader;
		float fadeTime = 0.2f;

		IngameGrayScreenController grayScreen = scene.hud.grayScreenForUI;
		TutorialStepMasterModel tutorialStep = TutorialStepMasterManager.Instance.GetById(900);
		GameObject tutorialStepObj = tutorialStep.CreateView();
		scene.unitManager.SetAnimPause(true);

		grayScreen.FadeOutGray(fadeTime, scene.hud.anchorMiddle, 0.5f);

		tutorialStepObj.transform.parent = scene.hud.anchorLower;
		tutorialStepObj.transform.localPosition = Vector3.zero;
		IngameHelper.SetLayerParams2(tutorialStepObj, inLayer: "IngameUI", worldEffectLayer: "Ingame", sortingOrder: 72);

		bool isNeedWait = true;
		DialogHelper.ShowInvisible(() => {
			grayScreen.FadeInGray(fadeTime, scene.hud.anchorMiddle);
			scene.unitManager.SetAnimPause(false);
			UnityEngine.Object.Destroy(tutorialStepObj);

			DialogHelper.Hide(() => {
				isNeedWait = false;
			});
		});

		while (isNeedWait) {
			yield return null;
		}
	}

	public static IObservable<Unit> FlickSwipe() {
		return Observable.FromCoroutine(_FlickSwipe);
	}

	/// <summary>
	/// Step 910 waits for the player to actually move the group instead of a dialog. Unit
	/// animations are not paused here, and cleanup runs after the loop rather than in a callback.
	/// </summary>
	public static IEnumerator _Walk() {
		IngameSceneController scene = IngameSceneController.Instance;
		IngameUnitGroup ownUnitGroup = scene.unitManager.ownUnitGroup;
		IngameUnitPieceController ownUnit = ownUnitGroup.Leader;

		TutorialStepMasterModel tutorialStep = TutorialStepMasterManager.Instance.GetById(910);
		GameObject tutorialStepObj = tutorialStep.CreateView();
		// This lookup asserts the component exists, but the result is not used afterwards in this
		// method.
		TutorialStepViewController tutorialStepView = tutorialStepObj.GetComponentWithAssert<TutorialStepViewController>();

		IngameHelper.SetLayerParams2(tutorialStepObj, inLayer: "Overlay", worldEffectLayer: "Default", sortingOrder: 0);

		tutorialStepObj.transform.parent = scene.hud.anchorMiddle;
		tutorialStepObj.transform.localPosition = Vector3.zero;

		var touchScreen = scene.touchScreen;
		int touchScreenBeforeLayer = touchScreen.gameObject.layer;
		// The touch screen is moved to Overlay so it is still drawn and hit by the UI camera once
		// the mask below hides every other layer. Only the root's old layer is saved, and it is
		// later applied recursively to all children.
		scene.touchScreen.gameObject.SetLayerRecursively("Overlay");

		int beforeMask = scene.uiCamera.cullingMask;
		scene.uiCamera.cullingMask = 1 << LayerMask.NameToLayer("Overlay");

		bool isNeedWait = true;

		// Samples the group's grid position each fixed update. DistinctUntilChanged lets the
		// current position through first, so Take(2) completes on the first real move. For
		// example, a group at (3,4) emits (3,4) at once, then stays silent until it reaches (4,4),
		// which is the second value and ends the stream.
		var unitMoveStream = Observable.EveryFixedUpdate()
		.Select(_ => ownUnitGroup.GridPos)
		.DistinctUntilChanged()
		.Take(2);

		// Only the completion handler matters here. The empty error handler means an error ends
		// the subscription without clearing the flag, so the loop below would keep waiting.
		unitMoveStream.Subscribe(
			pos => {

			}, 
			e => {

			}, 
			() => isNeedWait = false);

		while (isNeedWait) {
			yield return null;
		}

		// The restore steps run only after the move completes, so the mask, step view and touch
		// screen layer stay changed for the whole wait.
		scene.uiCamera.cullingMask = beforeMask;
		UnityEngine.Object.Destroy(tutorialStepObj);
		touchScreen.gameObject.SetLayerRecursively(touchScreenBeforeLayer);
	}

	public static IObservable<Unit> Walk() {
		return Observable.FromCoroutine(_Walk);
	}

	/// <summary>
	/// Step 1010 shows the auto-move button before highlighting it. The button is left active after
	/// the step ends.
	/// </summary>
	private static IEnumerator _AutoBtnFocus() {
		IngameSceneController scene = IngameSceneController.Instance;
		float fadeTime = 0.2f;

		IngameGrayScreenController grayScreen = scene.hud.grayScreenForUI;
		TutorialStepMasterModel tutorialStep = TutorialStepMasterManager.Instance.GetById(1010);
		GameObject tutorialStepObj = tutorialStep.CreateView();
		var autoMoveBtn = scene.hud.autoMoveBtn;

		scene.hud.SetActiveAutoMoveBtn(true);
		scene.unitManager.SetAnimPause(true);
		// A sorting order of 2 lifts the button above the UI gray screen, and 0 is written back in
		// the callback.
		GameObjectHelper.SetSortingOrderRecursively(autoMoveBtn.gameObject, sortingOrder: 2);
		grayScreen.FadeOutGray(fadeTime, autoMoveBtn.transform, 0.5f);

		tutorialStepObj.transform.position = scene.hud.anchorMiddle.position;
		IngameHelper.SetLayerParams2(tutorialStepObj, inLayer: "IngameUI", worldEffectLayer: "Ingame", sortingOrder: 72);

		bool isNeedWait = true;
		DialogHelper.ShowInvisible(() => {
			grayScreen.FadeInGray(fadeTime, autoMoveBtn.transform);
			GameObjectHelper.SetSortingOrderRecursively(autoMoveBtn.gameObject, sortingOrder: 0);
			scene.unitManager.SetAnimPause(false);
			UnityEngine.Object.Destroy(tutorialStepObj);

			DialogHelper.Hide(() => {
				isNeedWait = false;
			});
		});

		while (isNeedWait) {
			yield return null;
		}
	}

	public static IObservable<Unit> AutoBtnFocus() {
		return Observable.FromCoroutine(_AutoBtnFocus);
	}

	/// <summary>
	/// Step 1300 explains the attack range marker. It places the step view at the marker's centre
	/// and waits through Routine_WaitScreenTap instead of its own dialog callback.
	/// </summary>
	public static IEnumerator _AtkRange() {
		IngameSceneController scene = IngameSceneController.Instance;
		IngameUnitGroup ownUnitGroup = scene.unitManager.ownUnitGroup;
		IngameAtkRangeMarker atkRangeMarker = scene.AtkRangeMarker;

		// The marker's old order is saved and restored at the end, unlike the HUD cards, which are
		// reset to a fixed 0.
		int oldSortingOrder = atkRangeMarker.SortingOrder;
		atkRangeMarker.SortingOrder = 72;

		float fadeTime = 0.2f;
		scene.grayScreen.FadeOutGray(fadeTime, ownUnitGroup.View.transform, 0.5f);

		TutorialStepMasterModel tutorialStep = TutorialStepMasterManager.Instance.GetById(1300);
		GameObject tutorialStepObj = tutorialStep.CreateView();

		tutorialStepObj.transform.position = atkRangeMarker.CenterWolrdPos;
		tutorialStepObj.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
		IngameHelper.SetLayerParams2(tutorialStepObj, inLayer: "Ingame", worldEffectLayer: "Ingame", sortingOrder: 72);

		scene.unitManager.SetAnimPause(true);
		int beforeMask = scene.uiCamera.cullingMask;
		// A mask of 0 makes the UI camera draw nothing during this step, so the HUD is hidden
		// entirely rather than limited to Overlay.
		scene.uiCamera.cullingMask = 0;

		// Steps the nested routine by hand and yields each of its values, so this coroutine waits
		// exactly as long as Routine_WaitScreenTap. All cleanup follows the loop.
		var it = Routine_WaitScreenTap();
		while (it.MoveNext()) {
			yield return it.Current;
		}

		scene.unitManager.SetAnimPause(false);
		scene.grayScreen.FadeInGray(fadeTime, ownUnitGroup.View.transform);
		UnityEngine.Object.Destroy(tutorialStepObj);
		scene.uiCamera.cullingMask = beforeMask;
		atkRangeMarker.SortingOrder = oldSortingOrder;
	}

	public static IObservable<Unit> AtkRange() {
		return Observable.FromCoroutine (_AtkRange);
	}

	/// <summary>
	/// Step 1400 asks the player to tap the enemy group standing one cell to the right of the
	/// player's group.
	/// </summary>
	public static IEnumerator _EnemyTap() {
		IngameSceneController scene = IngameSceneController.Instance;
		IngameUnitGroup ownUnitGroup = scene.unitManager.ownUnitGroup;

		// For example, a group at (2,5) checks (3,5). Only that single cell is considered, and
		// other directions are not searched.
		Vector2I enemyGridPos = ownUnitGroup.GridPos + Vector2I.right;
		IngameUnitGroup enemyGroup = scene.stage.unitSheet.GetGroupOrNull(enemyGridPos);

		// With no group there, the step ends before changing anything, so the observable completes
		// at once with nothing to restore.
		if (enemyGroup == null) {
			yield break;
		}

		foreach (var unit in ownUnitGroup.units) {
			unit.PieceView.SortingOrder = 72;
		}

		foreach (var unit in enemyGroup.units) {
			unit.PieceView.SortingOrder = 72;
		}

		var touchScreen = scene.touchScreen;
		int touchScreenBeforeLayer = touchScreen.gameObject.layer;
		scene.touchScreen.gameObject.SetLayerRecursively("Overlay");

		float fadeTime = 0.2f;
		scene.grayScreen.FadeOutGray(fadeTime, ownUnitGroup.View.transform, 0.5f);

		TutorialStepMasterModel tutorialStep = TutorialStepMasterManager.Instance.GetById(1400);
		GameObject tutorialStepObj = tutorialStep.CreateView();

		tutorialStepObj.transform.position = scene.pieceAnchor.position;
		IngameHelper.SetLayerParams2(tutorialStepObj, inLayer: "Ingame", worldEffectLayer: "Ingame", sortingOrder: 72);

		// The view must have a "TutorialHandTap" child. It is turned to the board and moved onto
		// the enemy group, while the rest of the view stays at pieceAnchor.
		var tutorialHandTap = tutorialStepObj.transform.FindChild("TutorialHandTap");
		tutorialHandTap.transform.localEulerAngles = new Vector3(90f, 0f, 0f);
		tutorialHandTap.transform.position = enemyGroup.View.transform.position;

		// The "uiAnchor" child goes to the middle of the HUD on the Overlay layer, which is the
		// only layer the UI camera draws during the wait.
		var uiAnchor = tutorialStepObj.transform.FindChild("uiAnchor");
		uiAnchor.position = scene.hud.anchorMiddle.position;
		IngameHelper.SetLayerParams2(uiAnchor.gameObject, inLayer: "Overlay", worldEffectLayer: "Ingame", sortingOrder: 72);

		scene.unitManager.SetAnimPause(true);
		int beforeMask = scene.uiCamera.cullingMask;
		scene.uiCamera.cullingMask = 1 << LayerMask.NameToLayer("Overlay");

		bool isNeedWait = true;
		// The callback restores animation, gray, the view and the camera mask, but not the touch
		// screen layer or the unit sorting orders.
		DialogHelper.ShowInvisible(() => {

			scene.unitManager.SetAnimPause(false);
			scene.grayScreen.FadeInGray(fadeTime, ownUnitGroup.View.transform);
			UnityEngine.Object.Destroy(tutorialStepObj);
			scene.uiCamera.cullingMask = beforeMask;

			DialogHelper.Hide(() => isNeedWait = false);
		});

		while (isNeedWait) {
			yield return null;
		}

		// Piece orders and the touch screen layer are reset only after the wait loop ends, a frame
		// or more after the callback's cleanup.
		foreach (var unit in ownUnitGroup.units) {
			unit.PieceView.SortingOrder = unit.PieceView.defaultSortingOrder;
		}

		foreach (var unit in enemyGroup.units) {
			unit.PieceView.SortingOrder = unit.PieceView.defaultSortingOrder;
		}
		touchScreen.gameObject.SetLayerRecursively(touchScreenBeforeLayer);
	}

	public static IObservable<Unit> EnemyTap() {
		return Observable.FromCoroutine(_EnemyTap);
	}

	/// <summary>
	/// Turns the attack and minimap buttons back on under the Tutorial flag and keeps the unit
	/// cards, menu, info and move-type controls off. It finishes within its first step.
	/// </summary>
	private static IEnumerator _Battle2Init() {
		IngameSceneController scene = IngameSceneController.Instance;

		scene.hud.UINeutralMenu.attackBtnEnable.SetEnable(IngameHudController.UIButtonEnableController.EnEnableFlags.Tutorial, true);
		scene.hud.UINeutralMenu.minimapBtnEnable.SetEnable(IngameHudController.UIButtonEnableController.EnEnableFlags.Tutorial, true);
		scene.hud.UINeutralMenu.uiUnitGroup.SetEnable(IngameHudController.UIButtonEnableController.EnEnableFlags.Tutorial, false);
		scene.hud.menuBtnEnable.SetEnable(IngameHudController.UIButtonEnableController.EnEnableFlags.Tutorial, false);
		scene.hud.infoBtnEnable.SetEnable(IngameHudController.UIButtonEnableController.EnEnableFlags.Tutorial, false);
		scene.hud.UINeutralMenu.moveTypeBtnEnable.SetEnable(IngameHudController.UIButtonEnableController.EnEnableFlags.Tutorial, false);
		yield break;
	}

	public static IObservable<Unit> Battle2Init() {
		return Observable.FromCoroutine(_Battle2Init);
	}

	/// <summary>
	/// Step 5210 points at the second unit's HUD card with a swipe hand. It is a bare IEnumerator,
	/// so callers run or nest it directly instead of subscribing.
	/// </summary>
	public static IEnumerator Ingame5210() {
		IngameSceneController scene = IngameSceneController.Instance;
		IngameUnitGroup ownUnitGroup = scene.unitManager.ownUnitGroup;
		IngameUnitPieceController ownUnit = ownUnitGroup.Leader;
		float fadeTime = 0.2f;

		IngameGrayScreenController grayScreen = scene.hud.grayScreenForUI;
		TutorialStepMasterModel tutorialStep = TutorialStepMasterManager.Instance.GetById(5210);
		GameObject tutorialStepObj = tutorialStep.CreateView();
		scene.unitManager.SetAnimPause(true);

		// Index 1 is the second entry of firstForm, so the group must hold at least two units in
		// that formation.
		IngameUnitPieceController targetUnit =ownUnitGroup.firstForm[1];
		var uiUnitSub = scene.hud.UINeutralMenu.uiUnitGroup.GetUIUnit(targetUnit.StagePieceId);
		GameObject focusTargetObj = uiUnitSub.gameObject;
		GameObjectHelper.SetSortingOrderRecursively(focusTargetObj, sortingOrder: 2);
		grayScreen.FadeOutGray(fadeTime, uiUnitSub.transform, 0.5f);

		GameObject hand = UIFactory.CreateTutorialSwipeHand();
		hand.GetComponent<Animation>().Play("TutorialSwipeHand_UnitExchange");
		GameObjectHelper.SetLayerRecursively(hand, "Overlay");
		// The card's position is converted from the UI camera to the overlay camera, because the
		// hand is drawn on the Overlay layer by a different camera.
		hand.transform.position = CameraHelper.ToOtherCameraWorldPoint(
			scene.uiCamera,
			OverlayManager.Instance.OverlayCamera,
			uiUnitSub.transform.position);

		tutorialStepObj.transform.parent = scene.hud.transform;
		tutorialStepObj.transform.localPosition = Vector3.zero;
		IngameHelper.SetLayerParams2(tutorialStepObj, inLayer: "IngameUI", worldEffectLayer: "Ingame", sortingOrder: 72);

		// Input is locked for one second while the swipe animation plays, then the hand is
		// destroyed immediately, before the tap wait begins.
		InputManager.Instance.LockInput();
		yield return new WaitForSeconds(1.0f);
		InputManager.Instance.UnlockInput();
		UnityEngine.Object.DestroyImmediate(hand);
		hand = null;

		// The tap wait begins only after the hand is gone. Gray, card order, animation and the
		// step view are restored after it.
		IEnumerator it = Routine_WaitScreenTap();
		while (it.MoveNext()) {
			yield return it.Current;
		}

		grayScreen.FadeInGray(fadeTime, focusTargetObj.transform);
		GameObjectHelper.SetSortingOrderRecursively(focusTargetObj, sortingOrder: 0);
		scene.unitManager.SetAnimPause(false);
		UnityEngine.Object.Destroy(tutorialStepObj);
	}

	/// <summary>
	/// Step 5230 uses the same second-unit card focus as Ingame5210 but has no hand and no input
	/// lock.
	/// </summary>
	private static IEnumerator _ApChargePoint() {
		IngameSceneController scene = IngameSceneController.Instance;
		IngameUnitGroup ownUnitGroup = scene.unitManager.ownUnitGroup;
		IngameUnitPieceController ownUnit = ownUnitGroup.Leader;
		float fadeTime = 0.2f;

		IngameGrayScreenController grayScreen = scene.hud.grayScreenForUI;
		TutorialStepMasterModel tutorialStep = TutorialStepMasterManager.Instance.GetById(5230);
		GameObject tutorialStepObj = tutorialStep.CreateView();
		scene.unitManager.SetAnimPause(true);


		IngameUnitPieceController targetUnit = ownUnitGroup.firstForm[1];
		var uiUnitSub = scene.hud.UINeutralMenu.uiUnitGroup.GetUIUnit(targetUnit.StagePieceId);
		GameObject focusTargetObj = uiUnitSub.gameObject;
		GameObjectHelper.SetSortingOrderRecursively(focusTargetObj.gameObject, sortingOrder: 2);
		grayScreen.FadeOutGray(fadeTime, uiUnitSub.transform, 0.5f);

		tutorialStepObj.transform.parent = scene.hud.transform;
		tutorialStepObj.transform.localPosition = Vector3.zero;
		IngameHelper.SetLayerParams2(tutorialStepObj, inLayer: "IngameUI", worldEffectLayer: "Ingame", sortingOrder: 72);

		IEnumerator it = Routine_WaitScreenTap();
		while (it.MoveNext()) {
			yield return it.Current;
		}

		grayScreen.FadeInGray(fadeTime, focusTargetObj.transform);
		GameObjectHelper.SetSortingOrderRecursively(focusTargetObj.gameObject, sortingOrder: 0);
		scene.unitManager.SetAnimPause(false);
		UnityEngine.Object.Destroy(tutorialStepObj);
	}

	/// <summary>
	/// Step 5710 grays the whole HUD around its own transform and waits for Routine_WaitScreenTap.
	/// Ingame5310 follows the same steps with id 5310.
	/// </summary>
	private static IEnumerator _Elem() {
		IngameSceneController scene = IngameSceneController.Instance;
		float fadeTime = 0.2f;

		IngameGrayScreenController grayScreen = scene.hud.grayScreenForUI;
		TutorialStepMasterModel tutorialStep = TutorialStepMasterManager.Instance.GetById(5710);
		GameObject tutorialStepObj = tutorialStep.CreateView();
		scene.unitManager.SetAnimPause(true);

		grayScreen.FadeOutGray(fadeTime, scene.hud.transform, 0.5f);

		tutorialStepObj.transform.parent = scene.hud.transform;
		tutorialStepObj.transform.localPosition = Vector3.zero;
		IngameHelper.SetLayerParams2(tutorialStepObj, inLayer: "IngameUI", worldEffectLayer: "Ingame", sortingOrder: 72);

		IEnumerator it = Routine_WaitScreenTap();
		while (it.MoveNext()) {
			yield return it.Current;
		}

		grayScreen.FadeInGray(fadeTime, scene.hud.transform);
		scene.unitManager.SetAnimPause(false);
		UnityEngine.Object.Destroy(tutorialStepObj);
	}

	public static IObservable<Unit> ApChargePoint() {
		return Observable.FromCoroutine(_ApChargePoint);
	}

	public static IObservable<Unit> Elem() {
		return Observable.FromCoroutine(_Elem);
	}

	/// <summary>
	/// Shared wait used by several steps. It finishes only after the ShowInvisible callback has run
	/// and Hide has then called back. Every caller nests it by stepping MoveNext itself.
	/// </summary>
	public static IEnumerator Routine_WaitScreenTap() {
		bool isNeedWait = true;
		DialogHelper.ShowInvisible(() => {
			DialogHelper.Hide(() => isNeedWait = false);
		});
		while (isNeedWait) {
			yield return null;
		}
	}

	/// <summary>
	/// Step 5300 shows the attack range marker for the player's group, raised to order 72, and
	/// draws only the Overlay layer on the UI camera until the wait ends.
	/// </summary>
	public static IEnumerator Ingame5300() {
		IngameSceneController scene = IngameSceneController.Instance;
		IngameUnitGroup ownUnitGroup = scene.unitManager.ownUnitGroup;
		IngameAtkRangeMarker atkRangeMarker = scene.AtkRangeMarker;

		int oldSortingOrder = atkRangeMarker.SortingOrder;
		atkRangeMarker.SortingOrder = 72;
		scene.AtkRangeMarker.ShowAtkRangeMarkerForPlayerUnitGroup();

		float fadeTime = 0.2f;
		scene.grayScreen.FadeOutGray(fadeTime, ownUnitGroup.View.transform, 0.5f);

		TutorialStepMasterModel tutorialStep = TutorialStepMasterManager.Instance.GetById(5300);
		GameObject tutorialStepObj = tutorialStep.CreateView();
		tutorialStepObj.transform.position = scene.hud.transform.position;
		IngameHelper.SetLayerParams2(tutorialStepObj, inLayer: "Overlay", worldEffectLayer: "Default", sortingOrder: 0);

		tutorialStepObj.transform.position = scene.hud.transform.position;

		scene.unitManager.SetAnimPause(true);
		int beforeMask = scene.uiCamera.cullingMask;
		// GetMask("Overlay") gives the same single-layer mask that the other steps build with 1 <<
		// NameToLayer("Overlay").
		scene.uiCamera.cullingMask = LayerMask.GetMask("Overlay");

		var it = Routine_WaitScreenTap();
		while (it.MoveNext()) {
			yield return it.Current;
		}

		scene.unitManager.SetAnimPause(false);
		scene.grayScreen.FadeInGray(fadeTime, ownUnitGroup.View.transform);
		UnityEngine.Object.Destroy(tutorialStepObj);
		scene.uiCamera.cullingMask = beforeMask;
		atkRangeMarker.SortingOrder = oldSortingOrder;
	}

	/// <summary>
	/// Returned as a bare IEnumerator like Ingame5210 and Ingame5300, not as an observable.
	/// </summary>
	public static IEnumerator Ingame5310() {
		IngameSceneController scene = IngameSceneController.Instance;
		float fadeTime = 0.2f;

		IngameGrayScreenController grayScreen = scene.hud.grayScreenForUI;
		TutorialStepMasterModel tutorialStep = TutorialStepMasterManager.Instance.GetById(5310);
		GameObject tutorialStepObj = tutorialStep.CreateView();
		scene.unitManager.SetAnimPause(true);

		grayScreen.FadeOutGray(fadeTime, scene.hud.transform, 0.5f);

		tutorialStepObj.transform.parent = scene.hud.transform;
		tutorialStepObj.transform.localPosition = Vector3.zero;
		IngameHelper.SetLayerParams2(tutorialStepObj, inLayer: "IngameUI", worldEffectLayer: "Ingame", sortingOrder: 72);

		IEnumerator it = Routine_WaitScreenTap();
		while (it.MoveNext()) {
			yield return it.Current;
		}

		grayScreen.FadeInGray(fadeTime, scene.hud.transform);
		scene.unitManager.SetAnimPause(false);
		UnityEngine.Object.Destroy(tutorialStepObj);
	}

	/// <summary>
	/// Demonstrates swapping units with a swipe hand over the second unit's card. Input is locked
	/// for one second and no step view or tap wait is used.
	/// </summary>
	private static IEnumerator _UnitExchange3() {
		IngameSceneController scene = IngameSceneController.Instance;
		TutorialStepMasterModel tutorialStep = TutorialStepMasterManager.Instance.GetById(5270);

		IngameUnitGroup ownUnitGroup = scene.unitManager.ownUnitGroup;
		IngameUnitPieceController ownUnit = ownUnitGroup.Leader;
		float fadeTime = 0.2f;

		IngameGrayScreenController grayScreen = scene.hud.grayScreenForUI;
		scene.unitManager.SetAnimPause(true);

		IngameUnitPieceController targetUnit = ownUnitGroup.firstForm[1];
		var uiUnitSub = scene.hud.UINeutralMenu.uiUnitGroup.GetUIUnit(targetUnit.StagePieceId);
		GameObject focusTargetObj = uiUnitSub.gameObject;
		GameObjectHelper.SetSortingOrderRecursively(focusTargetObj, sortingOrder: 2);
		grayScreen.FadeOutGray(fadeTime, uiUnitSub.transform, 0.5f);

		GameObject hand = UIFactory.CreateTutorialSwipeHand();
		hand.GetComponent<Animation>().Play("TutorialSwipeHand_UnitExchange");
		GameObjectHelper.SetLayerRecursively(hand, "Overlay");
		hand.transform.position = CameraHelper.ToOtherCameraWorldPoint(
			scene.uiCamera,
			OverlayManager.Instance.OverlayCamera,
			uiUnitSub.transform.position);


		// The whole step lasts exactly this one-second locked wait. Afterwards the hand is
		// destroyed with the deferred Destroy, not DestroyImmediate as in Ingame5210.
		InputManager.Instance.LockInput();
		yield return new WaitForSeconds(1.0f);
		InputManager.Instance.UnlockInput();

		grayScreen.FadeInGray(fadeTime, focusTargetObj.transform);
		GameObjectHelper.SetSortingOrderRecursively(focusTargetObj, sortingOrder: 0);
		scene.unitManager.SetAnimPause(false);
		UnityEngine.Object.Destroy(hand);
		// Leaves the attack button and the unit cards enabled after the step. Every card is set to
		// drag-only, so cards can be swapped but not tapped until _SkillFlow1 re-enables tapping.
		scene.hud.UINeutralMenu.attackBtnEnable.SetEnable(IngameHudController.UIButtonEnableController.EnEnableFlags.Tutorial, true);
		scene.hud.UINeutralMenu.uiUnitGroup.SetEnable(IngameHudController.UIButtonEnableController.EnEnableFlags.Tutorial, true);
		scene.hud.UINeutralMenu.uiUnitGroup.EachUIUnits((UIUnit2BaseController uiUnit)=> {
			uiUnit.isEnableDrag = true;
			uiUnit.isEnableTap = false;
		});
	}

	/// <summary>
	/// Refills every own unit's AP and then replays the battle sequence. Input stays locked from
	/// the first line until the scene's state machine reaches Battle_Ingame.
	/// </summary>
	private static IEnumerator _RecoverAp() {
		InputManager.Instance.LockInput();
		IngameSceneController scene = IngameSceneController.Instance;
		// The user's tutorialId is set to the step after 5620 before anything is shown.
		// _SkillFlow1 writes the same value.
		SingletonMonoBehaviour<UserManager>.Instance.User.tutorialId = TutorialStepMasterManager.Instance.GetNextStep(5620);
		IngameUnitGroup ownUnitGroup = scene.unitManager.ownUnitGroup;
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(3047);

		foreach (var unit in ownUnitGroup.units) {
			// Each unit recovers by its own ApMax, so a unit already at full AP gains nothing
			// beyond what RecoverAp allows.
			unit.RecoverAp(unit.ApMax);
		}
		
		// Adds a one-second delay, then an empty clip, then a wait clip pointing at the sequence
		// maker's last clip id. The empty clip must be pushed before the wait clip that refers
		// back to it.
		scene.sequenceMaker.AddDelaySec(1f);
		scene.PushClipEvent(IngameSequence.BaseClipEvent.CreateEmpty());
		scene.PushClipEvent(IngameSequence.BaseClipEvent.CreateWait(scene.sequenceMaker.lastClipId));

		// Hands the sequence routine to the scene and returns immediately. Completion is detected
		// by polling the state below, not by the routine itself.
		scene.ToWaitRoutine(scene.Routine_PlaySequence(IngameSceneController.State.Battle_Ingame));

		// If the sequence never brings the state to Battle_Ingame, this loop never ends and input
		// is never unlocked.
		while (scene.sm.StateId != IngameSceneController.State.Battle_Ingame) {
			yield return null;
		}

		InputManager.Instance.UnlockInput();
	}

	public static IObservable<Unit> RecoverAp() {
		return Observable.FromCoroutine(_RecoverAp);
	}

	/// <summary>
	/// Turns the lead unit toward something it can attack, then limits input to that unit's HUD
	/// card until the neutral menu deactivates.
	/// </summary>
	private static IEnumerator _SkillFlow1() {
		IngameSceneController scene = IngameSceneController.Instance;
		// The same next-step id as _RecoverAp is written here, so either step leaves tutorialId at
		// the step after 5620.
		SingletonMonoBehaviour<UserManager>.Instance.User.tutorialId = TutorialStepMasterManager.Instance.GetNextStep(5620);
		IngameUnitGroup ownUnitGroup = scene.unitManager.ownUnitGroup;
		IngameUnitPieceController targetUnit = ownUnitGroup.firstForm[0];


		// Tries up to four directions, starting at the current facing and turning with
		// RotateRight90 each time, and stops at the first one with at least one attackable target
		// for the selected skill's first function. If none of the four has a target, the facing
		// and the marker are left unchanged.
		Vector2I dir = targetUnit.GridDir;
		for (int i = 0; i < 4; i++) {
			var attackables = IngameAtkRangeHelper.GetAttackables(
				targetUnit,
				dir,
				targetUnit.SelectedSAct.FirstFunc);

			// 攻撃対象が存在した場合は向きを返る
			if (attackables.Count > 0) {
				targetUnit.GridDir = dir;
				ownUnitGroup.View.SyncDir();
				scene.AtkRangeMarker.ShowAtkRangeMarkerForPlayerUnitGroup();
				break;
			}

			// For example, a unit facing a direction with no target checks three more turned
			// directions. A target found on the fourth check still sets that fourth direction.
			dir = VectorHelper.RotateRight90(dir);
		}

		// 対象ユニットだけタップ可能
		var uiUnitSub = scene.hud.UINeutralMenu.uiUnitGroup.GetUIUnit(targetUnit.StagePieceId);
		// Only this card is tappable and not draggable. All cards get both back after the wait.
		uiUnitSub.isEnableTap = true;
		uiUnitSub.isEnableDrag = false;
		GameObject focusTargetObj = uiUnitSub.gameObject;
		GameObject hand = UIFactory.CreateTutorialTapHand();
		hand.transform.position = CameraHelper.ToOtherCameraWorldPoint(
			scene.uiCamera,
			OverlayManager.Instance.OverlayCamera,
			focusTargetObj.transform.position);
		hand.gameObject.SetLayerRecursively("Overlay");

		// レイヤー固定
		int oldLayer = focusTargetObj.layer;
		focusTargetObj.SetLayerRecursively("Tutorial");
		int layerMask = LayerMask.GetMask("Tutorial");
		InputManager.Instance.HackCamera(layerMask);

		bool isNeedWait = true;
		// Waits for the first DeactivateStream event only. First() then completes the
		// subscription, so later events do not affect this step.
		scene.hud.UINeutralMenu.DeactivateStream
		.First()
		.Subscribe(_ => isNeedWait = false);

		while (isNeedWait) {
			yield return null;
		}

		// Re-enables tap and drag on every card, overriding the drag-only setup left by
		// _UnitExchange3.
		scene.hud.UINeutralMenu.uiUnitGroup.EachUIUnits((UIUnit2BaseController uiUnit)=> {
			uiUnit.isEnableTap = true;
			uiUnit.isEnableDrag = true;
		});

		UnityEngine.Object.Destroy(hand);
		focusTargetObj.SetLayerRecursively(oldLayer);
		InputManager.Instance.UnhackCamera();
	}

	public static IObservable<Unit> SkillFlow1() {
		return Observable.FromCoroutine(_SkillFlow1);
	}


	public static IObservable<Unit> UnitExchange3() {
		return Observable.FromCoroutine(_UnitExchange3);
	}

	/// <summary>
	/// Wraps Routine_WaitScreenTap as an observable that completes once that wait ends.
	/// </summary>
	private static IObservable<Unit> Stream_ScreenTap() {
		return Observable.FromCoroutine(Routine_WaitScreenTap);
	}
}
