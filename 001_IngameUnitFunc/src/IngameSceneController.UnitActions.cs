/*
 * Turns queued unit-action clips into coroutines, plays them, and runs the room logic that fills
 * the queue. Logic methods such as Logic_CheckSpawn, Logic_CheckRoomState and
 * UnitLogic_RoomComplete change game state at once and push clip events onto sequenceMaker, which
 * holds the visual side for later. Routine_PlaySequence then hands sequenceMaker.rootClip to
 * sequencePlayer and steps it frame by frame. GetRoutineByUnitAction maps each clip id to its
 * routine. Room "closer" obstacle pieces are placed around rooms, hidden or shown, and freed on
 * completion, reusing ids kept in room.obstacleIds. Treasure and coin effects fly from world
 * positions to HUD icons.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UniRx;
using UnityEngine.SceneManagement;

public partial class IngameSceneController : SceneController {
	/// <summary>
	///  actionを処理するcoroutineを返す
	/// </summary>
	public IEnumerator GetRoutineByUnitAction(IngameSequence.BaseClipEvent clip)
	{
		// Maps clip.id to its routine; each Routine_* receives the whole clip and casts it to the
		// subtype it needs.
		switch (clip.id)
		{
			// Delay is the one case that passes only a value, clip.delaySec, instead of the clip.
			case (int)IngameSequence.UnitActionListSheet.UnitActionType.delay:
				return Routine_Delay(clip.delaySec);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.wait:
				return Routine_Wait(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.func:
				return Routine_Func(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.emotion:
				return Routine_Emotion(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.unitMove:
				return Routine_UnitMove(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.unitWarp:
				return Routine_UnitWarp(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.unitAttack:
				return Routine_UnitAttack(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.cutin:
				return Routine_Cutin(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.unitSkill:
				return Routine_UnitSkill(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.unitHeal:
				return Routine_UnitHeal(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.unitRevival:
				return Routine_UnitRevival(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.unitTurnChange:
				return Routine_UnitTurnChange(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.unitDamage:
				return Routine_UnitDamage(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.unitDead:
				return Routine_UnitDead(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.unitEffect:
				return Routine_UnitEffect(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.bulletEffect:
				return Routine_BulletEffect(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.rescue:
				return Routine_Rescue(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.treasure:
				return Routine_Treasure(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.roomStateChange:
				return Routine_RoomStateChange(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.combo:
				return Routine_Combo(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.spawn:
				return Routine_Spawn(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.unitForward:
				return Routine_UnitForward(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.unitBackward:
				return Routine_UnitBackward(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.unitRotate:
				return Routine_UnitRotate(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.focus:
				return Routine_UnitFocus(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.unitPosSwap:
				return Routine_UnitPosSwap(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.unitKnockBack:
				return Routine_UnitKnockBack(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.theaterStory:
				return Routine_TheaterStory(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.observable:
				return Routine_Observable(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.unitExchange:
				return Routine_UnitExchange(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.dropTreasure:
				return Routine_DropTreasure(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.closeRoom:
				return Routine_CloseRoom(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.bossSpawn:
				return Routine_BossSpawn(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.uiEffect:
				return Routine_UiEffect(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.bpChange:
				return Routine_BpChange(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.bpFull:
				return Routine_BpFull(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.apChange:
				return Routine_ApChange(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.trapFire:
				return Routine_TrapFire(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.trapEnd:
				return Routine_TrapEnd(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.trapWakeup:
				return Routine_TrapWakeup(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.trapStandby:
				return Routine_TrapStandby(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.pause:
				return Routine_Pause(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.unpause:
				return Routine_Unpause(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.enableDark:
				return Routine_EnableDark(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.addDress:
				return Routine_AddDress(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.removeDress:
				return Routine_RemoveDress(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.unitAvoid:
				return Routine_UnitAvoid(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.bossDead:
				return Routine_BossDead(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.unitPopupText:
				return Routine_UnitPopupText(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.escapeFromDungeon:
				return Routine_EscapeFromDungeon(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.treasureOpen:
				return Routine_TreasureOpen(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.knockBackByTreasure:
				return Routine_KnockBackByTreasure(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.elemTextEffect:
				return Routine_ElemTextEffect(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.mimicSpawn:
				return Routine_MimicSpawn(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.showMimic:
				return Routine_ShowMimic(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.addComboEffect:
				return Routine_AddComboEffect(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.scoreBonusEffect:
				return Routine_ScoreBonusEffect(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.changeUnitElem:
				return Routine_ChangeUnitElem(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.changeUnitAtkRange:
				return Routine_ChangeUnitAtkRange(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.summonUnit:
				return Routine_SummonUnit(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.unitReverseKnockBack:
				return Routine_UnitReverseKnockBack(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.unitCountDown:
				return Routine_UnitCountDown(clip);

			case (int)IngameSequence.UnitActionListSheet.UnitActionType.finishCountDown:
				return Routine_FinishCountDown(clip);

			// Error, like any id without a case, leaves the switch and gets null, so a caller must
			// be ready for a null routine.
			case (int)IngameSequence.UnitActionListSheet.UnitActionType.error:
				break;
		}

		return null;
	}

	/// <summary>
	/// Records every popped log item in debugBattleLog, trimmed to the newest 1000, and shows only
	/// Normal-level items in the HUD log.
	/// </summary>
	private void OnPopLogItem(IngameSequence.LogItem logItem)
	{
		debugBattleLog.Add(logItem);
		// The overflow is dropped from the front, oldest first; for example, with 1003 entries,
		// removeCount is 3 and indices 0 to 2 are removed.
		var removeCount = debugBattleLog.Count - 1000;
		if (removeCount > 0)
		{
			debugBattleLog.RemoveRange(0, removeCount);
		}

		if (logItem.lv == IngameSequence.LogItem.LogLv.Normal)
		{
			hud.ShowLog(logItem.richText);
		}
	}

	/// <summary>
	/// All clips must be pushed before this runs, since Setup takes rootClip once. The player then
	/// advances one Step per frame until it stops playing.
	/// </summary>
	public IEnumerator Routine_StartUnitActions()
	{
		sequencePlayer.Setup(sequenceMaker.rootClip, OnPopLogItem);

		while (sequencePlayer.IsPlaying)
		{
			sequencePlayer.Step();
			yield return null;
		}
		// A new maker drops the clips just played, so the next logic phase builds its sequence
		// from empty.
		sequenceMaker = new IngameSequence.SequecneMaker();
	}

	/// <summary>
	/// Runs all given routines side by side and finishes only when every one has ended. An empty
	/// list ends at once without creating an updater.
	/// </summary>
	private IEnumerator Routine_StartMulti(IList<IEnumerator> routines)
	{
		if (routines.Count <= 0) { yield break; }

		var multiRoutineUpdater = new MultiCoroutineUpdater();

		foreach (var r in routines)
		{
			multiRoutineUpdater.StartCoroutine(r);
		}

		// One UpdateCoroutine per frame advances every routine a single step, so they progress in
		// parallel.
		while (!multiRoutineUpdater.IsEnd)
		{
			multiRoutineUpdater.UpdateCoroutine();
			yield return null;
		}
	}

	/// <summary>
	/// Lets each spawned, living enemy-side unit piece run its AI once.
	/// </summary>
	private void UnitsThink()
	{
		// Loops over an array copy of the piece values, so changes to unitManager.pieces made
		// during Think do not disturb this loop.
		var targets = CollectionHelper.ToArray(unitManager.pieces.Values);
		foreach (var piece in targets)
		{
			// Checked before each unit, so a floor end caused by one unit's thinking stops the
			// rest from acting.
			if (rule.IsFloorEnd) {
				return;
			}

			var unit = piece as IngameUnitPieceController;
			if (unit == null) { continue; }
			if (!unit.IsEnemySide) { continue; }
			if (!unit.IsSpawned) { continue; } // spawnしていない
			if (unit.IsDead) { continue;} // 死んでいる
			unit.unitAI.Think();
		}
	}

	/// <summary>
	/// Fixed order: preFunc, spawn check, play queued actions, refresh HUD, then room check for the
	/// room under the own unit with a second spawn check and play, and finally the floor-end check
	/// or nextState.
	/// </summary>
	public IEnumerator Routine_PlaySequence(int nextState, Action preFunc = null)
	{
		if (preFunc != null)
		{
			preFunc();
		}

		// キャラ・トラップの出現チェック
		Logic_CheckSpawn();

		// 行動実行
		var actions = Routine_StartUnitActions();
		// Drives the nested enumerator by hand and forwards each Current, so the outer coroutine
		// runner sees the same per-frame yields.
		while (actions.MoveNext())
		{
			yield return actions.Current;
		}

		// attackHudを更新
		RefleshUnitHud();

		var ownUnit = unitManager.ownUnit;
		// GetOr returns null when the own unit's position is in no room, and then the room step is
		// skipped.
		var room = stage.roomSheet.GetOr(ownUnit.GridRect.position, null);
		if (room != null)
		{
			// Room logic may mark units Standby and push clips, which the following spawn check
			// and second playback then process.
			Logic_CheckRoomState(room);

			// キャラ・トラップの出現チェック
			Logic_CheckSpawn();

			// 行動実行
			var roomActions = Routine_StartUnitActions();
			while (roomActions.MoveNext())
			{
				yield return roomActions.Current;
			}
		}

		// ダンジョン終了チェック
		if (rule.IsFloorEnd)
		{
			// A floor end takes priority over nextState and leaves the coroutine without the
			// update-style switch used below.
			sm.SwitchState(4096);
			yield break;
		}

		sm.SwitchStateWithUpdate(nextState);
	}

	private void IncrementStandActCount()
	{
		// The count only goes up here; RefleshTurn follows each change.
		rule.standActCount += 1;
		RefleshTurn();
	}

	public void RefleshTurn()
	{
	}

	private void AddObstacle(IngameRoom room)
	{
		// Uses the room's inside rect, so the closer ring is placed on the tiles just around it.
		var rect = room.insideGridRect;
		AddObstacle(room, rect);
	}

	/// <summary>
	/// Each getter keeps its own cursor into room.obstacleIds and returns the next id not currently
	/// registered in unitManager, or 0 once the list is used up. For example, with ids [11, 12, 13]
	/// and 12 registered, calls return 11, 13, then 0.
	/// </summary>
	private Func<int> CreateRoomCloserIdGetter(IngameRoom room)
	{
		var obstacleIdIndex = 0;

		return () =>
		{
			while (obstacleIdIndex < room.obstacleIds.Count)
			{
				var roomCloserId = room.obstacleIds[obstacleIdIndex];
				++obstacleIdIndex;

				// Registered ids are skipped, and returned ids are never offered again, because
				// the cursor has already passed them.
				if (!unitManager.HasPiece(roomCloserId))
				{
					return roomCloserId;
				}
			}

			return 0;
		};
	}

	/// <summary>
	/// Grows the rect by one tile on each side and places a closer on every walkable border tile
	/// and on every CloseTrigger tile inside it.
	/// </summary>
	private void AddObstacle(IngameRoom room, RectI rect)
	{
		var roomCloserIdGetter = CreateRoomCloserIdGetter(room);
		// For example, an inside rect at (5,5) of size 3x3 becomes (4,4) of size 5x5, so X runs
		// from 4 to 8 and the border is X=4, X=8, Y=4 and Y=8.
		rect.x -= 1;
		rect.y -= 1;
		rect.width +=  2;
		rect.height += 2;

		for (var Y = rect.y; Y < rect.yMax; Y += 1)
		{
			for (var X = rect.x; X < rect.xMax; X += 1)
			{
				var pos = new Vector2I(X, Y);
				var isSidePos =
						X == rect.xMin ||
						X == rect.xMax - 1 ||
						Y == rect.yMin ||
						Y == rect.yMax - 1;
				// Walkability counts only on the border ring, but a CloseTrigger tile gets a
				// closer anywhere in the grown rect.
				var isWalkable = isSidePos && stage.tileMap.walkableTileMatcher.IsMatch(ref pos);
				var simpleTileId = stage.tileMap.GetSimpleTileId(ref pos);
				if (isWalkable || simpleTileId == IngameTileMap.SimpleTileId.CloseTrigger)
				{
					var wall = new IngameRoomCloserPieceController();
					wall.Setup();
					// The id comes from the reuse pool first; when no unused id remains, the
					// getter yields 0.
					wall.StagePieceId = roomCloserIdGetter();
					unitManager.RegisterPiece(wall);
					// The Contains check keeps obstacleIds free of duplicates when a stored id is
					// reused.
					if (!room.obstacleIds.Contains(wall.StagePieceId)) { room.obstacleIds.Add(wall.StagePieceId); }

					wall.StartGridPos = pos;
					wall.GridPos = pos;
					wall.StartRoomId = room.roomId;
					var gridRect = wall.GridRect;
					// Writing the id into pieceIdGrid marks the closer's cells as occupied;
					// UnitLogic_RoomComplete later writes 0 back.
					stage.pieceSheet.pieceIdGrid.SafeSet(ref gridRect, wall.StagePieceId);
					wall.BodyObj.transform.position = tileMap.grid.GetGridRectCenterWorldPos(wall.GridRect);
				}
			}
		}
	}

	/// <summary>
	/// Places closers along one row of the room's outside rect, the edge that touches targetRect,
	/// and only on Wall tiles of that row.
	/// </summary>
	private void AddObstacleOutBlock(IngameRoom room, RectI targetRect)
	{
		var roomCloserIdGetter = CreateRoomCloserIdGetter(room);
		var rect = room.outsideGridRect;
		var dstY = -1;

		// targetRect starts right where this rect ends on the max-y side, so the last row inside
		// is used; the mirror case uses the first row.
		if (targetRect.yMin == rect.yMax)
		{
			dstY = rect.yMax - 1;
		}
		else if(targetRect.yMax == rect.yMin)
		{
			dstY = rect.yMin;
		}

		// If neither edge touches targetRect, dstY stays -1 and row -1 is scanned.
		for (var X = rect.x; X < rect.xMax; X += 1)
		{
			var pos = new Vector2I(X, dstY);
			var simpleTileId = stage.tileMap.GetSimpleTileId(ref pos);
			if (simpleTileId == IngameTileMap.SimpleTileId.Wall)
			{
				var wall = new IngameRoomCloserPieceController();
				wall.Setup();
				wall.StagePieceId = roomCloserIdGetter();
				unitManager.RegisterPiece(wall);
				if (!room.obstacleIds.Contains(wall.StagePieceId)) { room.obstacleIds.Add(wall.StagePieceId); }

				wall.StartGridPos = pos;
				wall.GridPos = pos;
				wall.StartRoomId = room.roomId;
				var gridRect = wall.GridRect;
				stage.pieceSheet.pieceIdGrid.SafeSet(ref gridRect, wall.StagePieceId);
				wall.BodyObj.transform.position = tileMap.grid.GetGridRectCenterWorldPos(wall.GridRect);
			}
		}
	}

	/// <summary>
	/// Places closers and then hides the body of every piece in obstacleIds. Pieces stay registered
	/// and keep their grid cells, so they still block, only unseen.
	/// </summary>
	private void AddStealthObstacle(IngameRoom room)
	{
		AddObstacle(room);
		foreach (var item in room.obstacleIds)
		{
			var piece = unitManager.GetPiece(item);
			piece.BodyObj.SetActive(false);
		}
	}

	/// <summary>
	/// Same as AddStealthObstacle, but for the single row facing targetRect; every id already in
	/// obstacleIds is hidden as well.
	/// </summary>
	private void AddStealthObstacleOutBlock(IngameRoom room, RectI targetRect)
	{
		AddObstacleOutBlock(room, targetRect);
		foreach (var item in room.obstacleIds)
		{
			var piece = unitManager.GetPiece(item);
			piece.BodyObj.SetActive(false);
		}
	}

	/// <summary>
	/// フィールド上にいるユニットを出現させていいかチェックし、一気に出現させる。
	/// </summary>
	private void Logic_CheckSpawn()
	{
		// Only Standby enemies whose current grid position allows them to stand are spawned; the
		// others wait for a later check.
		var spawnTargetUnits = new List<IngameUnitPieceController>();
		foreach (var enemy in unitManager.GetEnemyUnits())
		{
			if (enemy.SpawnState != IngameUnitSpawnState.Standby) { continue; }
			var gridPos = enemy.GridPos;
			if (!stage.CanStand(ref gridPos, enemy)) { continue; }

			spawnTargetUnits.Add(enemy);
		}

		// 1つも出現させれないなら終了。
		if (CollectionHelper.IsEmpty(spawnTargetUnits)) { return; }

		// 一気に始めるように見せるためにWait
		PushClipEvent(IngameSequence.BaseClipEvent.CreateWait(sequenceMaker.lastClipId));

		// spawn順の並びをシャッフル
		rule.rndForEffect.ShuffleList(spawnTargetUnits);

		// sequenceに積んでいき、spawnさせる。
		const int SPAWN_GROUP_COUNT = 5;
		const float SECONDS_TO_SPAWN_ALL = 0.5f;
		// 0.5 s spread over 5 groups gives 0.1 s between groups.
		var delaySecPerGroup = SECONDS_TO_SPAWN_ALL / SPAWN_GROUP_COUNT;

		// Groups are taken round-robin from the shuffled list: group n holds indices n, n+5, n+10
		// and so on. For example, 12 units give group 0 the indices 0, 5, 10 and group 4 the
		// indices 4, 9.
		for (var n = 0; n < SPAWN_GROUP_COUNT; n += 1) {
			for (var i = n; i < spawnTargetUnits.Count; i += SPAWN_GROUP_COUNT) {
				var unit = spawnTargetUnits[i];
				// State and sheet placement change at once during logic; only the visible spawn
				// waits for the queued clip.
				unit.SpawnState = IngameUnitSpawnState.Spawned;
				stage.unitSheet.PutUnit(unit);

				unit.SpawnLog(sequenceMaker);

				AddClipEvent(IngameSequence.BaseClipEvent.CreateSpawn(unit.StagePieceId));
			}

			// The delay is added after every group, even an empty one, so the whole spawn always
			// takes about 0.5 s.
			sequenceMaker.AddDelaySec(delaySecPerGroup);
		}
	}

	/// <summary>
	/// ステルスルームの出現判定
	/// </summary>
	private void Logic_CheckRoomState(IngameRoom room)
	{
		// room.state values used here: 1 is stealth (the room is not yet entered), 2 is in use, 4
		// is a boss room group in use, and 3 is completed or empty, which no case handles.
		switch (room.state)
		{
			case 1: // ステルス
				// Reset on every check of a state-1 room, even when no enemies are present.
				rule.playerFastMoveCount = 0; // ステルス出現時に移動カウントを0に戻す
				if (room.ConceptRoom.roomLog > 0)
				{
					sequenceMaker.AddNormalLog(SingletonMonoBehaviour<MasterManager>.Instance.GetTextMaster(room.ConceptRoom.roomLog), IngameSequence.LogItem.Tag.EnterRoom);
				}

				if (0 < room.enemyIds.Count)
				{ // 部屋にユニットがいる
					// Music stops as a queued clip, so it changes when playback reaches this point
					// and not during logic.
					if (room.isClosable || room.isBossRoom)
					{
						// 部屋が閉じるか、ボスがいる部屋なら、bgmOffしておく。
						PushClipEvent(IngameSequence.BaseClipEvent.CreateFunc(() => {
							SingletonMonoBehaviour<SoundManager>.Instance.StopMusic();
						}));
					}

					var bossList = new List<IngameUnitPieceController>();
					foreach (var enemyId in room.enemyIds)
					{
						var unit = unitManager.GetUnitWithAssert(enemyId); // 敵 部屋にいる
						if (unit == null) { continue; }
						// Bosses and units needing focus are only gathered for the camera clips
						// and keep their spawn state. Other units become Standby only if they are
						// Sleep with an in-room trigger.
						if (unit.IsBoss || unit.IsNeedFocus) {
							bossList.Add(unit);
						} else {
							if (unit.SpawnState != IngameUnitSpawnState.Sleep) { continue; }

							// 入室で出現するユニット以外はスキップ
							if (unit.SpawnTriggerType != UnitSpawnTriggerType.Inroom) { continue; }
							unit.SpawnState = IngameUnitSpawnState.Standby; // ROOM内出現可能
						}
					}

					// A room with enemies that is neither closable nor a boss room gets its units
					// woken but keeps state 1, so it is checked again on later calls.
					if (room.isClosable && !room.isBossRoom) { // 通常ステルス部屋のみ
						AddStealthObstacle(room);

						var bgmId = room.CloseBgmId;
						var isExists = 0 < bossList.Count;

						PlayEmotion(unitManager.ownUnit.Leader.StagePieceId);
						PushClipEvent(IngameSequence.BaseClipEvent.CreateCloseRoom(room.roomId));
						// Fires Step_304 stories whose two trigger parameters match the current
						// cluster's id and clusterId.
						UnitLogicTheaterStory((int)TheaterStoryTriggerType.Step_304, (story) => {
							return (story.triggerPrm1 == rule.ConceptModel.GetCluster().id)
								&&(story.triggerPrm2 == rule.ConceptModel.GetCluster().clusterId);
						});
						if (isExists)
						{
							foreach (var boss in bossList)
							{ // ボスが現れて、ズームイン
								// Position and zoom are read now, during logic, and the closure
								// later applies those stored values.
								var targetPos = boss.Group.View.transform.position;
								var zoomFactor = IngameWorldCameraController.GridSizeToSaleFactor(boss.GridSize);
								PushClipEvent(IngameSequence.BaseClipEvent.CreateFunc(() =>
								{
									this.worldCamera.targetZoomFactor = zoomFactor;
									this.cameraSecondTarget = cameraFiexedTarget;
									this.cameraSecondTarget.position = targetPos;
								}));
								// Each boss gets its own camera move, a 0.2 s pause and a spawn
								// clip, in list order.
								sequenceMaker.AddDelaySec(0.2f);
								PushClipEvent(IngameSequence.BaseClipEvent.CreateBossSpawn(boss));
							}

							PushClipEvent(IngameSequence.BaseClipEvent.CreateUiEffect(Defs.EffectId.BossAppear));
						}

						// The last clip turns animation back on for the leader and every boss,
						// refocuses the leader for 1 s, logs the appearance and starts the room's
						// close BGM.
						PushClipEvent(IngameSequence.BaseClipEvent.CreateFunc(() => {
							// focus解除
							this.unitManager.ownUnit.Leader.UnitBody.IsAnime = true;
							foreach (var bp in bossList) {
								bp.UnitBody.IsAnime = true;
							}

							//　出現ログ出す
							var durationSec = 1f;
							FocusPieceForce(this.unitManager.ownUnit.Leader, durationSec, 0.1f, true);
							this.hud.logController.IsLogActive = true;
							sequenceMaker.AddNormalLog(TextHelper.Get(15079), IngameSequence.LogItem.Tag.Default);
							SingletonMonoBehaviour<SoundManager>.Instance.PlayMusic(bgmId);
						}));
						// Spawns units just set to Standby after the close clips. Those units are
						// Spawned by then, so the check in Routine_PlaySequence skips them.
						Logic_CheckSpawn();
						room.state = 2; // isUsing

					} else if(room.isBossRoom){ // ボスROOMのみ
						// Closes each entry room on the row that faces the boss room's outside
						// rect, with hidden closers.
						foreach (var bossEntryRoom in stage.FindClosableRoomsForBossFloor())
						{// ステルスROM閉じる
							AddStealthObstacleOutBlock(bossEntryRoom, room.outsideGridRect);
						}

						var bgmId = room.CloseBgmId;
						var isExists = 0 < bossList.Count;

						PlayEmotion(unitManager.ownUnit.Leader.StagePieceId);
						PushClipEvent(IngameSequence.BaseClipEvent.CreateCloseRoom(room.roomId));
						UnitLogicTheaterStory((int)TheaterStoryTriggerType.Step_304, (story) => {
							return (story.triggerPrm1 == rule.ConceptModel.GetCluster().id)
								&&(story.triggerPrm2 == rule.ConceptModel.GetCluster().clusterId);
						});
						if (isExists)
						{
							foreach (var boss in bossList)
							{ // ボスが現れて、ズームイン
								var targetPos = boss.Group.View.transform.position;
								var zoomFactor = IngameWorldCameraController.GridSizeToSaleFactor(boss.GridSize);
								PushClipEvent(IngameSequence.BaseClipEvent.CreateFunc(() =>
								{
									this.worldCamera.targetZoomFactor = zoomFactor;
									this.cameraSecondTarget = cameraFiexedTarget;
									this.cameraSecondTarget.position = targetPos;
								}));
								sequenceMaker.AddDelaySec(0.2f);
								PushClipEvent(IngameSequence.BaseClipEvent.CreateBossSpawn(boss));
							}

							PushClipEvent(IngameSequence.BaseClipEvent.CreateUiEffect(Defs.EffectId.BossAppear));
						}

						PushClipEvent(IngameSequence.BaseClipEvent.CreateFunc(() => {
							// focus解除
							this.unitManager.ownUnit.Leader.UnitBody.IsAnime = true;
							foreach (var bp in bossList) {
								bp.UnitBody.IsAnime = true;
							}

							//　出現ログ出す
							var durationSec = 1f;
							FocusPieceForce(this.unitManager.ownUnit.Leader, durationSec, 0.1f, true);
							this.hud.logController.IsLogActive = true;
							sequenceMaker.AddNormalLog(TextHelper.Get(15079), IngameSequence.LogItem.Tag.Default);
							SingletonMonoBehaviour<SoundManager>.Instance.PlayMusic(bgmId);
						}));
						Logic_CheckSpawn();
						// Every room on the stage goes to state 4, not only the boss room, so case
						// 4 later handles them as one group.
						foreach (var bossEntryedRooms in stage.rooms)
						{ // ボス部屋使用中
							bossEntryedRooms.state = 4;
						}
					}

					// The clip carries the new state: 2 for a closable room, 4 for a boss room, or
					// still 1 for neither.
					PushClipEvent(IngameSequence.BaseClipEvent.CreateRoomStateChange(0, room.stageRoomId, room.state));
				}
				else
				{ // 部屋に敵がいない
					// A room without enemies is marked done at once, with no clip.
					room.state = 3;
				}
				break;

			case 2: // isUsing
				// A missing unit counts as dead, as does one that is not alive.
				var aliveEnemyCount = 0;
				foreach (var enemyId in room.enemyIds)
				{
					var enemy = unitManager.GetUnit(enemyId); // 敵 isUsing
					if (enemy != null && enemy.IsAlive) { aliveEnemyCount += 1; }
				}

				if (aliveEnemyCount <= 0)
				{ // 使用中ルームにいて、その中のユニットが全滅した
					UnitLogic_RoomComplete(0, room);
				}
				break;

			case 4:
				// ボスルームは特殊処理
				// 部屋内に残っているEnemyの数を小計
				var bossRoomGroupEnemyCount = 0;
				// Sums across all stage rooms, matching the blanket switch to state 4.
				foreach (var bossRooms in stage.rooms)
				{
					foreach (var enemyId in bossRooms.enemyIds)
					{
						var unit = unitManager.GetUnit(enemyId); // 敵 isUsing
						if (unit != null && unit.IsAlive) { bossRoomGroupEnemyCount += 1; }
					}
				}

				if (bossRoomGroupEnemyCount <= 0)
				{ // ボス部屋群のユニットが全滅した
					// Only isBossClose rooms go through completion; all rooms then go to state 3
					// so case 4 is not entered again.
					var roomsOfBossFormation = stage.rooms.FindAll(r =>
					{
						return r.isBossClose;
					});
					UnitLogic_RoomCompleteForBossRooms(0, roomsOfBossFormation);

					foreach (var bossRooms in stage.rooms)
					{
						bossRooms.state = 3;
					}
				}

				break;
		}
	}

	/// <summary>
	/// Runs only for rooms in state 2 or 4, so a second call after completion does nothing. It
	/// frees the closers' grid cells now and leaves their removal to the queued state-change clip.
	/// </summary>
	public void UnitLogic_RoomComplete(float delaySec, IngameRoom room)
	{
		// 条件成立しているかチェック
		var IsEnterState = room.state == 2 || room.state == 4;
		if (!IsEnterState) { return; }

		foreach (var obstacleId in room.obstacleIds)
		{
			var wall = unitManager.GetPiece(obstacleId);
			if (wall == null) { continue; }
			var gridRect = wall.GridRect;
			// Cells are cleared but the pieces stay registered until Routine_RoomStateChange marks
			// them IsNeedFree.
			stage.pieceSheet.pieceIdGrid.SafeSet(ref gridRect, 0);
		}

		// Room状況更新
		room.state = 3;

		// delaySec is passed through to the clip; both callers in this file pass 0.
		AddClipEvent(IngameSequence.BaseClipEvent.CreateRoomStateChange(delaySec, room.stageRoomId, room.state));

		if (room.isClosable || room.isBossClose)
		{ // ステルスが閉じる場合
			// Boss-close rooms skip the BGM restore and log here, because
			// UnitLogic_RoomCompleteForBossRooms plays them once for the whole group.
			if (!room.isBossClose)
			{
				PushClipEvent(IngameSequence.BaseClipEvent.CreateFunc(() => {
					SingletonMonoBehaviour<SoundManager>.Instance.PlayMusic(rule.ConceptModel.BgmId);
				}));
				sequenceMaker.AddDelaySec(1);
				sequenceMaker.AddNormalLog(TextHelper.Get(15072), IngameSequence.LogItem.Tag.Default);
			}

			if (room.ConceptRoom.openLog > 0)
			{
				sequenceMaker.AddNormalLog(SingletonMonoBehaviour<MasterManager>.Instance.GetTextMaster(room.ConceptRoom.openLog), IngameSequence.LogItem.Tag.Default);
			}

			// ステルスで開く合図があったら通知
			if (room.openStory != null)
			{
				var story = room.openStory;
				// Clearing isStandby before building the stream lets the open story play only
				// once.
				if (story.isStandby)
				{
					story.isStandby = false;
					// The stream starts from a single default unit value; two story ids get extra
					// dialog or tutorial steps chained on, and any other id pushes the bare
					// stream.
					var stream = UniRxHelper.ReturnUnitDefault();
					if (story.storyId == (int)TheaterStoryMasterModel.StoryType.Type_15700)
					{
						stream = stream.SelectMany(SingletonMonoBehaviour<DialogManager>.Instance.Stream_TheaterDialog(story.storyId));
						stream = stream.SelectMany(TutorialStreams.Elem());
					}
					else if (story.storyId == (int)TheaterStoryMasterModel.StoryType.Type_15300)
					{
						stream = stream.SelectMany(() => TutorialStreams.Ingame5300(), false)
							.SelectMany(() => TutorialStreams.Ingame5310(), false);
					}
					PushClipEvent(IngameSequence.BaseClipEvent.CreateObservable(stream));
				}
			}

			UnitLogicTheaterStory((int)TheaterStoryTriggerType.Step_305, (story) => {
				return (story.triggerPrm1 == rule.ConceptModel.GetCluster().id)
					&&(story.triggerPrm2 == rule.ConceptModel.GetCluster().clusterId);
			});
		}
	}

	/// <summary>
	/// Uses rooms[0] to decide the group's BGM and log, so the list must hold at least one room.
	/// </summary>
	public void UnitLogic_RoomCompleteForBossRooms(float delaySec, List<IngameRoom> rooms)
	{
		if (rooms[0].isBossClose)
		{
			PushClipEvent(IngameSequence.BaseClipEvent.CreateFunc(() => {
				SingletonMonoBehaviour<SoundManager>.Instance.PlayMusic(rule.ConceptModel.BgmId);
			}));
			sequenceMaker.AddDelaySec(1);
			sequenceMaker.AddNormalLog(TextHelper.Get(15072), IngameSequence.LogItem.Tag.Default);
		}

		foreach (var room in rooms)
		{
			// Each room still passes the state 2 or 4 guard; in the case-4 flow all of them are in
			// state 4.
			UnitLogic_RoomComplete(delaySec, room);
		}
	}

	/// <summary>
	/// ROOMの状態が変化した時のイベント。
	/// </summary>
	/// <returns>The room state change.</returns>
	/// <param name="_unitAction">Unit action.</param>
	private IEnumerator Routine_RoomStateChange(IngameSequence.BaseClipEvent _unitAction)
	{
		var unitAction = (IngameSequence.BaseClipEvent.RoomStateChange)_unitAction;
		// roomId is 1-based, so roomId 1 maps to stage.rooms[0].
		var room = stage.rooms[unitAction.roomId - 1];

		switch (unitAction.roomState)
		{
			// Only state 3 has visuals: a smoke effect at each closer, which is then marked for
			// freeing. Every other state ends the routine on its first step.
			case 3:
				foreach (var obstacleId in room.obstacleIds)
				{
					var obstacle = unitManager.GetPiece(obstacleId);
					if (obstacle == null) { continue; }
					var effect = worldEffectManager.CreateWorldEffect(Defs.EffectId.Smoke, 64);
					PutToWorld(effect.transform);
					effect.transform.position = obstacle.BodyObj.transform.position;
					obstacle.IsNeedFree = true;
				}

				break;
		}
		yield break;
	}

	/// <summary>
	/// Picks the HUD icon the item flies to: units go to the unit icon, non-instant items to the
	/// item icon, and coins always to the coin icon. Items with no target play a vanish effect in
	/// the world instead.
	/// </summary>
	private void FireTreasureItem(GameObject startObj, int itemId, IngameSequence.ValueDiffI countDiff)
	{
		Transform endTransform = null;
		if (MasterDataId.IsAnyUnit(itemId))
		{
			endTransform = hud.gotUnitIconObj.transform;
		}
		else if (MasterDataId.IsAnyItem(itemId))
		{
			var itemMaster = SingletonMonoBehaviour<MasterManager>.Instance.ItemMasters.GetOrNullWithAssert(itemId);
			if (itemMaster != null && !itemMaster.IsInstantItem)
			{
				endTransform = hud.gotItemIconObj.transform;
			}

			// コイン以外も入れてみてるver
			if (itemId == (int)ItemMasterModel.ID.COIN)
			{
				endTransform = hud.gotCoinIconObj.transform;
			}
		}

		var pieceView = IngamePieceViewController.CreatePieceView();
		var spriteName = ResourceHelper.GetSpriteNameByItemId(itemId);
		pieceView.SetSpriteByName(spriteName);

		var effectContainer = new GameObject("effect_container").AddComponent<IngameEffectContainer>();
		effectContainer.SetEffect(pieceView.gameObject);

		if (endTransform == null)
		{ // 消えるタイプアイテム
			IngameHelper.SetLayerParams2(pieceView.gameObject, "Ingame", "Ingame", 62);
			// Rotated 90 degrees on X to lie flat in the world view.
			pieceView.transform.localRotation = Quaternion.Euler(90, 0, 0);

			PutToWorld(effectContainer.transform);
			effectContainer.transform.position = startObj.transform.position;
			var routine = IngameEffectContainer.Routine_Effect_GetItem(effectContainer);
			effectContainer.coroutineUpdater.StartCoroutine(routine);
		}
		else
		{ // 残るタイプアイテム
			IngameHelper.SetLayerParams2(pieceView.gameObject, "IngameUI", "Default", 0);

			// 中心の器具の座標を、UIの座標に変換
			var uiPos = CameraHelper.ToOtherCameraWorldPoint(worldCamera.camera, uiCamera, startObj.transform.position);
			uiPos.z = hud.transform.position.z - 20f;

			effectContainer.transform.parent = hud.transform.parent;
			effectContainer.transform.position = uiPos;
			// The coin count in the HUD is set to the final value only when the flight arrives.
			var routine = IngameEffectContainer.Routine_Effect_DropedUnit(effectContainer, getDstPos: GetPositionGetter(endTransform, uiPos.z), onArrived: () => {
				if (itemId == (int)ItemMasterModel.ID.COIN)
				{
					hud.GotCoinCount.Value = countDiff.after;
				}
			});
			effectContainer.coroutineUpdater.StartCoroutine(routine);
		}
	}

	/// <summary>
	/// Shows coin gain as 9 staggered flying effects, whatever the amount, picking the tier by the
	/// gain; a gain of 0 or less falls into the smallest tier.
	/// </summary>
	private void FireTreasureCoin(GameObject startObj, IngameSequence.ValueDiffI coinDiff)
	{
		/**
		 * 3分岐
		 *	~1 コイン： シルバーエフェクト
		 *	~5 コイン： 少ないゴールドエフェクト
		 *	6~ コイン： たくさんゴールドエフェクト
		 */

		var spawnEffectId = 0;
		if (coinDiff.diff <= 1)
		{
			spawnEffectId = Defs.EffectId.Coin01;
		}
		else if (coinDiff.diff <= 5)
		{
			spawnEffectId = Defs.EffectId.Coin02;
		}
		else
		{
			spawnEffectId = Defs.EffectId.Coin03;
		}

		const float SPLIT_COINS_DELAY_SEC = 0.1f;
		const int SPLIT_COIN_COUNT_MAX = 9;

		for (var i = 0; i < SPLIT_COIN_COUNT_MAX; i += 1)
		{
			var effectContainer = new GameObject("effect_container").AddComponent<IngameEffectContainer>();
			var effect = worldEffectManager.CreateUI_Effect(spawnEffectId);
			effectContainer.SetEffect(effect.gameObject);

			// 中心の器具の座標を、UIの座標に変換
			var uiPos = CameraHelper.ToOtherCameraWorldPoint(worldCamera.camera, uiCamera, startObj.transform.position);
			uiPos.z = hud.transform.position.z - 20f;

			effectContainer.transform.parent = hud.transform.parent;
			effectContainer.transform.position = uiPos;

			// Each coin sets the HUD count to a step between before and after. For example, from
			// 10 to 19, coin i=0 gives ratio 1/9 and count 11, and coin i=8 gives 19. The int cast
			// truncates, and the last coin always shows after.
			var ratio = (i + 1f) / SPLIT_COIN_COUNT_MAX;
			var gotCount = (int)Mathf.Lerp(coinDiff.before, coinDiff.after, ratio);

			// Start times run from 0 to 0.8 s in steps of 0.1 s.
			var delaySec = i * SPLIT_COINS_DELAY_SEC;
			var routine = IngameEffectContainer.Routine_Effect_Coin(effectContainer, delaySec, () => {
				// The icon position is read when the effect asks for it, so a moved HUD icon is
				// still reached.
				var dstPos = hud.gotCoinIconObj.transform.position;
				dstPos.z = uiPos.z;
				return dstPos;
			}, () => {
				hud.GotCoinCount.Value = gotCount;
			});
			effectContainer.coroutineUpdater.StartCoroutine(routine);
		}
	}
}
