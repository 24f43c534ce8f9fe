/*
 * Builds the clip-event sequences for items that take effect on pickup and for triggered traps,
 * and holds the coroutines that take a clip event and play it: trap animations, unit entrance and
 * exit fades, pause dimming, dress and element changes, attack-range previews, summons, combo and
 * score effects, theater stories and waits on observables. The UnitLogic methods change game state
 * at once (fire counts, stage removal, dead ids) and queue clips through PushClipEvent,
 * AddClipEvent and sequenceMaker, with a pause clip before the effects and an unpause clip after
 * them. The Routine methods cast the BaseClipEvent to the clip type they expect, look up pieces by
 * stage id through unitManager, and yield until their animation or fade is done.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;


/// <summary>
/// インゲームのシーンコントローラで、局所的で細かい動作を扱う
/// </summary>
public partial class IngameSceneController : SceneController
{
	#region 内部処理



	#region IUnitLogicDeque用

	/// <summary>
	/// Resolves an item that takes effect on pickup. Between a pause clip and an unpause clip it
	/// logs the pickup, queues the treasure clip with an empty value diff, adds delays, and then
	/// runs the item's unit functions if it has any.
	/// </summary>
	void UnitLogic_InstantItem(IngameTreasurePieceController piece, ItemMasterModel item)
	{
		PushClipEvent(IngameSequence.BaseClipEvent.CreatePause());

		sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15066), item.RichNameForLog), IngameSequence.LogItem.Tag.ItemGet);

		AddClipEvent(IngameSequence.BaseClipEvent.CreateTreasure(piece.StagePieceId, item.id, new IngameSequence.ValueDiffI()));

		// A boxed item waits 0.75 s and then the common 0.25 s, so 1.0 s in total; a loose item
		// waits 0.25 s.
		if (piece.isInbox == true) sequenceMaker.AddDelaySec(0.75f);	// ガチャ演出用
		sequenceMaker.AddDelaySec(0.25f);

		var func = item.UnitFunc;
		if (func != null)
		{
			// The factory builds a tree of functions for the piece and AllFuncs flattens it. Only
			// entries whose IsHitLastFunc is true run DoAction, so an item with a null UnitFunc
			// shows the pickup and nothing more.
			var funcRoot = IngameUnitFunc.UnitFuncFactory.Create(piece, func);
			var clips = funcRoot.AllFuncs();
			foreach (var clip in clips)
			{
				if (clip.IsHitLastFunc)
				{
					clip.DoAction();
				}
			}
		}

		PushClipEvent(IngameSequence.BaseClipEvent.CreateUnpause());
	}

	/// <summary>
	/// Resolves a trap that a unit steps on. It returns before queuing anything unless the trap has
	/// a ride action whose AtkRangeMask is exactly 1; UnitLogic_TrapForEnemy handles mask 2 with
	/// the same flow. A mask of 3 passes neither check.
	/// </summary>
	void UnitLogic_Trap(IngamePieceController piece)
	{
		var trap = (IngameTrapPieceController)piece;

		// 行動しない罠はスキップ
		if (trap.Trap.HasRideAct == false) return;
		if (trap.Trap.UnitAction.AtkRangeMask != 1) return;	// 罠を踏むと発動する効果でなければスキップ

		// The wait clip holds playback until the clip last added by sequenceMaker is done, and the
		// pause clip is queued before the wakeup. The wakeup is flagged fast when stealth is
		// disabled on the trap.
		PushClipEvent(IngameSequence.BaseClipEvent.CreateWait(sequenceMaker.lastClipId));
		PushClipEvent(IngameSequence.BaseClipEvent.CreatePause());
		PushClipEvent(IngameSequence.BaseClipEvent.CreateTrapWakeup(trap.StagePieceId, trap.IsEnableStealth == false));

		// Item-type traps reuse the pickup text with no log tag; other traps get the trap-fire
		// text tagged TrapFire.
		if (trap.IsItem == true)
		{
			sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15066), trap.RichName));
		}
		else
		{
			sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15060), trap.RichName), IngameSequence.LogItem.Tag.TrapFire);	// 罠発動ログを出したい
		}

		// Theater stories triggered by trap fire are filtered to those whose triggerPrm1 equals
		// this trap's TrapId.
		UnitLogicTheaterStory(TheaterStoryTriggerType.IngameTrapFire, story => { var trapId = story.triggerPrm1; return trap.TrapId == trapId; });

		trap.FiredCount++;
		trap.OnFireCount++;

		PushClipEvent(IngameSequence.BaseClipEvent.CreateTrapFire(trap.StagePieceId));
		var func = trap.Trap.UnitAction;
		var funcRoot = IngameUnitFunc.UnitFuncFactory.Create(trap, func);
		var clips = funcRoot.AllFuncs();
		foreach (var clip in clips)
		{
			if (clip.IsHitLastFunc)
			{
				clip.DoAction();
			}
		}

		// A one-shot trap leaves the stage in logic right away, and its id goes into deadPieceIds,
		// which asserts if the id is already there. Its view is taken down later, when the TrapEnd
		// clip plays.
		if (trap.Trap.IsOneShot == true)
		{
			stage.RemovePiece(trap);
			rule.deadPieceIds.AddIfUnexistsWithAssert(trap.StagePieceId);

			PushClipEvent(IngameSequence.BaseClipEvent.CreateTrapEnd(trap.StagePieceId));
			sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15061), trap.RichName));

		}
		else
		{
			// A reusable panel trap gets a function clip that calls TrapActive on its view when
			// played; any other reusable trap goes back to standby through its own clip.
			if (trap.IsPanel == true)
			{
				PushClipEvent(IngameSequence.BaseClipEvent.CreateFunc(() => trap.TrapView.TrapActive()));
			}
			else
			{
				PushClipEvent(IngameSequence.BaseClipEvent.CreateTrapStandby(trap.StagePieceId));
			}
		}

		PushClipEvent(IngameSequence.BaseClipEvent.CreateUnpause());
	}

	/// <summary>
	/// Same flow as UnitLogic_Trap, but for ride actions with AtkRangeMask 2. It always writes the
	/// trap-fire log and does not check theater story triggers.
	/// </summary>
	void UnitLogic_TrapForEnemy(IngamePieceController piece)
	{
		var trap = (IngameTrapPieceController)piece;

		// 行動しない罠はスキップ
		if (trap.Trap.HasRideAct == false) return;
		if (trap.Trap.UnitAction.AtkRangeMask != 2) return;	// 敵が入ると発動する効果でなければスキップ

		PushClipEvent(IngameSequence.BaseClipEvent.CreateWait(sequenceMaker.lastClipId));
		PushClipEvent(IngameSequence.BaseClipEvent.CreatePause());
		PushClipEvent(IngameSequence.BaseClipEvent.CreateTrapWakeup(trap.StagePieceId, trap.IsEnableStealth == false));
		sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15060), trap.RichName), IngameSequence.LogItem.Tag.TrapFire);	// 罠発動ログを出したい

		trap.FiredCount++;
		trap.OnFireCount++;

		PushClipEvent(IngameSequence.BaseClipEvent.CreateTrapFire(trap.StagePieceId));
		var func = trap.Trap.UnitAction;
		var funcRoot = IngameUnitFunc.UnitFuncFactory.Create(trap, func);
		var clips = funcRoot.AllFuncs();
		foreach (var clip in clips)
		{
			if (clip.IsHitLastFunc)
			{
				clip.DoAction();
			}
		}

		if (trap.Trap.IsOneShot == true)
		{
			stage.RemovePiece(trap);
			rule.deadPieceIds.AddIfUnexistsWithAssert(trap.StagePieceId);

			PushClipEvent(IngameSequence.BaseClipEvent.CreateTrapEnd(trap.StagePieceId));
			sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15061), trap.RichName));
		}
		else
		{
			if (trap.IsPanel == true)
			{
				PushClipEvent(IngameSequence.BaseClipEvent.CreateFunc(() => trap.TrapView.TrapActive()));
			}
			else
			{
				PushClipEvent(IngameSequence.BaseClipEvent.CreateTrapStandby(trap.StagePieceId));
			}
		}

		PushClipEvent(IngameSequence.BaseClipEvent.CreateUnpause());
	}

	void UnitLogic_Obstacle(IngamePieceController piece)
	{
        var obstacle = (IngameObstaclePieceController)piece;

        if (obstacle.Hp > 0) return;

    }

    #endregion

    #region EventClip

    #region 罠

    /// <summary>
    /// Reveals a trap. It sets the TrapStealth render flag, resets the body sprite to opaque white,
    /// brings the camera closer if needed, plays a sound and starts the wakeup animation, then
    /// yields each frame until the trap view is no longer busy.
    /// </summary>
    IEnumerator Routine_TrapWakeup(IngameSequence.BaseClipEvent baseClip)
	{
		var clip = (IngameSequence.BaseClipEvent.TrapWakeup)baseClip;

		var trap = unitManager.GetPiece<IngameTrapPieceController>(clip.srcStageUnitId);
		trap.SetRenderFlag(IngamePieceRenderFlags.TrapStealth, true);
		trap.TrapView.bodySprite.color = new Color(1, 1, 1, 1);
		FocusPieceIfFar(trap, viewAreaRatio: 1.5f);		// 罠に寄る
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(3017);
		trap.TrapView.TrapWakeup(clip.isFastWakeup);

		while (trap.TrapView.IsBusy == true) yield return null;
	}

	/// <summary>
	/// The fire, end and standby routines follow one pattern: start the view animation, then yield
	/// each frame until TrapView.IsBusy turns false. The end routine sets IsNeedFree only after its
	/// animation has finished.
	/// </summary>
	IEnumerator Routine_TrapFire(IngameSequence.BaseClipEvent baseClip)
	{
		var clip = (IngameSequence.BaseClipEvent.SoloUnit)baseClip;

		var trap = unitManager.GetPiece<IngameTrapPieceController>(clip.srcStageUnitId);

		trap.TrapView.TrapAttack();

		while (trap.TrapView.IsBusy == true) yield return null;
	}

	IEnumerator Routine_TrapEnd(IngameSequence.BaseClipEvent baseClip)
	{
		var clip = (IngameSequence.BaseClipEvent.SoloUnit)baseClip;

		var trap = unitManager.GetPiece<IngameTrapPieceController>(clip.srcStageUnitId);

		trap.TrapView.TrapEnd();	// 時間がかかるかもしれない

		while (trap.TrapView.IsBusy == true) yield return null;

		trap.IsNeedFree = true;
	}

	IEnumerator Routine_TrapStandby(IngameSequence.BaseClipEvent baseClip)
	{
		var clip = (IngameSequence.BaseClipEvent.SoloUnit)baseClip;

		var trap = unitManager.GetPiece<IngameTrapPieceController>(clip.srcStageUnitId);

		trap.TrapView.TrapStandby();

		while (trap.TrapView.IsBusy == true) yield return null;
	}

	#endregion

	#region 演出制御用
	/// <summary>
	/// Plays a unit's entrance. A leader gets effect 91 and a 0.3 s wait, other units effect 92 and
	/// 0.1 s. A sphear_bomb effect is then attached to the body, and after another 0.3 s body color
	/// layer 0 and the shadow fade from the base color toward white over the frames for time.
	/// </summary>
	IEnumerator Routine_UnitGameStart(int stagePieceId, float time)
	{
		var unit = unitManager.GetUnit(stagePieceId);

		int effectId = 0;
		float waitTime = 0.0f;
		if (unit.IsGroupLeader == true) {
			effectId = 91;	// リーダー演出
			waitTime = 0.3f;
		} else {
			effectId = 92;	// 非リーダー演出
			waitTime = 0.1f;
		}

		var effect = worldEffectManager.CreateWorldEffect(effectId, (int)IngameRenderOrder.Effect);
		this.PutToWorld(effect.transform);
		effect.transform.position = unit.BodyObj.transform.position + Vector3.forward * 300;

		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(3105);

		yield return new WaitForSeconds(waitTime);

		var effectOrig = GameObjectHelper.GetPrefab("Effects/sphear_bomb");
		var effectObj = GameObjectHelper.Instantiate(effectOrig);
		IngameHelper.SetLayerParams2(effectObj, "Ingame", "Ingame", (int)IngameRenderOrder.Effect);
		effectObj.transform.parent = unit.BodyObj.transform;
		effectObj.transform.localPosition = Vector3.zero;
		effectObj.gameObject.SetActive(true);

		yield return new WaitForSeconds(0.3f);

		// t is frameI / frame, so the last step reaches (frame - 1) / frame. With 10 frames the
		// color stops 90% of the way to white; with 0 frames the colors are left unchanged.
		int frame = IngameHelper.SecToFxFrame(time);
		var endColor = new Color32(255, 255, 255, 255);
		for (int frameI = 0; frameI < frame; frameI++)
		{
			var unitColor = unit.UnitBody.BodyColor;
			var color = Color32.Lerp(unitColor.BaseColor, endColor, (frameI / (float)frame));
			unitColor.SetColor(0, color);
			unit.UnitBody.shadow.color = color;

			yield return null;
		}
	}

	/// <summary>
	/// Plays a unit's exit. A sound and a sphear_bomb effect play at the body while body layer 0
	/// and the shadow fade alpha from 255 to 0 over time. Then effect 93 for a leader, or 94
	/// otherwise, is placed at the body position in the OverViewEffect order.
	/// </summary>
	IEnumerator Routine_UnitGameClear(int stagePieceId, float time)
	{
		var unit = unitManager.GetUnit(stagePieceId);

		var effectOrig = GameObjectHelper.GetPrefab("Effects/sphear_bomb");
		var effectObj = GameObjectHelper.Instantiate(effectOrig);
		IngameHelper.SetLayerParams2(effectObj, "Ingame", "Ingame", (int)IngameRenderOrder.Effect);
		effectObj.transform.parent = unit.BodyObj.transform;
		effectObj.transform.localPosition = Vector3.zero;
		effectObj.gameObject.SetActive(true);

		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(3111);		

		int frame = IngameHelper.SecToFxFrame(time);
		var startColor = new Color32(255, 255, 255, 255);
		var endColor = new Color32(255, 255, 255, 0);
		for (int frameI = 0; frameI < frame; frameI++)
		{
			var color = Color32.Lerp(startColor, endColor, (frameI / (float)frame));
			var unitColor = unit.UnitBody.BodyColor;
			unitColor.SetColor(0, color);
			unit.UnitBody.shadow.color = color;

			yield return null;
		}

		// The loop stops one step short of the end color, so with 10 frames about a tenth of full
		// alpha would remain; the final color is therefore set here.
		unit.UnitBody.BodyColor.SetColor(0, endColor);	//ちゃんと消しとく
		unit.UnitBody.shadow.color = endColor;

		int effectId = 0;
		if (unit.IsGroupLeader == true) {
			effectId = 93;	// リーダー演出
		} else {
			effectId = 94;	// 非リーダー演出
		}
		var effect = worldEffectManager.CreateWorldEffect(effectId, (int)IngameRenderOrder.OverViewEffect);
		this.PutToWorld(effect.transform);
		effect.transform.position = unit.BodyObj.transform.position;
	}

	/// <summary>
	/// Sets IsIdleStop and IsEnableDarkColor on every unit from GetUnits and finishes in the same
	/// step. Routine_Unpause clears both, so the two must come in pairs or units stay stopped and
	/// dark.
	/// </summary>
	IEnumerator Routine_Pause(IngameSequence.BaseClipEvent baseClip)
	{
		var units = unitManager.GetUnits();
		foreach(var unit in units)
		{
			unit.UnitBody.IsIdleStop = true;
			unit.UnitBody.IsEnableDarkColor = true;
		}
		yield break;
	}

	IEnumerator Routine_Unpause(IngameSequence.BaseClipEvent baseClip)
	{
		var units = unitManager.GetUnits();
		foreach (var unit in units)
		{
			unit.UnitBody.IsIdleStop = false;
			unit.UnitBody.IsEnableDarkColor = false;
		}
		yield break;
	}

	/// <summary>
	/// A darkened piece returns to its default sorting order, and a piece taken out of the dark is
	/// drawn at its focus order. A missing piece or view is ignored.
	/// </summary>
	IEnumerator Routine_EnableDark(IngameSequence.BaseClipEvent baseClip)
	{
		var clip = (IngameSequence.BaseClipEvent.EnableDark)baseClip;

		var piece = unitManager.GetPiece(clip.srcStageUnitId);
		if (piece != null && piece.PieceView != null)
		{
			piece.PieceView.IsEnableDarkColor = clip.isEnableDark;
			if (clip.isEnableDark == true)
			{
				piece.PieceView.SortingOrder = piece.PieceView.defaultSortingOrder;
			}
			else
			{
				piece.PieceView.SortingOrder = piece.PieceView.focusSortingOrder;
			}
		}
		yield break;
	}

	/// <summary>
	/// Shows a text sprite over a unit only when spriteName is non-empty and the dress_text_effect
	/// prefab loads. The effect is parented to the unit body at local z 90 and turned 90 degrees
	/// about X.
	/// </summary>
	IEnumerator Routine_UnitPopupText(IngameSequence.BaseClipEvent baseClip)
	{
		var clip = (IngameSequence.BaseClipEvent.UnitPopupText)baseClip;
		var targetUnit = unitManager.GetUnit(clip.srcStageUnitId);

		string spriteName = clip.spriteName;
		if (string.IsNullOrEmpty(spriteName) == false)
		{
			var textEffectPrefab = GameObjectHelper.GetPrefab("Effects/dress_text_effect");
			if (textEffectPrefab != null)
			{
				var textEffect = GameObjectHelper.Instantiate(textEffectPrefab);
				IngameHelper.SetLayerParams2(textEffect, "Ingame", "Ingame", (int)IngameRenderOrder.OverViewEffect);

				var animBase = textEffect.GetComponentWithAssert<AnimationBaseController>();
				var effectSprite = textEffect.GetComponent<tk2dSprite>();
				effectSprite.SetSprite(spriteName);

				textEffect.transform.parent = targetUnit.BodyObj.transform;
				textEffect.transform.localPosition = new Vector3(0, 0, 90);
				textEffect.transform.localRotation = Quaternion.Euler(90, 0, 0);

				// The loop waits until the animation's WhenDownhill callback fires, or until the
				// effect object is destroyed, which Unity's null comparison reports. The callback
				// is then cleared.
				bool isNeedWait = true;
				animBase.WhenDownhill = () =>
				{
					isNeedWait = false;
				};

				while (textEffect != null && isNeedWait == true) yield return null;

				animBase.WhenDownhill = null;
			}
		}
	}

	/// <summary>
	/// Removes a dress's visuals. It returns if the unit is missing or dead, otherwise it stops the
	/// dress loop effect and refreshes the body dress icon, passing the group's dresser only when
	/// the unit is the group leader.
	/// </summary>
	IEnumerator Routine_RemoveDress(IngameSequence.BaseClipEvent baseClip)
	{
		var clip = (IngameSequence.BaseClipEvent.RemoveDress)baseClip;
		var targetUnit = unitManager.GetUnit(clip.srcStageUnitId);
		bool isGroupDress = IngameUnitFunc.Dress.IsGroupDress(clip.dressType);
		var uiUnit = this.hud.UINeutralMenu.uiUnitGroup.GetUIUnit(clip.srcStageUnitId);

		if (targetUnit == null || targetUnit.IsDead == true) yield break;

		targetUnit.UnitBody.StopDressLoopEffect(clip.dressType);
		targetUnit.UnitBody.dressIcon.RefleshDress(targetUnit.Dresser, !targetUnit.IsGroupLeader ? null : targetUnit.Group.Dresser);

		if (targetUnit.IsPlayerSide == true)
		{
			// For a player-side unit, a group dress refreshes the HUD icon of every group member,
			// looking up uiUnit again for each one; a personal dress refreshes only the target's
			// icon.
			if (isGroupDress == true)
			{
				foreach (var member in targetUnit.GroupMembers)
				{
					uiUnit = this.hud.UINeutralMenu.uiUnitGroup.GetUIUnit(member.StagePieceId);
					uiUnit.RefleshDisplayDressIcon(member, false);
				}
			}
			else
			{
				uiUnit.RefleshDisplayDressIcon(targetUnit, false);
			}
		}
	}

	/// <summary>
	/// Recolors a unit after an element change, but only if the piece is a unit holding dress 4014.
	/// It fires the ELEM_CHANGE effect, enables the TMP color layer and blends from the base color
	/// to the element color over 0.2 s of frames.
	/// </summary>
	IEnumerator Routine_ChangeUnitElem(IngameSequence.BaseClipEvent _clip)
	{
		var clip = (IngameSequence.BaseClipEvent.ChangeElem)_clip;

		var piece = unitManager.GetPiece(clip.srcStageUnitId);
		if (piece.AsUnit == null) yield break;

		if (piece.Dresser.HasDress(4014) == false) yield break;

		FireUnitEffect(clip.srcStageUnitId, (int)IngameUnitFunc.Dress.DressTypes.ELEM_CHANGE);

		var view = piece.AsUnit.UnitBody;

		var frame = IngameHelper.SecToFxFrame(0.2f);
		var color1 = view.BodyColor.BaseColor;
		var color2 = view.GetUnitColorByChangeElem(clip.elemTypeId);

		view.BodyColor.SetEnable((int)UnitColorController.LayerType.TMP, true);

		for (int frameI = 0; frameI < frame; frameI++)
		{
			var color = Color32.Lerp(color1, color2, (frameI / (float)frame));
			view.BodyColor.SetColor((int)UnitColorController.LayerType.TMP, color);
			yield return null;
		}
		// The loop ends one step short of color2, so the exact target is set after it; the TMP
		// layer stays enabled afterwards.
		view.BodyColor.SetColor((int)UnitColorController.LayerType.TMP, color2);

	}

	/// <summary>
	/// Previews an attack-range change for a unit holding dress 5002. The camera zooms to take in
	/// the farthest cell of both ranges, then the current range flashes, then the dummy range.
	/// </summary>
	IEnumerator Routine_ChangeUnitAtkRange(IngameSequence.BaseClipEvent _clip)
	{
		var clip = (IngameSequence.BaseClipEvent.ChangeAtkRange)_clip;
		var unit = unitManager.GetUnit(clip.srcStageUnitId);
		if (unit == null) yield break;
		if (unit.Dresser.HasDress(5002) == false) yield break;

		var targetType = clip.targetType;
		var dummyFunc = SingletonMonoBehaviour<UnitManager>.Instance.UnitFuncMasters.GetOrNullWithAssert(clip.dummyFuncId);

		var funcCells = new List<Vector2I>();

		if (dummyFunc != null)
		{
			foreach (var cell in dummyFunc.AtkRange.GetCells(clip.targetRect, clip.targetDir))
			{
				funcCells.Add(cell.Pos);
			}
		}

		// The default instance is always replaced: targetType 2 takes the skill action's first
		// function, and 1 or any other value takes the normal action's.
		UnitFuncMasterModel srcFuncMaster = new UnitFuncMasterModel();

		switch (targetType)
		{
			case 1:	//通常
				srcFuncMaster = unit.SelectedNAct.FirstFunc;
				break;

			case 2:	//スキル
				srcFuncMaster = unit.SelectedSAct.FirstFunc;
				break;

			default:
				srcFuncMaster = unit.SelectedNAct.FirstFunc;
				break;
		}

		foreach (var cell in srcFuncMaster.AtkRange.GetCells(clip.targetRect, clip.targetDir))
		{
			funcCells.Add(cell.Pos);
		}

		// Sorted in descending order of VectorHelper.GetAbsMax of each cell's offset from
		// unit.GridPos, so funcCells[0] is the farthest cell.
		funcCells.Sort((a, b) =>
		{
			int absA = VectorHelper.GetAbsMax(a - unit.GridPos);
			int absB = VectorHelper.GetAbsMax(b - unit.GridPos);
			return absB - absA;
		});

		var mostFarPos = funcCells[0];
		RectI rect = new RectI();
		rect.position = mostFarPos;
		rect.size = new Vector2I(1, 1);
		// The zoom factor comes from the unit's grid rect and a 1x1 rect at that farthest cell,
		// and the camera moves toward it at speed 1/4.
		float zoomFactor = IngameWorldCameraController.GetSaleFactor(unit.GridRect, rect);

		worldCamera.speed = 1.0f / 4.0f;
		worldCamera.targetZoomFactor = zoomFactor;

		// The steps are separated by yielding frame counts from SecToFxFrame. First the markers
		// are cleared and 0.3 s passes; then a sound plays, the current range flashes and 0.6 s
		// passes; last the dummy range flashes with the flag set and 0.5 s passes.
		AtkRangeMarker.AtkRangeClear();
		yield return IngameHelper.SecToFxFrame(0.3f);
		
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(3129);

		AtkRangeMarker.ShowFlashAtkRangeMarker(unit, srcFuncMaster, false);
		yield return IngameHelper.SecToFxFrame(0.6f);
		AtkRangeMarker.ShowFlashAtkRangeMarker(unit, dummyFunc, true);
		yield return IngameHelper.SecToFxFrame(0.5f);
	}

	/// <summary>
	/// Plays a summon. A circle effect grows on the unit and a smoke effect appears, then the body
	/// and shadow fade in from transparent. The smoke stops emitting and the circle shrinks away,
	/// and both effects are destroyed at the end.
	/// </summary>
	IEnumerator Routine_SummonUnit(IngameSequence.BaseClipEvent baseEvt)
	{
		var evt = (IngameSequence.BaseClipEvent.SoloUnit)baseEvt;
		var targetUnit = unitManager.GetUnit(evt.srcStageUnitId);
		var targetView = targetUnit.UnitBody;
		var targetShadow = targetView.shadow;
		// A unit whose grid size exceeds 1 by VectorHelper.GetAbsMax counts as big; it gets a
		// circle scaled to 2 and the second smoke prefab.
		var isBigPiece = (VectorHelper.GetAbsMax(targetUnit.GridSize) > 1);

		var circleEffectPrefab = GameObjectHelper.GetPrefab("Effects/effect_samon_start_01");
		var circleEffect = GameObjectHelper.Instantiate(circleEffectPrefab);
		var circleEffectFrame = IngameHelper.SecToFxFrame(0.2f);
		IngameHelper.SetLayerParams2(circleEffect, "Ingame", "Ingame", (int)IngameRenderOrder.ShootingEffect);
		circleEffect.transform.parent = targetUnit.BodyObj.transform;
		circleEffect.transform.localPosition = Vector3.zero;
		circleEffect.transform.localScale = Vector3.zero;
		circleEffect.gameObject.SetActive(true);
		var endScale = (isBigPiece == false) ? Vector3.one : new Vector3(2.0f, 2.0f, 2.0f);
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(3093);
		for (int frameI = 0; frameI < circleEffectFrame; frameI++)
		{
			circleEffect.transform.localScale = Vector3.Lerp(Vector3.zero, endScale, (frameI / (float)circleEffectFrame));
			yield return null;
		}

		yield return IngameHelper.SecToFxFrame(0.1f);

		var effectName = (isBigPiece == false) ? "Effects/effect_samon_smoke_01" : "Effects/effect_samon_smoke_02";
		var smokeEffectPrefab = GameObjectHelper.GetPrefab(effectName);
		var smokeEffect = GameObjectHelper.Instantiate(smokeEffectPrefab);
		IngameHelper.SetLayerParams2(smokeEffect, "Ingame", "Ingame", (int)IngameRenderOrder.Effect);
		smokeEffect.transform.parent = targetUnit.BodyObj.transform;
		smokeEffect.transform.position = targetView.HomePos;
		smokeEffect.transform.localScale = Vector3.zero;
		smokeEffect.gameObject.SetActive(true);
		
		yield return IngameHelper.SecToFxFrame(0.4f);

		var startColor = new Color32(255, 255, 255, 0);
		var endColor = targetView.BodyColor.BaseColor;
		targetView.BodyColor.SetEnable((int)UnitColorController.LayerType.EFF_2, true);
		targetView.BodyColor.SetColor((int)UnitColorController.LayerType.EFF_2, startColor);
		targetShadow.color = startColor;
		// Body animation is off during the fade and turned back on at the end. The Spawned render
		// flag is set before the first fade frame, while the EFF_2 layer is already transparent.
		targetView.IsAnime = false;
		targetUnit.SetRenderFlag(IngamePieceRenderFlags.Spawned, true);

		// Unlike the other fades, this loop runs up to i == iMax, so t reaches 1 and ends exactly
		// on the base color; with iMax 10 it runs 11 frames.
		for (int i = 0, iMax = IngameHelper.SecToFxFrame(0.4f); i <= iMax; i++)
		{
			float t = (i / (float)iMax);
			var color = Color32.Lerp(startColor, endColor, t);
			targetView.BodyColor.SetColor((int)UnitColorController.LayerType.EFF_2, color);
			targetShadow.color = color;
			yield return null;
		}

		// Emission is stopped rather than the object destroyed, so particles already emitted keep
		// playing through the next 0.5 s.
		var pses = smokeEffect.gameObject.GetComponentsInChildren<ParticleSystem>();
		foreach (var ps in pses)
		{
			ps.enableEmission = false;
		}

		yield return IngameHelper.SecToFxFrame(0.5f);

		circleEffectFrame = IngameHelper.SecToFxFrame(0.2f);
		// Shrinks from the scale actually reached, which is one step short of endScale after the
		// growth loop.
		var startScale = circleEffect.transform.localScale;
		for (int frameI = 0; frameI < circleEffectFrame; frameI++)
		{
			circleEffect.transform.localScale = Vector3.Lerp(startScale, Vector3.zero, (frameI / (float)circleEffectFrame));
			yield return null;
		}

		targetView.IsAnime = true;
		GameObject.Destroy(circleEffect);
		GameObject.Destroy(smokeEffect);
	}

	#endregion

	#region IUnitLogicDeque用

	/// <summary>
	/// An after value of 0 fixes the HUD combo, 2 or more shows the new count, and 1 leaves the
	/// display unchanged.
	/// </summary>
	IEnumerator Routine_Combo(IngameSequence.BaseClipEvent _clip)
	{
		var clip = (IngameSequence.BaseClipEvent.Combo)_clip;

		if (clip.comboDiff.after == 0)
		{
			hud.combo.Fix();
		}
		else if (clip.comboDiff.after >= 2)
		{
			hud.combo.SetValue(clip.comboDiff.after);
		}

		yield break;
	}

	IEnumerator Routine_AddComboEffect(IngameSequence.BaseClipEvent _clip)
	{
		var clip = (IngameSequence.BaseClipEvent.ComboEffect)_clip;

		hud.scoreEffectController.AddComboCountEffect(clip.comboCount);

		yield break;
	}

	/// <summary>
	/// Overkill takes precedence over chain; a chain count of 0 or less shows nothing.
	/// </summary>
	IEnumerator Routine_ScoreBonusEffect(IngameSequence.BaseClipEvent _clip)
	{
		var clip = (IngameSequence.BaseClipEvent.ScoreBonusEffect)_clip;

		if (clip.isOverkill == true)
		{
			hud.scoreEffectController.AddOverKillBonusEffect();
		}
		else if (clip.isChain == true)
		{
			if (clip.chainCount <= 0)
			{
				yield break;
			}
			hud.scoreEffectController.AddChainBonusEffect(clip.chainCount);
		}

		yield break;
	}

	/// <summary>
	/// Runs the player's theater story routine inline and passes on each value it yields, so the
	/// story's waits apply to this clip.
	/// </summary>
	IEnumerator Routine_TheaterStory(IngameSequence.BaseClipEvent _clip)
	{
		var clip = (IngameSequence.BaseClipEvent.TheaterStory)_clip;

		var plStory = SingletonMonoBehaviour<UserManager>.Instance.User.GetTheaterStory(clip.storyId);
		var routine = plStory.Routine_PlayTheaterStory();
		while (routine.MoveNext()) yield return routine.Current;
	}

	#endregion

	#region 紐付け待機

	/// <summary>
	/// Waits until the clip's observable completes; the values it emits are ignored.
	/// </summary>
	IEnumerator Routine_Observable(IngameSequence.BaseClipEvent _clip)
	{
		var clip = (IngameSequence.BaseClipEvent.Observable)_clip;

		bool isNeedWait = true;
		clip.observable.Subscribe(_ => { }, () => isNeedWait = false);
		while (isNeedWait == true)
		{
			yield return null;
		}
	}

	#endregion



	#endregion

	#endregion
}
