/*
 * Turns unit moves, forward skills, normal attacks, counterattacks and escapes into game-state
 * changes, and queues the matching playback clips on sequenceMaker. The game logic runs at once,
 * while the view is described by clips that play later. PushClipEvent and AddClipEvent both attach
 * a lazily built routine to each clip, and PushClipEvent also inserts a wait when the kind of
 * action changes. The attack and skill methods share rule.playerAttackedIds: each one clears it
 * before running its functions, reads it for score, chain and AP, then resets the attacked units'
 * damage info and clears it again. Spawn checks move sleeping enemies to Standby by player
 * distance or by turns spent in the current room.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using Defs;

public partial class IngameSceneController : SceneController
{
	// --------------------------------------------
	// メソッド

	public void PopClipEvent()
	{
		sequenceMaker.PopClip();
	}

	public void PushClipEvent()
	{
		PushClipEvent(IngameSequence.BaseClipEvent.CreateEmpty());
	}

	/// <summary>
	/// Classifies the event into an action group by its id, inserting a wait before it when the
	/// group differs from the last one. For example, a move followed by a move adds no wait, but a
	/// move followed by a player skill adds one. Ids outside the listed cases map to None, leave
	/// lastActionGroups unchanged and never add a wait.
	/// </summary>
	public void PushClipEvent(IngameSequence.BaseClipEvent baseEvt)
	{
		UnitActionGroups nowActionGroup = UnitActionGroups.None;

		switch (baseEvt.id)
		{
		// unit_move
		case 3:
			nowActionGroup = UnitActionGroups.Move;
			break;
		// unit_skill
		case 4:
		case 24:
		case 25:
		case 40:
			// The skill cases cast to SoloUnit, so an event with one of these ids must be of that
			// type, or the cast throws.
			var evt = (IngameSequence.BaseClipEvent.SoloUnit)baseEvt;
			var unit = unitManager.GetPiece(evt.srcStageUnitId);
			if (unit.SideId == 1)
			{
				nowActionGroup = UnitActionGroups.OwnAction;
			} else
			{
				nowActionGroup = UnitActionGroups.EnemyAction;
			}
			break;
		// warp
		case 15:
			nowActionGroup = UnitActionGroups.Warp;
			break;
		}

		// 前回と違う場合、ウエイトを入れる
		if (nowActionGroup != UnitActionGroups.None && nowActionGroup != this.lastActionGroups)
		{
			// The wait goes in before baseEvt is pushed, so playback finishes the previous group
			// first. The recursive call adds no further wait as long as the wait event's id is
			// none of the cases above.
			PushClipEvent(IngameSequence.BaseClipEvent.CreateWait(sequenceMaker.lastClipId));
			this.lastActionGroups = nowActionGroup;
		}

		// クリップイベントがプッシュされた時、取得ルーチンの生成方法を登録する.
		// プッシュ時点では取得ルーチンを生成するか決められないため、
		// 取得の直前に生成されるようにしている.
		baseEvt.getRoutine = () => GetRoutineByUnitAction(baseEvt);

		sequenceMaker.PushClip(baseEvt);
	}

	public void AddClipEvent(IngameSequence.BaseClipEvent clipEvent)
	{
		// The routine is built only when it is fetched, as in PushClipEvent, but no action-group
		// wait is inserted here.
		clipEvent.getRoutine = () => GetRoutineByUnitAction(clipEvent);

		sequenceMaker.AddClip(clipEvent);
	}
	
	/// <summary>
    /// ユニットの前進を試みる.
    /// </summary>
	public bool TryUnitLogicMoveForward(IngameUnitPieceController unit)
	{
        // 移動権がある
        if (unit.Group.CanMove == false)
        {
            return false;
        }

        // 移動可能か
		if (stage.CanForwardTo(unit, unit.GridDir) == false)
		{
			return false;
		}

		// Both checks must pass before any state changes; on false nothing is moved and no clip is
		// queued.
		UnitLogicMoveForward(unit);
		return true;
	}

	/// <summary>
    /// モデルの移動ロジック.
    /// </summary>
	public void UnitLogicMoveForward(IngameUnitPieceController unit)
	{
		unit.LastSelectedActionType = UnitFuncConst.ActionType.Move;

		// Target cell is the rect's position plus one step along GridDir, e.g. position (4,7) with
		// direction (1,0) gives (5,7).
		var localDir = unit.GridDir;

		RectI rect = unit.GridRect;
		rect.position = rect.position + localDir;

		var pos = rect.position;

		stage.MoveUnit(unit, pos);

		// 同じユニットの移動が続く場合は、前の移動を待つクリップを登録しておく.
		var lastClip = sequenceMaker.lastClip;
		// Only when the last clip is a move of this same unit is a wait added, so consecutive
		// steps of one unit play one after another rather than merging.
		if (lastClip != null)
		{
			var lastMoveEvt = lastClip.clipEvent as IngameSequence.BaseClipEvent.Move;
			if (lastMoveEvt != null)
			{
				if (lastMoveEvt.srcStageUnitId == unit.StagePieceId)
				{
					AddClipEvent(IngameSequence.BaseClipEvent.CreateWait(sequenceMaker.lastClipId));
				}
			}
		}

        // 通常移動処理
		AddClipEvent(IngameSequence.BaseClipEvent.CreateMove(0f, unit.StagePieceId, unit.GridRect.position));

		// 現在・移動先・その先の部屋を取得

		var crntRoom = stage.GetRoomOrNullById(unit.CurStageRoomId);
		var nextRoom = stage.roomSheet.GetOr(unit.GridPos, null);
		var nextNextRoom = stage.roomSheet.GetOr(unit.GridPos + unit.GridDir, null);

		// A cell with no room gives id 0, the value the spawn check treats as a corridor.
		var nextRoomId = (nextRoom != null) ? nextRoom.stageRoomId : 0;

		// 部屋が変わっていれば、dressの時間を進める
		if (unit.CurStageRoomId != nextRoomId)
		{
			// Dress timers of the InRoom kind advance once per room change, for the group and for
			// each group member.
			unit.CurStageRoomId = nextRoomId;

			unit.Group.Dresser.StepTime(UnitFuncConst.DressDurationType.InRoom);
			foreach (var groupMember in unit.GroupMembers)
			{
				groupMember.Dresser.StepTime(UnitFuncConst.DressDurationType.InRoom);
			}
		}
				
		if (unit.IsPlayerSide)
		{
			// 進行予定であるストーリートリガーを入った時に取り出す
			if (crntRoom == null)
			{
				if (nextNextRoom != null)
				{
					var preEnterStory = nextNextRoom.preEnterStory;
					if (preEnterStory != null)
					{
				   		if (preEnterStory.isStandby)
						{
							preEnterStory.isStandby = false;

							UnitLogicTheaterStory(preEnterStory.storyId);
					   	}
					}
				}
			}

			// ストーリートリガーを出た時に取り出す
			if (crntRoom != null)
			{
			   	// An exit story fires on the step that takes the unit from a room to a cell with
			   	// no room, again only while isStandby is set.
			   	if (nextRoom == null)
				{
					var exitStory = crntRoom.exitStory;
					if (exitStory != null)
					{
				   		if (exitStory.isStandby)
						{
							exitStory.isStandby = false;

							UnitLogicTheaterStory(exitStory.storyId);

							// Only this story id also pushes an extra observable clip built from
							// TutorialStreams.AutoBtnFocus.
							if (exitStory.storyId == 11000) {
								PushClipEvent (IngameSequence.BaseClipEvent.CreateObservable (TutorialStreams.AutoBtnFocus ()));
							}
					   	}
					}
				}
			}
		}

		if (unit.IsPlayerSide)
		{
			CheckSpwanByPlayerDistance();
		}

		// 敵ユニットで同部屋に入った時出現
		if (unit.IsEnemySide && unitManager.ownUnit.CurStageRoomId == unit.CurStageRoomId)
		{
			CheckFootForEnemy(unit);
		}
	}

	/// <summary>
	/// Puts sleeping, distance-triggered enemies whose start room is the player's current room into
	/// Standby when they are close enough. Distance is the larger axis difference: an enemy at
	/// (3,5) and a player at (6,4) are 3 apart, so a limit of 3 triggers and a limit of 2 does not.
	/// </summary>
	public void CheckSpwanByPlayerDistance()
	{
		var ownUnit = unitManager.ownUnit;

		// 通路では発生しないようにしておく
		if (ownUnit.CurStageRoomId == 0)
		{
			return;
		}

		foreach (var enemyUnit in unitManager.GetEnemyUnits())
		{
			// 出現済
			if (enemyUnit.SpawnState != IngameUnitSpawnState.Sleep)
			{
				continue;
			}

			// プレイヤーとの距離に基づく
			if (enemyUnit.SpawnTriggerType.IsPlayerDistance() == false)
			{
				continue;
			}

			// 部屋を限定
			if (enemyUnit.StartRoomId != ownUnit.CurStageRoomId)
			{
				continue;
			}

			// 距離が十分かどうか
			var diff = enemyUnit.GridPos - ownUnit.GridPos;
			var dist = Mathf.Max(Mathf.Abs(diff.x), Mathf.Abs(diff.y));
			
			var limitDist = enemyUnit.SpawnTriggerType.GetPlayerDistance();

			if (limitDist < dist)
			{
				continue;
			}

			// 出現予定に
			enemyUnit.SpawnState = IngameUnitSpawnState.Standby;
		}
	}

	/// <summary>
	/// Puts a sleeping, turn-lag enemy of the current room into Standby whenever the turns since
	/// entering the room are a multiple of its interval. With interval 3, that is turn 0, 3, 6
	/// after entry.
	/// </summary>
	public void CheckSpawnByTimeLag()
	{
		var ownUnit = unitManager.ownUnit;

		// 部屋が変わったら、経過ターンの起点を更新
		if (nowRoomId != ownUnit.CurStageRoomId)
		{
			// The turn origin resets on every room change, so counting starts over in each new
			// room.
			this.startTurn = rule.turnIndex;
			nowRoomId = ownUnit.CurStageRoomId;
		}

		foreach (var enemyUnit in unitManager.GetEnemyUnits())
		{
			// 出現済
			if (enemyUnit.SpawnState != IngameUnitSpawnState.Sleep)
			{
				continue;
			}

			// 時差に基づく
			if (enemyUnit.SpawnTriggerType.IsTurnLag() == false)
			{
				continue;
			}

			// 部屋を限定
			if (enemyUnit.StartRoomId != ownUnit.CurStageRoomId)
			{
				continue;
			}
			
			// 何ターン毎か
			var interval = enemyUnit.SpawnTriggerType.GetTurnInterval();

			// 部屋に入ってから何ターン経過したか
			var turnCount = rule.turnIndex - this.startTurn;

			if (turnCount % interval == 0)
			{
				enemyUnit.SpawnState = IngameUnitSpawnState.Standby;
				// The break means at most one enemy is put into Standby per call.
				break;
			}
		}
	}

	/// <summary>
    /// ユニット前方スキルの制御.
    /// </summary>
	public bool TryUnitLogicSkillForward(IngameUnitPieceController attacker)
	{
		// Returns false without side effects when the unit can't use its skill. Otherwise the
		// whole skill sequence is queued.
		if (attacker.CanSActSelf == false)
		{
			return false;
		}

		UnitLogicSkillForward(attacker);			
		return true;
	}
	
	/// <summary>
    /// ユニット前方スキルのロジック.
    /// </summary>
	public void UnitLogicSkillForward(IngameUnitPieceController attacker)
	{
		// プレイヤー側はスキル使用回数を加算し、使用ユニットをリーダーにする.
		if (attacker.AsPlayerUnit != null)
		{
			// For player units, the skill user becomes group leader and is re-placed on the unit
			// sheet before its view is synced.
			attacker.AsPlayerUnit.UsedSActCount += 1;

			attacker.Group.SetLeaderByFirstFormIndex(attacker.ingroupFirstIndex);
			stage.unitSheet.PutUnit(attacker);

			attacker.Group.View.SyncPos();
		}


		// --------------------------------------------
		// 動作選択

		attacker.LastSelectedActionType = UnitFuncConst.ActionType.Skill;

		var firstFunc = attacker.SelectedSAct.FirstFunc;
		var unitFunc = IngameUnitFunc.UnitFuncFactory.Create(attacker, firstFunc, IngameUnitFunc.FuncOptions.None);
		
		var targetPieces = unitFunc.GetFirstTargets();
		// The culling mask is saved now, before the queued clip below changes it, so the closing
		// clip can restore it.
		int beforeMask = uiCamera.cullingMask;

		PushClipEvent(IngameSequence.BaseClipEvent.CreateRotateUnit(attacker.StagePieceId, attacker.GridDir));

		PushClipEvent(IngameSequence.BaseClipEvent.CreateFunc(()=> {
			uiCamera.cullingMask = LayerMask.GetMask("Overlay");
			grayScreen.FadeOutGray(0.2f, attacker.UnitBody.transform, 0.5f);
		}));

		PushClipEvent(IngameSequence.BaseClipEvent.CreatePause());

		// 自分を明るくしておく
		PushClipEvent(IngameSequence.BaseClipEvent.CreateEnableDark(attacker.StagePieceId, false));
		
		// カメラをズーム
		AddClipEvent(IngameSequence.BaseClipEvent.CreateFocusUnit(attacker.StagePieceId, 1.5f, 0.5f, true));
		
		// 前へ
		PushClipEvent(IngameSequence.BaseClipEvent.CreateForwardUnit(attacker.StagePieceId, 2, unitFunc));
		
		// カットイン
		int repeattime = unitFunc.RepeatTime;
		// repeattime, the top function's repeat count, is reused below as the trial count of every
		// parent function.
		PushClipEvent(IngameSequence.BaseClipEvent.CreateCutin(attacker.StagePieceId, repeattime));
		
		// 対象者を明るくしておく
		foreach (var targetPiece in targetPieces)
		{
			AddClipEvent(IngameSequence.BaseClipEvent.CreateEnableDark(targetPiece.StagePieceId, false));
		}
		
		// スキル実行
		PushClipEvent(IngameSequence.BaseClipEvent.CreateSkill(attacker.StagePieceId));

		PushClipEvent(IngameSequence.BaseClipEvent.CreateFunc(()=> {
			uiCamera.cullingMask = beforeMask;
			grayScreen.FadeInGray(0.2f, attacker.UnitBody.transform);
		}));


		// --------------------------------------------
		// カメラのズーム調整
		
		if (targetPieces.Count > 0)
		{
			// ターゲットを距離の遠い順に並べる
			targetPieces.Sort( (IngamePieceController a, IngamePieceController b) =>
			{
				int va = VectorHelper.GetAbsMax(a.GridPos - attacker.GridPos);
				int vb = VectorHelper.GetAbsMax(b.GridPos - attacker.GridPos);

				return vb - va;
			});

			var tgt = targetPieces[0];

			float zoomFactor = IngameWorldCameraController.GetSaleFactor(attacker.GridRect, tgt.GridRect);
			// よくわからないが、なぜか大きくズームアウトしすぎる時がある.ので補正しておく
			zoomFactor = Mathf.Clamp(zoomFactor, 0.5f, 1f);

			AddClipEvent(IngameSequence.BaseClipEvent.CreateFunc(()=>{
				if (zoomFactor <= 1f) worldCamera.targetZoomFactor = zoomFactor;
			}));
		}

		// --------------------------------------------
		// ログ見出し

		sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15050), attacker.RichName, attacker.SelectedSAct.name)
		                           , IngameSequence.LogItem.Tag.Default);
		
		// Cleared here so that the score, chain and AP code below sees only pieces recorded during
		// this skill's actions.
		rule.playerAttackedIds.Clear();

		// --------------------------------------------
		// ロジック&クリップイベント

		var allFunc = unitFunc.AllFuncs();
		foreach(var func in allFunc)
		{
			// Parent functions repeat repeattime times, the others their own RepeatTime.
			// IsHitLastFunc is tested on each trial, so a function can stop acting partway
			// through.
			int trial = func.RepeatTime;

			if (func.IsParentFunc)
			{
				trial = repeattime;
			}

			for(int i=0; i<trial; ++i)
			{
				if (func.IsHitLastFunc)
				{
					func.DoAction();
				}
			}
		}
		// ロジックエンド-----------------------------------

		// --------------------------------------------
		// ロジック&ビュー(EffectController)

		// スコア計算
		if (attacker.AsPlayerUnit != null)
		{
			if (QuestType.IsEnableScore(GameRuleManager.Instance.StagePrepare.QuestType))
			{
				// Chain count covers attacked pieces that are units and were not created by a
				// function; the bonus clip shows something only when the count is above zero.
				int chainCount = 0;
				
				foreach(var e in rule.playerAttackedIds)
				{
					var attacked = unitManager.GetPiece(e);
					bool isChain = attacked.AsUnit != null && attacked.IsCreateByFunc == false;

					if (isChain)
					{
						chainCount += 1;
					}
				}

				AddClipEvent(IngameSequence.BaseClipEvent.CreateFunc(()=>{
					if (chainCount > 0) hud.scoreEffectController.AddChainBonusEffect(chainCount);
				}));
			}

			// Score is clamped between 0 and the configured maximum. The clip reads rule.score
			// when it plays, not the value at this point.
			rule.score = Mathf.Clamp(rule.score + IngameScoreHelper.GetAllScore(rule.playerAttackedIds, attacker.AsPlayerUnit), 0, SettingManager.Instance.Settings.ingame_ScoreMax);
			PushClipEvent(IngameSequence.BaseClipEvent.CreateFunc(()=>{
				hud.AddHeaderScoreWithEffect(rule.score);
			}));

            bool hasAP = true;

            // For these three function types, an empty target list after repeats costs no AP and
            // logs a message instead.
            if (firstFunc.FuncType == InstantFuncTypes.GridAll 
			    || firstFunc.FuncType == InstantFuncTypes.Dummy1 
			    || firstFunc.FuncType == InstantFuncTypes.GroupMember)
			{
				// 範囲が空なら、AP不消費
				if (unitFunc.GetAfterRepeatTarges().Count <= 0)
				{
					hasAP = false;
                    
					sequenceMaker.AddNormalLog(TextHelper.Get(15155), IngameSequence.LogItem.Tag.Default);
				}
			}

            if (hasAP)
			{
				int useApCount = firstFunc.CalcNeedAp(attacker.unitWithLv);
				if (attacker.Dresser.HasDress(UnitFuncConst.FuncSubType.DressNeedApPlus) == true)
				{
					// A DressNeedApPlus dress replaces the base AP cost with GetNeedApWithDress's
					// result before it is spent.
					useApCount = GetNeedApWithDress(attacker, useApCount);
				}
				attacker.AsPlayerUnit.UseAp(useApCount);
			}

			attacker.RefleshParameters();
		}

		// 制御を戻す
		// 撃破されていたらスキップ
		if (attacker.IsAlive)
		{
			// The backward clip is queued only if the attacker is still alive after its own
			// actions.
			PushClipEvent(IngameSequence.BaseClipEvent.CreateBackwardUnit(attacker.StagePieceId));
		}

		PushClipEvent(IngameSequence.BaseClipEvent.CreateUnpause());

		// 再生し終わったらソートレイヤー順に戻す
		PushClipEvent(IngameSequence.BaseClipEvent.CreateFunc(()=>{
			// Aliveness is checked again at playback time before sorting orders are restored for
			// each member's view.
			if (attacker.IsAlive)
			{
				foreach(var formation in attacker.GroupMembers)
				{
					var viewCtrl = formation.PieceView;
					if (viewCtrl == null) { continue; }

					if (viewCtrl.SortingOrder != viewCtrl.defaultSortingOrder)
					{
                        viewCtrl.SortingOrder = viewCtrl.defaultSortingOrder;
					}
				}
			}
		}));
		
		
		// --------------------------------------------
		// 戦闘時に受けている状態を初期化
		
		foreach (var attackedId in rule.playerAttackedIds)
		{
			// Clears the damage info of every piece hit; pieces without info are skipped.
			var attackedUnit = unitManager.GetPiece(attackedId);
			var atkInfo = attackedUnit.TakeDamageInfo;
			if(atkInfo != null) {
				atkInfo.ClearInfo ();
			}
		}
		
		rule.playerAttackedIds.Clear();
		
		PushClipEvent(IngameSequence.BaseClipEvent.CreateWait(sequenceMaker.lastClipId));

		// 指導者以外が行動しても、行動数としてカウントしない
		if (attacker.IsGroupLeader && attacker == unitManager.ownUnit)
		{
			IncrementStandActCount();
		}
	}
	
	/// <summary>
    /// ユニットの攻撃を試みる.
    /// </summary>
	public bool TryUnitLogicAttackForward(IngameUnitPieceController attacker, bool hasCheckTargetCount = false)
	{
        // 行動権取得できない
		if (attacker.CanNActSelf == false)
		{
			return false;
        }

        // 向き直ったらターゲットが空だった
		if(hasCheckTargetCount) 
		{
			// When hasCheckTargetCount is true, an empty target list in the facing direction
			// cancels the attack with false.
			var targets = IngameAtkRangeHelper.GetAttackables(attacker.Group, attacker.GridDir);
			if(targets.Count <= 0) {
				return false;
			}
		}
		
		UnitLogicAttackForward(attacker);
		return true;
	}

	public void TryUnitLogicCounterAttack()
	{
		// 反撃するユニットの攻撃ロジック(行動権判定なし).
		var counterAttackList = unitManager.counterAttackPieces;
		// Processes every queued counterattacker without the usual action-right check. Because the
		// list is cleared at the end, each call handles only pieces queued since the previous
		// call.
		for (int i = 0; i < counterAttackList.Count; i++)
		{
			var unit = counterAttackList[i] as IngameUnitPieceController;
			if (unit == null ) { continue; }

			// ユニットが死んだ
			if(unit.IsDead) {
				continue;
			}

			// スキルを取得
			var firstFunc = SingletonMonoBehaviour<UnitManager>.Instance.UnitFuncMasters.GetOrNullWithAssert(unit.CounterFuncId);

            // 攻撃可能かチェック.

            // 反撃対象がいれば対象.
			var target = unitManager.GetPiece( unit.CounterTargetPieceId );
			var atkDir = unit.GridDir;

            // 反撃対象がいれば、その方向へ向き直る.
			if(target != null) {
				// If the counter target exists, the unit first turns toward it. turnDir then
				// becomes the direction either range check reports.
				atkDir = IngameHelper.LookTo(unit, target);
			}

            // 直進＆向き直り攻撃で攻撃できる座標か
			Vector2I turnDir = atkDir;
			bool hasAtkable = false;
			// First tries the target in that direction; if that fails, any attackable around the
			// unit. When neither finds one, the unit skips the counter without turning.
			if (IngameAtkRangeHelper.IsInAtkRangeAround(unit, firstFunc, target, atkDir, out turnDir))
			{
				hasAtkable = true;
			}
            // 向き直りで攻撃できるか
			else if (IngameAtkRangeHelper.HasAttackablesAround(unit, firstFunc, atkDir, out turnDir, false))
			{
				hasAtkable = true;
			}

			if (hasAtkable == false)
			{
				continue;
			}

			// 黄金の腕
			var goldenArmDress = unit.Dresser.GetOrNull(UnitFuncConst.FuncSubType.DressCounterFunc);

			// 方向を更新
			unit.GridDir = turnDir;

			// The direction is set before the counter runs, because UnitLogicCounterAttack reads
			// member.GridDir for rotation and targeting.
			UnitLogicCounterAttack(unit, firstFunc);

			// 使い切らせる
			if (goldenArmDress != null)
			{
				// A DressCounterFunc dress read before the counter has its rest time consumed
				// after it.
				unit.Dresser.ConsumeRestTime(goldenArmDress, false);
			}
		}

		// 対象を空に
		for (int i = 0; i < counterAttackList.Count; i++)
		{
			// Target and function ids are reset for every listed piece, including those skipped
			// above.
			var piece = counterAttackList[i];
			piece.CounterTargetPieceId = 0;
			piece.CounterFuncId = 0;
		}

		unitManager.counterAttackPieces.Clear();
	}

	/// <summary>
    /// 反撃モデルの攻撃ロジック.
    /// </summary>
	public void UnitLogicCounterAttack(IngameUnitPieceController member, UnitFuncMasterModel unitFunc)
	{
		PushClipEvent(IngameSequence.BaseClipEvent.CreateRotateUnit(member.StagePieceId, member.GridDir));

		AddClipEvent(IngameSequence.BaseClipEvent.CreateFunc(()=>{
			SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(Defs.SoundId.SE_COUNTER_ATTACK);
		}));
		
		// "反撃!"を表示
		PushClipEvent(IngameSequence.BaseClipEvent.CreateUnitPopupText(member.StagePieceId, "dress_text_atk_counter"));
		
		// 複数ファンクションの対応
		bool is1stFuncWithoutCond = unitFunc.FirstFindCond1Type == 0 && unitFunc.RepeatFindCond1Type == 0;
		bool findAlly = unitFunc.GetTargetSideFlag (member.SideId) == 1;
		// Short range means a player-side member for which GetTargetSideFlag returns 1 and whose
		// function has no find conditions. In that case FocusTarget is left off.
		bool isAtShortRange = (member.IsPlayerSide && findAlly && is1stFuncWithoutCond);

		// Computed before the attack to drive the camera focus, then recomputed below to decide
		// whether the functions run.
		bool directionMode = 0 < IngameAtkRangeHelper.GetAttackables(member, member.GridDir, unitFunc).Count;

		// カメラ操作はプレイヤーユニットが1体タゲの時のみ有効にする
		bool isAtSoloTarget = member.IsPlayerSide || unitFunc.IsSoloTarget();

		// フォーカス系の機能はオプションで渡す.
		IngameUnitFunc.FuncOptions funcOptions = IngameUnitFunc.FuncOptions.None;
		if (isAtSoloTarget && isAtShortRange == false)
		{
			funcOptions |= IngameUnitFunc.FuncOptions.FocusTarget;
		}
		
		var unitAttack = IngameUnitFunc.UnitFuncFactory.Create(member, unitFunc, funcOptions);
		
		sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15049), member.RichName, unitFunc.name), IngameSequence.LogItem.Tag.Default);

		var targetPieces = unitAttack.GetFirstTargets();
		int repeattime = unitAttack.RepeatTime;
		PushClipEvent(IngameSequence.BaseClipEvent.CreatePause());

		
		// 対象を明るくしておく
		PushClipEvent(IngameSequence.BaseClipEvent.CreateEnableDark(member.StagePieceId, false));
		foreach (var targetPiece in targetPieces)
		{
			AddClipEvent(IngameSequence.BaseClipEvent.CreateEnableDark(targetPiece.StagePieceId, false));
		}
		
		// カメラをズーム
		PushClipEvent(IngameSequence.BaseClipEvent.CreateFocusUnit(member.StagePieceId, 1.5f, 0.5f, directionMode));

		if(targetPieces.Count > 0)
		{
			// Each swing adds 0.4 s of delay when there are several swings, else 0.15 s. Three
			// swings add 1.2 s.
			for (int count = 0; count < repeattime; count++)
			{
				// 攻撃モーション
				AddClipEvent(IngameSequence.BaseClipEvent.CreateAttack(0f, member.StagePieceId, repeattime));

				// 攻撃回数によって、ウエイトを調整.
				if (repeattime > 1)
				{
					sequenceMaker.AddDelaySec(0.4f);
				}
				else
				{
					sequenceMaker.AddDelaySec(0.15f);
				}
			}
		}

		// Functions run only if something is still attackable in the facing direction at this
		// point.
		directionMode = 0 < IngameAtkRangeHelper.GetAttackables(member, member.GridDir, unitFunc).Count;
		if (directionMode)
		{
			var allFunc = unitAttack.AllFuncs();
			foreach(var func in allFunc)
			{
				int trial = func.RepeatTime;

				if (func.IsParentFunc)
				{
					trial = repeattime;
				}

				for(int i=0; i<trial; ++i)
				{
					if (func.IsHitLastFunc)
					{
						func.DoAction();
                        // After each action, the configured post-function delay is added.
                        sequenceMaker.AddDelaySec(SubInstanceOf<GameRuleManager, ConfigModel>.Instance.unitPostFuncDelaySec);
                    }
				}
			}
		}

		// 制御を戻す
		if(member.IsAlive)
		{
			PushClipEvent(IngameSequence.BaseClipEvent.CreateBackwardUnit(member.StagePieceId));
		}
		
		PushClipEvent(IngameSequence.BaseClipEvent.CreateUnpause());

		// ウエイト
		PushClipEvent(IngameSequence.BaseClipEvent.CreateWait(sequenceMaker.lastClipId));
		// Extra delay after the wait, before the next sequence continues.
		sequenceMaker.AddDelaySec(0.3f);
	}
	
	/// <summary>
    /// 敵の撃破・逃走時の処理.
    /// </summary>
	public void OnEnemyDeadOrEscape(IngameUnitPieceController unit)
	{
		// ファンクションで生成されたユニットは、カウントしない
		if (unit.IsCreateByFunc)
		{
			return;
		}

		rule.deadEnemyCount += 1;
	}
	 
	/// <summary>
    /// ユニットの脱出ロジック.
    /// </summary>
	public void UnitLogicEscape(IngameUnitPieceController unit)
	{
		unit.DeadUnitRefleshParameters();

		sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15081), unit.RichName)
		                           , IngameSequence.LogItem.Tag.Default);
		
		// エスケープ演出
		AddClipEvent(IngameSequence.BaseClipEvent.CreateEscapeFromDungeon(unit.StagePieceId));
		// The minimap is updated with the player's own unit position, not the escaping unit's.
		hud.minimap.SetPlayerGridPosition(unitManager.ownUnit.GridPos);

		// Records the id as dead and removes the unit from the unit sheet before counting it as
		// gone.
		ListHelper.AddIfUnexistsWithAssert(rule.deadPieceIds, unit.StagePieceId);
		stage.unitSheet.RemoveUnit(unit);

		OnEnemyDeadOrEscape(unit);
	}
	
	/// <summary>
    /// ユニットの攻撃ロジック.
    /// </summary>
	public void UnitLogicAttackForward(IngameUnitPieceController leader)
	{
		var member = leader;
		// The action right is checked again, so direct callers are gated the same way as
		// TryUnitLogicAttackForward.
		if (member.CanNActSelf == false)
		{
			return;
		}

		var firstFunc = member.SelectedNAct.FirstFunc;

		member.LastSelectedActionType = UnitFuncConst.ActionType.Normal;

		bool is1stFuncWithoutCond = firstFunc.FirstFindCond1Type == 0 && firstFunc.RepeatFindCond1Type == 0;

		bool findAlly = firstFunc.GetTargetSideFlag(member.SideId) == 1;

		bool isAtShortRange = (member.IsPlayerSide && findAlly && is1stFuncWithoutCond);

		bool directionMode = 0 < IngameAtkRangeHelper.GetAttackables(member, member.GridDir, firstFunc).Count;

		// カメラ操作はプレイヤーユニットが1体タゲの時のみ有効にする
		bool isAtSoloTarget = member.IsPlayerSide || firstFunc.IsSoloTarget();

		// フォーカス系の機能はオプションで渡す.
		IngameUnitFunc.FuncOptions funcOptions = IngameUnitFunc.FuncOptions.None;
		if (isAtSoloTarget && isAtShortRange == false)
		{
			funcOptions |= IngameUnitFunc.FuncOptions.FocusTarget;
		}

		var unitFunc = IngameUnitFunc.UnitFuncFactory.Create(member, firstFunc, funcOptions);

		// Enemies acting by countdown get an extra log line before the usual attack line.
		if (member.IsEnemySide && member.unitAI.isFuncByCountDown)
		{
			sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15161), member.RichName)
			                           , IngameSequence.LogItem.Tag.Default);
		}

		sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15049), member.RichName, firstFunc.name)
		                           , IngameSequence.LogItem.Tag.Default);

		var targetPieces = unitFunc.GetFirstTargets();
		int repeattime = unitFunc.RepeatTime;

		// With no targets, the sequence below still rotates, focuses and steps forward, but queues
		// no swing, runs no function, triggers no counter and changes no score or AP.
		bool isTargetEmpty = CollectionHelper.IsEmpty(targetPieces);

		// --------------------------------------------
		// 制御

		// 向きなおし
		PushClipEvent(IngameSequence.BaseClipEvent.CreateRotateUnit(member.StagePieceId, member.GridDir));

		// クリックイベントを抑止
		PushClipEvent(IngameSequence.BaseClipEvent.CreatePause());

		// 対象を明るくしておく
		PushClipEvent(IngameSequence.BaseClipEvent.CreateEnableDark(member.StagePieceId, false));
		foreach (var targetPiece in targetPieces)
		{
			AddClipEvent(IngameSequence.BaseClipEvent.CreateEnableDark(targetPiece.StagePieceId, false));
		}

		// カメラをズーム
		PushClipEvent(IngameSequence.BaseClipEvent.CreateFocusUnit(member.StagePieceId, 1.5f, 0.5f, directionMode));

		PushClipEvent(IngameSequence.BaseClipEvent.CreateForwardUnit(member.StagePieceId, 1, unitFunc));

		// --------------------------------------------
		// ロジック&ビュー(攻撃)

		// 戦闘時に受けている状態を初期化
		rule.playerAttackedIds.Clear();

		if (isTargetEmpty == false)
		{
			for (int count = 0; count < repeattime; count++)
			{
				// 攻撃モーション
				AddClipEvent(IngameSequence.BaseClipEvent.CreateAttack(0f, member.StagePieceId, repeattime));

				// 攻撃回数によって、ウエイトを調整.
				if (repeattime > 1)
				{
					sequenceMaker.AddDelaySec(0.4f);
				}
				else
				{
					sequenceMaker.AddDelaySec(0.2f);
				}
			}

			directionMode = 0 < IngameAtkRangeHelper.GetAttackables(member, member.GridDir, firstFunc).Count;
			if (directionMode)
			{
				var allFunc = unitFunc.AllFuncs();
				foreach(var func in allFunc)
				{
					int trial = func.RepeatTime;

					if (func.IsParentFunc)
					{
						trial = repeattime;
					}

					for(int i=0; i<trial; ++i)
					{
						if (func.IsHitLastFunc)
						{
							func.DoAction();
							
							sequenceMaker.AddDelaySec(SubInstanceOf<GameRuleManager, ConfigModel>.Instance.unitPostFuncDelaySec);
						}
					}
				}
			}

			// 反撃
			for (int i = 0; i < repeattime; ++i)
			{
				// Runs the counter pass once per swing, so counters queued during the functions
				// are answered.
				TryUnitLogicCounterAttack();
			}
			
			// --------------------------------------------
			// スコア&AP計算

			if (member.IsPlayerSide)
			{
				// The chain bonus clip is skipped when the member has a DressInturnActCntUp dress;
				// score and AP are still applied.
				if (QuestType.IsEnableScore(GameRuleManager.Instance.StagePrepare.QuestType) && member.Dresser.HasDress(UnitFuncConst.FuncSubType.DressInturnActCntUp) == false)
				{
					int chainCount = 0;
					foreach(var e in rule.playerAttackedIds)
					{
						var attacked = unitManager.GetPiece(e);
						bool isChain = attacked.AsUnit != null && attacked.IsCreateByFunc == false;
						if (isChain)
						{
							chainCount += 1;
						}
					}
					
					AddClipEvent(IngameSequence.BaseClipEvent.CreateFunc(()=>{
						if (chainCount > 0) hud.scoreEffectController.AddChainBonusEffect(chainCount);
					}));
				}

				// Score is added only when the member is a player unit piece; AP is charged
				// through AsPlayerUnit either way.
				var playerUnit = member as IngamePlayerUnitPieceController;
				if (playerUnit != null)
				{
					rule.score = Mathf.Clamp(rule.score + IngameScoreHelper.GetAllScore(rule.playerAttackedIds, playerUnit), 0, SettingManager.Instance.Settings.ingame_ScoreMax);
					PushClipEvent(IngameSequence.BaseClipEvent.CreateFunc(()=>{
						hud.AddHeaderScoreWithEffect(rule.score);
					}));
				}

				int useApCount = firstFunc.CalcNeedAp(member.unitWithLv);
				if (member.Dresser.HasDress(UnitFuncConst.FuncSubType.DressNeedApPlus) == true)
				{
					useApCount = GetNeedApWithDress(member, useApCount);
				}
				member.AsPlayerUnit.UseAp(useApCount);
				member.RefleshParameters();
			}
		}

		// --------------------------------------------
		// 制御を戻す

		// 撃破されていたらスキップ
		if(member.IsAlive)
		{
			PushClipEvent(IngameSequence.BaseClipEvent.CreateFocusUnit(member.StagePieceId, 1.5f, 0.5f, directionMode));
			PushClipEvent(IngameSequence.BaseClipEvent.CreateBackwardUnit(member.StagePieceId));
		}

		// ポーズ解除
		PushClipEvent(IngameSequence.BaseClipEvent.CreateUnpause());

		// ユニット行動のウエイトを使わない設定なら、ウエイトを縮める
		if (SettingManager.Instance.Settings.ingameIsUnitActionWait == false)
		{
			// When unit-action waits are turned off, five PopClip calls are made and the
			// configured delay is added in their place.
			PopClipEvent();
			PopClipEvent();
			PopClipEvent();
			PopClipEvent();
			PopClipEvent();
			sequenceMaker.AddDelaySec(SettingManager.Instance.Settings.ingameUnitActionDelaySec);
		}


		// --------------------------------------------
		// ウエイト.
		PushClipEvent(IngameSequence.BaseClipEvent.CreateWait(sequenceMaker.lastClipId));
		sequenceMaker.AddDelaySec(0.1f);
		
		// 属性アイコン表示をリセット
		if (directionMode)
		{
			// Only after a direction-mode attack, a clip clears the element icon on each unit of
			// the player's group.
			PushClipEvent(IngameSequence.BaseClipEvent.CreateFunc(()=>{
				// ユニットを元に戻す.
				foreach(var u in unitManager.ownUnitGroup.units)
				{
					// ElemIcon消す対策
					if (u.UnitBody.IsElemIcon)
					{
						u.UnitBody.IsElemIcon = false;
					}
				}
			}));
		}

		// --------------------------------------------
		// 戦闘から受けた状態を初期化
		foreach (var attackedId in rule.playerAttackedIds)
		{
			// Pieces without damage info are skipped, since allies may have none.
			var attackedUnit = unitManager.GetPiece(attackedId);
			var atkInfo = attackedUnit.TakeDamageInfo;
			
			// 味方には無い場合も
			if(atkInfo != null) {
				atkInfo.ClearInfo ();
			}
		}
		rule.playerAttackedIds.Clear();

		// --------------------------------------------
		// 行動数と足元のチェック
		if (member.IsGroupLeader && member == unitManager.ownUnit)
		{
			IncrementStandActCount();
		}

		if (member.IsEnemySide)
		{
			// After an enemy acts, the general foot check runs, and the enemy-specific one runs
			// too if it shares the player's room.
			CheckFoot();
			
			// 自キャラと同室で行動した場合も
			if (unitManager.ownUnit.CurStageRoomId == member.CurStageRoomId)
			{
				CheckFootForEnemy(member);
			}
		}
	}
}
