using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class IngameSceneController : SceneController
{
	/// <summary>
	/// Scene state ids under the names the tutorial uses.
	/// </summary>
	public static class State
	{
		public const int Battle_Ingame = EnState.WaitInput1;
	}

	/// <summary>
	/// The player leaves the quest for the menu: its progress is written and saved so the quest
	/// can be resumed.
	/// </summary>
	public void GameSuspended()
	{
		RefleshIngameProgress();
		SaveResumeModel();
	}

	/// <summary>
	/// Writes the running state of the quest into the progress model: the rule's counters, the
	/// own units (in their serial order, matching preStartInfo.ownUnits), and the floor's rooms,
	/// enemy groups and pieces. Pieces waiting to be freed are left out.
	/// </summary>
	public void RefleshIngameProgress()
	{
		var progress = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress;
		if (progress.floor == null)
		{
			progress.floor = new IngameProgress.Floor();
		}
		var floor = progress.floor;

		rule.Write(progress);

		var ownUnits = progress.preStartInfo.ownUnits;
		for (int i = 0; i < ownUnits.Count; i++)
		{
			var unit = unitManager.GetPlayerUnit(i + 1);
			if (unit == null) { continue; }
			while (progress.quest.playerUnits.Count <= i)
			{
				progress.quest.playerUnits.Add(new IngameProgress.PlayerUnitPiece());
			}
			unit.Write(progress.quest.playerUnits[i]);
		}

		floor.rooms.Clear();
		foreach (var room in stage.rooms)
		{
			var roomModel = new IngameProgress.Room();
			room.Write(roomModel);
			floor.rooms.Add(roomModel);
		}

		floor.enemyUnitGroups.Clear();
		foreach (var group in unitManager.unitGroups.Values)
		{
			if (group == unitManager.ownUnitGroup) { continue; }
			var groupModel = new IngameProgress.UnitGroup();
			group.Write(groupModel);
			floor.enemyUnitGroups.Add(groupModel);
		}

		floor.enemyUnits.Clear();
		floor.traps.Clear();
		floor.obstacle.Clear();
		floor.treasures.Clear();
		floor.traders.Clear();
		foreach (var piece in unitManager.pieces.Values)
		{
			if (piece.IsNeedFree) { continue; }

			var unit = piece.AsUnit;
			if (unit != null)
			{
				if (unit.IsEnemySide)
				{
					var model = new IngameProgress.EnemyUnitPiece();
					var enemy = piece.AsEnemyUnit;
					if (enemy != null) { enemy.Write(model); } else { unit.Write(model); }
					floor.enemyUnits.Add(model);
				}
				continue;
			}

			var trap = piece as IngameTrapPieceController;
			if (trap != null)
			{
				var model = new IngameProgress.TrapPiece();
				trap.Write(model);
				floor.traps.Add(model);
				continue;
			}

			var obstacle = piece as IngameObstaclePieceController;
			if (obstacle != null)
			{
				var model = new IngameProgress.TrapPiece();
				obstacle.Write(model);
				floor.obstacle.Add(model);
				continue;
			}

			var treasure = piece as IngameTreasurePieceController;
			if (treasure != null)
			{
				var model = new IngameProgress.TreasurePiece();
				treasure.Write(model);
				floor.treasures.Add(model);
				continue;
			}

			var trader = piece as IngameTraderPieceController;
			if (trader != null)
			{
				var model = new IngameProgress.TraderPiece();
				trader.Write(model);
				floor.traders.Add(model);
			}
		}
	}

	/// <summary>
	/// Before the floor is built: a fresh floor keeps the rule's last ids in the progress; a resumed
	/// floor is built from the ids it kept, so the same seeds give the same pieces under the same ids.
	/// </summary>
	void SetFloorBaseIds(IngameProgressModel progress)
	{
		if (GameState.StateIngameExit.IsDone)
		{
			rule.lastStagePieceId = progress.floorBaseStagePieceId;
			rule.lastStageUnitGroupId = progress.floorBaseStageUnitGroupId;
		}
		else
		{
			progress.floorBaseStagePieceId = rule.lastStagePieceId;
			progress.floorBaseStageUnitGroupId = rule.lastStageUnitGroupId;
		}
	}

	/// <summary>
	/// The resumed floor, built again, takes back what RefleshIngameProgress wrote of it: the rule's
	/// last ids, the rooms, each piece by its id (a dead piece is freed; a piece the floor does not
	/// keep, a grave, stays as built), the treasures and traps made on the floor since, the enemy
	/// groups, and the own units with the leader's place. Enemies, obstacles and traders made on the
	/// floor since are not made again.
	/// </summary>
	void ReadIngameProgress()
	{
		var progress = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress;
		var floor = progress.floor;
		rule.lastStagePieceId = progress.quest.lastStagePieceId;
		rule.lastStageUnitGroupId = progress.quest.lastStageUnitGroupId;

		foreach (var roomModel in floor.rooms)
		{
			stage.GetRoomOrNullById(roomModel.stageRoomId).Read(roomModel);
		}

		var models = new Dictionary<int, IngameProgress.Piece>();
		floor.enemyUnits.ForEach(model => models[model.stagePieceId] = model);
		floor.traps.ForEach(model => models[model.stagePieceId] = model);
		floor.obstacle.ForEach(model => models[model.stagePieceId] = model);
		floor.treasures.ForEach(model => models[model.stagePieceId] = model);
		floor.traders.ForEach(model => models[model.stagePieceId] = model);
		foreach (var piece in new List<IngamePieceController>(unitManager.pieces.Values))
		{
			IngameProgress.Piece model;
			models.TryGetValue(piece.StagePieceId, out model);
			var isDead = rule.deadPieceIds.Contains(piece.StagePieceId);
			if (model == null && !isDead) { continue; }
			var unit = piece.AsUnit;
			if (unit != null) { stage.unitSheet.RemoveUnit(unit); } else { stage.RemovePiece(piece); }
			if (isDead)
			{
				piece.IsNeedFree = true;
				continue;
			}
			// Each kind's Read; obstacles are saved as plain pieces, and treasures have no Read of
			// their own.
			var enemy = piece as IngameEnemyUnitPieceController;
			var boss = piece as IngameBunitPieceController;
			var trap = piece as IngameTrapPieceController;
			var trader = piece as IngameTraderPieceController;
			if (enemy != null) { enemy.Read((IngameProgress.EnemyUnitPiece)model); }
			else if (boss != null) { boss.Read((IngameProgress.EnemyUnitPiece)model); }
			else if (trap != null) { trap.Read((IngameProgress.TrapPiece)model); }
			else if (trader != null) { trader.Read((IngameProgress.TraderPiece)model); }
			else { piece.Read(model); }
			PutReadPiece(piece);
		}
		unitManager.FreeFreeables();

		Predicate<IngameProgress.Piece> isMadeSince = model => !unitManager.HasPiece(model.stagePieceId) && !rule.deadPieceIds.Contains(model.stagePieceId);
		foreach (var model in floor.traps.FindAll(isMadeSince))
		{
			var trap = new IngameTrapPieceController();
			trap.Setup(model);
			unitManager.RegisterPiece(trap);
			PutReadPiece(trap);
		}
		foreach (var model in floor.treasures.FindAll(isMadeSince))
		{
			var treasure = new IngameTreasurePieceController();
			treasure.Setup(model);
			unitManager.RegisterPiece(treasure);
			PutReadPiece(treasure);
		}

		foreach (var groupModel in floor.enemyUnitGroups)
		{
			IngameUnitGroup group;
			if (unitManager.unitGroups.TryGetValue(groupModel.stageUnitGroupId, out group)) { group.Read(groupModel); }
		}

		// The own units, in their serial order as RefleshIngameProgress wrote them.
		var leader = unitManager.ownUnit;
		stage.unitSheet.RemoveUnit(leader);
		for (int i = 0; i < progress.quest.playerUnits.Count; i++)
		{
			unitManager.GetPlayerUnit(i + 1).Read(progress.quest.playerUnits[i]);
		}
		PutReadPiece(leader);
		unitManager.ownUnitGroup.View.OpenPosition();
		hud.minimap.SetPlayerGridPosition(leader.GridRect.position);
	}

	/// <summary>
	/// A piece read back is put on the stage at its place, its view there.
	/// </summary>
	void PutReadPiece(IngamePieceController piece)
	{
		var unit = piece.AsUnit;
		if (unit != null)
		{
			stage.unitSheet.PutUnit(unit);
			unit.Group.View.SyncDir();
			unit.Group.View.SyncPos();
		}
		else
		{
			stage.PutPiece(piece);
			piece.View_MoveToGridCenter();
		}
	}

	/// <summary>
	/// After a debug change to the floor: the progress is rewritten so a resume sees the change.
	/// </summary>
	public void RefleshIngameProgressForDebug()
	{
		RefleshIngameProgress();
		SaveResumeModel();
	}

	/// <summary>
	/// Saves every deck's progress (this quest's included) so the quest can be resumed.
	/// </summary>
	public void SaveResumeModel()
	{
		SubInstanceOf<GameRuleManager, IngameProgressManager>.Instance.Save();
	}

	/// <summary>
	/// The fail flow is over: fade out and go to the result of the failed quest.
	/// </summary>
	void OnResultOver()
	{
		StartCoroutine(Routine_ToFailResult());
	}

	/// <summary>
	/// Runs a request state of the fail flow (continue or rescue); it reports through its own
	/// StateResCallback.
	/// </summary>
	void ToState(IngameRequestStateBase state)
	{
		StartCoroutine(state.Routine_Run());
	}

	/// <summary>
	/// Plays an AddDress clip: the dress's loop effect starts on the unit, then its one-shot
	/// effect, text and icons are shown.
	/// </summary>
	IEnumerator Routine_AddDress(IngameSequence.BaseClipEvent baseClip)
	{
		var clip = (IngameSequence.BaseClipEvent.AddDress)baseClip;
		var targetUnit = unitManager.GetUnit(clip.srcStageUnitId);

		// A missing or dead unit shows nothing.
		if (targetUnit == null || targetUnit.IsDead) yield break;

		targetUnit.UnitBody.StartDressLoopEffect(clip.dressType);

		var routine = ShowDressIcon(baseClip);
		while (routine.MoveNext())
		{
			yield return routine.Current;
		}
	}

	/// <summary>
	/// Every own unit has reached its level limit.
	/// </summary>
	public bool IsReachedLimitUnitLv
	{
		get { return unitManager.ownUnitGroup.units.TrueForAll(u => u.unitWithLv.IsLvMax()); }
	}

	/// <summary>
	/// Runs action on the next frame.
	/// </summary>
	void Wait(Action action)
	{
		StartCoroutine(Routine_WaitFrame(action));
	}

	IEnumerator Routine_WaitFrame(Action action)
	{
		yield return null;
		action();
	}

	/// <summary>
	/// Texts of the general debug panel; a null text is not shown.
	/// </summary>
	public class DebugMenuElemGeneral
	{
		public string FloorText;
		public string CashText;
	}

	DebugMenuElemGeneral StartDebugMenuElemGeneral
	{
		get
		{
			var el = new DebugMenuElemGeneral();
			if (rule != null)
			{
				el.FloorText = string.Format("Floor: {0} / {1}", rule.floorIndex + 1, rule.floorCount);
				el.CashText = rule.Coin.ToString();
			}
			return el;
		}
	}
}
