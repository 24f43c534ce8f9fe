/*
 * Drives the scene's turn states: after player input ends it advances the player group's per-turn
 * counters, checks the cell under the group and its four neighbours, and may branch into a stairs
 * or trader dialog before handing the turn to the enemies. The enemy phase loops while any enemy
 * group can still act. TurnEnd then applies poison, regen and per-turn AP damage, resets trap fire
 * counts and advances the turn index before returning to WaitInput1. Long steps run as coroutines,
 * either through ToWaitRoutine, which parks the state machine in WaitRoutine, or from the
 * CheckStairs and CheckTrader states, and routineUpdater pumps them each fixed step. FixedUpdate
 * ticks touch input and the state machine first, then, once the floor is loaded, units, camera and
 * tile map.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class IngameSceneController : SceneController
{
	/// <summary>
	/// Runs each fixed step while the player is choosing an action. A press while InputManager has
	/// input disabled skips the whole update, so the formation and camera countdowns below pause as
	/// well.
	/// </summary>
	private void State_WaitInput2_Update()
	{
		if (touchScreen.touchScreen.isPressed && !SingletonMonoBehaviour<InputManager>.Instance.IsInputEnable)
		{
			return;
		}
		waitInputSubState.Update();

		if (waitInputSubState.IsEndInput)
		{
			IngameUnitGroup group = this.unitManager.ownUnitGroup;
			IngameUnitPieceController unit = this.unitManager.ownUnit;
			// Each living member of the own group gets one log line per listed dress it holds; a
			// member holding both dresses gets two lines.
			for (int i = 0; i < group.units.Count; ++i)
			{
				IngameUnitPieceController unit1 = group.units[i];
				if(unit1.IsDead)
				{
					continue;
				}
				if(unit1.Dresser.HasDress(4004))
				{
					sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15077), unit1.RichName), IngameSequence.LogItem.Tag.Default);
				}
				if(unit1.Dresser.HasDress(4005))
				{
					sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15078), unit1.RichName), IngameSequence.LogItem.Tag.Default);
				}
			}

			foreach (IngameUnitPieceController unit1 in unit.GroupMembers)
			{
				unit1.IncrementInturnActIndex();
			}

			// After a move action the move index advances by 1; after any other action it jumps by
			// the leader's InturnMoveCount. Example: with InturnMoveCount 2, an attack advances
			// every member's move index by 2, while a move advances it by 1.
			if(group.Leader.LastSelectedActionType == UnitFuncConst.ActionType.Move)
			{
				foreach (IngameUnitPieceController unit1 in unit.GroupMembers)
				{
					unit1.PlusInturnMoveIndex(1);
				}
			}
			else
			{
				foreach (IngameUnitPieceController unit1 in unit.GroupMembers)
				{
					unit1.PlusInturnMoveIndex(group.Leader.InturnMoveCount);
				}
			}
			
			// CheckFoot rebuilds rule.waitFlags from scratch, so the flag checks below must run
			// after it.
			CheckFoot();

			// Trader takes priority: when both flags are set only the trader check runs, and it
			// continues to WaitInput3 without visiting CheckStairs.
			if (rule.HasWaitFlags(IngameSceneController.EnWaitFlags.Trader))
			{
				ToWaitRoutine(this.Routine_PlaySequence((int)IngameSceneController.EnState.CheckTrader));
			}
			else if (rule.HasWaitFlags(IngameSceneController.EnWaitFlags.Stairs))
			{
				ToWaitRoutine(this.Routine_PlaySequence((int)IngameSceneController.EnState.CheckStairs));
			}
			else
			{
				const int stateFlag = (int)IngameSceneController.EnState.WaitInput3;

				// While the group can still act, the queued sequence is played before WaitInput3;
				// otherwise the switch is immediate, with or without an update in the same step
				// depending on the sub-state.
				if (unitManager.ownUnit.Group.CanAnyAct)
				{
					ToWaitRoutine(this.Routine_PlaySequence(stateFlag));
				}
				else if (waitInputSubState.IsNextWithUpdate)
				{
					sm.SwitchStateWithUpdate(stateFlag);
				}
				else
				{
					sm.SwitchState(stateFlag);
				}
			}
		}

		// Countdown in seconds, reduced by the fixed step. On the step it first reaches zero or
		// below, the group view opens its positions and each member's dress icons refresh, with
		// the leader also showing the group's dresses; afterwards the guard keeps it idle.
		if (0 < this.waitInput_formationOpenStartSec)
		{
			waitInput_formationOpenStartSec -= Time.fixedDeltaTime;
			if (waitInput_formationOpenStartSec <= 0)
			{
				this.unitManager.ownUnitGroup.View.OpenPosition();
				foreach (var unit in this.unitManager.ownUnit.GroupMembers) {
					unit.UnitBody.dressIcon.RefleshDress(unit.Dresser, unit.IsGroupLeader ? unit.Group.Dresser : null);
				}
			}
		}
		// Same countdown pattern for the camera: on expiry the target zoom factor returns to 1.
		if (0 < this.waitInput_cameraUnzoomStartSec)
		{
			waitInput_cameraUnzoomStartSec -= Time.fixedDeltaTime;
			if (waitInput_cameraUnzoomStartSec <= 0)
			{
				this.worldCamera.targetZoomFactor = 1f;
			}
		}
	}
	
	/// <summary>
	/// Recomputes rule.waitFlags for the own group's current cell. Leaving a panel strips that
	/// panel's dresses from every unit and may return an active trap to standby. Any piece on the
	/// cell goes through UnitLogicOverPiece, stepping onto tile id 2 sets Stairs, tile id 5
	/// activates the room, and a Trader in any of the four neighbouring cells sets Trader.
	/// </summary>
	private void CheckFoot()
	{
		rule.waitFlags = IngameSceneController.EnWaitFlags.None;

		IngameUnitGroup unitGroup = unitManager.ownUnitGroup;
		Vector2I gridPos = unitGroup.GridPos;
		int lastUnderPanelPieceId = unitGroup.UnderPanelPieceId;
		// Cells without a piece read as id 0, which the checks below treat as no piece.
		int pieceId = this.stage.pieceSheet.pieceIdGrid.GetOr(ref gridPos, 0);
		IngamePieceController piece = unitManager.GetPiece(pieceId);
		// Runs only when the group was on a panel and now stands on a different piece id,
		// including 0. Example: with UnderPanelPieceId 12 and pieceId 0, piece 12's dresses are
		// removed from every unit.
		if (lastUnderPanelPieceId != 0 && lastUnderPanelPieceId != pieceId)
		{
			IngamePieceController lastUnderPanelPiece = unitManager.GetPiece(lastUnderPanelPieceId);
			IngameTrapPieceController lastUnderPanel = lastUnderPanelPiece.AsPanel;
			foreach (var unit in unitGroup.units)
			{
				unit.Dresser.RemovePanelDress(lastUnderPanelPieceId);
			}
			if (lastUnderPanel == null)
			{
				// 변화 없음
			} else if (lastUnderPanel.TrapView.CurMotionId == IngameTrapPieceViewController.EnTrapMotionId.Active && lastUnderPanel.Trap.UnitAction.AtkRangeMask != 1)
			{
				// An active trap whose AtkRangeMask is not 1 is put back to standby once the group
				// leaves it; with mask 1 it is left as it is.
				this.PushClipEvent(IngameSequence.BaseClipEvent.CreateTrapStandby(lastUnderPanelPieceId));
			}

			// The stored panel id is cleared only when the new cell has no panel piece; stepping
			// from one panel straight onto another keeps the old id at this point.
			bool isPieceIdNew = piece != null && piece.AsPanel != null;
			if(!isPieceIdNew)
			{
				unitGroup.UnderPanelPieceId = 0;
			}
		}
		if (pieceId != 0)
		{
			UnitLogicOverPiece(pieceId);
		}
		int simpleTileId = stage.tileMap.GetSimpleTileId(ref gridPos);
		// Stairs is raised only on stepping onto tile 2, not while staying there:
		// LastUnderSimpleTileId, written at the end of this method, still holds the previous
		// step's tile.
		bool isStairsUnder = unitManager.ownUnitGroup.LastUnderSimpleTileId == 2;
		if (simpleTileId == 2 && !isStairsUnder)
		{
			rule.waitFlags |= IngameSceneController.EnWaitFlags.Stairs;
		}
		// On the first visit to tile 5, the room under the group becomes closable, its enemies
		// switch to the Inroom spawn trigger, its state becomes 1 and a delay clip of 1 is queued.
		// Later visits skip this because isClosable stays true.
		if (simpleTileId == 5)
		{
			IngameRoom room = stage.roomSheet.GetOr(unitGroup.GridRect.position, null);
			if(room.isClosable == false)
			{
				room.isClosable = true;
				foreach (int enemyId in room.enemyIds)
				{
					// Enemy ids that no longer resolve to a unit are skipped.
					IngameUnitPieceController enemy = unitManager.GetUnitWithAssert(enemyId);
					if(enemy == null)
					{
						continue;
					}
					enemy.SpawnTriggerType = UnitSpawnTriggerType.Inroom;
				}
				room.state = 1;
				this.PushClipEvent(IngameSequence.BaseClipEvent.CreateDelay(1));
			}
		}

		// Neighbours come from the IngameHelper.Around4Grid offsets; any Trader among them sets
		// the Trader flag.
		foreach (var dir in IngameHelper.Around4Grid) {
			Vector2I gridPos2 = gridPos + dir;
			IngamePieceController piece2 = stage.pieceSheet.GetPieceOrNull(ref gridPos2);
			if(piece2 == null)
			{
				continue;
			}

			if (piece2.PieceTypeId == IngamePieceTypeIds.Trader)
			{
				rule.waitFlags |= IngameSceneController.EnWaitFlags.Trader;
			}
		}

		// Written last so that the stairs check above compares against the previous step's tile.
		unitManager.ownUnitGroup.LastUnderSimpleTileId = simpleTileId;
	}
	
	/// <summary>
	/// Enemy counterpart of CheckFoot for the given unit's group. It handles leaving a panel the
	/// same way but compares AtkRangeMask against 2, fires traps itself through
	/// UnitLogic_TrapForEnemy and records the tile id; it raises no wait flags and does no room or
	/// trader checks.
	/// </summary>
	private void CheckFootForEnemy(IngameUnitPieceController enemy)
	{
		IngameUnitGroup group = enemy.Group;
		Vector2I gridPos = group.GridPos;
		int lastUnderPanelPieceId = group.UnderPanelPieceId;
		int pieceId = this.stage.pieceSheet.pieceIdGrid.GetOr(ref gridPos, 0);
		IngamePieceController piece = unitManager.GetPiece(pieceId);
		if (lastUnderPanelPieceId != 0 && lastUnderPanelPieceId != pieceId)
		{
			IngamePieceController lastUnderPanelPiece = unitManager.GetPiece(lastUnderPanelPieceId);
			IngameTrapPieceController lastUnderPanel = lastUnderPanelPiece.AsPanel;
			foreach (var unit in group.units)
			{
				unit.Dresser.RemovePanelDress(lastUnderPanelPieceId);
			}
			if (lastUnderPanel == null)
			{
				// 변화 없음
			} else if (lastUnderPanel.TrapView.CurMotionId == IngameTrapPieceViewController.EnTrapMotionId.Active && lastUnderPanel.Trap.UnitAction.AtkRangeMask != 2)
			{
				this.PushClipEvent(IngameSequence.BaseClipEvent.CreateTrapStandby(lastUnderPanelPieceId));
			}

			bool isPieceIdNew = piece != null && piece.AsPanel != null;
			if(!isPieceIdNew)
			{
				group.UnderPanelPieceId = 0;
			}
		}
		if (pieceId != 0)
		{
			// A non-trap piece ends the method here, so LastUnderSimpleTileId is not updated on
			// that path.
			IngameTrapPieceController trap = piece as IngameTrapPieceController;
			if(trap == null)
			{
				return;
			}
			// A panel trap fires only when the group steps onto a panel id different from the
			// stored one, so standing still does not retrigger it; other traps fire on every call
			// while CanFire holds.
			if(trap.CanFire)
			{
				if(trap.IsPanel)
				{
					bool isPieceIdNew = group.UnderPanelPieceId != pieceId;
					group.UnderPanelPieceId = pieceId;
					if(isPieceIdNew)
					{
						group.UnderPanelPieceId = trap.StagePieceId;
						this.UnitLogic_TrapForEnemy(trap);
					}
				}
				else
				{
					this.UnitLogic_TrapForEnemy(trap);
				}
			}
		}
		int simpleTileId = stage.tileMap.GetSimpleTileId(ref gridPos);
		
		group.LastUnderSimpleTileId = simpleTileId;
	}

	/// <summary>
	/// Clears each unit's targeting mark and last attacked direction for the new round, then moves
	/// straight into the enemy phase with an update in the same step.
	/// </summary>
	private void State_WaitInput3_Enter()
	{
		System.Collections.Generic.IList<IngameUnitPieceController> allUnit = this.unitManager.GetUnits();
		foreach (var unit in allUnit)
		{
			unit.IsTargeted = false;
			unit.LastAttackedDir = new Vector2I(0, 0);
		}
		sm.SwitchStateWithUpdate((int)IngameSceneController.EnState.EnemyThink1);
	}
	
	private void State_WaitInput3_Exit()
	{
	}
	
	private void State_WaitInput3_Update()
	{
	}

	private void State_CheckStairs_Enter()
	{
		// The coroutine is started on enter and pumped by State_CheckStairs_Update.
		routineUpdater.StartCoroutine(Routine_CheckStairs());
	}
	
	private void State_CheckStairs_Exit()
	{
	}
	
	private void State_CheckStairs_Update()
	{
		routineUpdater.UpdateCoroutine();
	}
	/// <summary>
	/// Clears the Stairs flag before asking, so one flag produces one prompt. A yes sets the Stairs
	/// end flag, and rule.IsFloorEnd then routes to FloorEnd or WaitInput3; without the flag, the
	/// routine only does this routing.
	/// </summary>
	private IEnumerator Routine_CheckStairs()
	{
		if (rule.HasWaitFlags(IngameSceneController.EnWaitFlags.Stairs))
		{
			rule.waitFlags &= ~IngameSceneController.EnWaitFlags.Stairs;

			bool isResultYes = false;

			// floorIndex is zero-based: with FloorCount 3, floorIndex 2 is the last floor and gets
			// the other pair of dialog texts.
			bool isLastFloor = rule.floorIndex + 1 == rule.ConceptModel.FloorCount;
			string dialogTitle = string.Empty;
			string dialogText = string.Empty;
			
			if(isLastFloor)
			{
				dialogTitle = TextHelper.Get(15005);
				dialogText = TextHelper.Get(15006);
			}
			else
			{
				dialogTitle = TextHelper.Get(15003);
				dialogText = TextHelper.Get(15004);
			}

			// The dialog coroutine is stepped by hand and its yields are forwarded, so this
			// routine waits for it; the answer set by the callback is read only after the loop.
			var routine = SingletonMonoBehaviour<DialogManager>.Instance.Routine_ShowYesNoDialog(
				dialogTitle, 
				dialogText,
				delegate (bool b) { isResultYes = b; });
			while (routine.MoveNext())
			{
				yield return routine.Current;
			}

			if (isResultYes)
			{
				rule.endFlags |= IngameSceneController.EnEndFlags.Stairs;
			}
		}
		
		if (rule.IsFloorEnd)
		{
			sm.SwitchState((int)IngameSceneController.EnState.FloorEnd);
		}
		else
		{
			sm.SwitchState((int)IngameSceneController.EnState.WaitInput3);
		}
	}

	private void State_CheckTrader_Enter()
	{
		routineUpdater.StartCoroutine(Routine_CheckTrader());
	}
	
	private void State_CheckTrader_Exit()
	{
	}
	
	private void State_CheckTrader_Update()
	{
		routineUpdater.UpdateCoroutine();
	}
	/// <summary>
	/// Runs one trade encounter with the trader beside the group, then kills each adjacent trader
	/// and returns to WaitInput3. An accepted trade is recorded in rule.trades with tradeType 1. A
	/// trader the player cannot pay, or one with giveId 0, is recorded with tradeType 2 and gives
	/// the favor item. A declined trade records nothing.
	/// </summary>
	private IEnumerator Routine_CheckTrader()
	{
		if (rule.HasWaitFlags(IngameSceneController.EnWaitFlags.Trader))
		{
			rule.waitFlags &= ~IngameSceneController.EnWaitFlags.Trader;
			
			bool isResultYes = false;

			// A room with a nonzero traderId uses that master; with 0, the trader comes from the
			// stage preparation and the play sector's trader id is recorded.
			IngameRoom room = stage.roomSheet.GetOr(unitManager.ownUnitGroup.GridPos, null);
			int traderId = 0;
			SectorTraderMasterModel master = null;
			if(room.ConceptRoom.traderId != 0)
			{
				master = SingletonMonoBehaviour<MasterManager>.Instance.SectorTraderMasters.GetOrException(room.ConceptRoom.traderId, "unknown traderId = " + room.ConceptRoom.traderId);
				traderId = room.ConceptRoom.traderId;
			}
			else
			{
				master = new SectorTraderMasterModel(SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.getItemTrader());
				traderId = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.playSector.traderId;
			}
			if (master.giveId != 0)
			{
				// The player can pay when the held count of giveId is at least giveCount.
				if(SingletonMonoBehaviour<UserManager>.Instance.User.GetItemCount(master.giveId) >= master.giveCount)
				{
					string giveItemName = SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(master.giveId).name;
					string takeItemName = SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(master.takeId).name;
					
					// talkId is a base text id with offsets chosen by case: +0 formatted with give
					// and take items, +2 with the take item after acceptance, +1 with the favor
					// item when the player cannot pay, and +3 with the favor item when nothing is
					// asked.
					var routine = SingletonMonoBehaviour<DialogManager>.Instance.Routine_ShowSimpleTextDialog(
						master.name, 
						new List<string>()
						{
							string.Format(TextHelper.Get(master.talkId), giveItemName, master.giveCount, takeItemName, master.takeCount)
						});
					while (routine.MoveNext())
					{
						yield return routine.Current;
					}
					
					routine = SingletonMonoBehaviour<DialogManager>.Instance.Routine_ShowItemTradeDialog(
						master, 
						delegate (bool b)
						{ 
							isResultYes = b; 
						});
					while (routine.MoveNext())
					{
						yield return routine.Current;
					}

					if (isResultYes)
					{
						// Only this accepted branch records tradeType 1, followed by a text dialog
						// and an item-get dialog for takeCount of takeId.
						rule.trades.Add(new QuestResult.ItemTradeModel() {traderId = traderId, tradeType = 1});
						
						routine = SingletonMonoBehaviour<DialogManager>.Instance.Routine_ShowSimpleTextDialog(
							master.name,
							new List<string>()
							{
								string.Format(TextHelper.Get(master.talkId+2), takeItemName, master.takeCount),
								string.Format(TextHelper.Get(15013), master.name)
							});
						while (routine.MoveNext())
						{
							yield return routine.Current;
						}
						
						routine = SingletonMonoBehaviour<DialogManager>.Instance.Routine_ShowItemGetDialog(
							master.takeId, 
							master.takeCount,
							delegate() { 
							});
						while (routine.MoveNext())
						{
							yield return routine.Current;
						}
						
					}
					else
					{
						routine = SingletonMonoBehaviour<DialogManager>.Instance.Routine_ShowSimpleTextDialog(
							master.name,
							new List<string>()
							{
								string.Format(TextHelper.Get(15013), master.name)
							});
						while (routine.MoveNext())
						{
							yield return routine.Current;
						}
					}
				}
				else
				{
					// A trader the player cannot pay still records tradeType 2 and hands out
					// favorCount of favorId after the texts.
					rule.trades.Add(new QuestResult.ItemTradeModel() {traderId = traderId, tradeType = 2});
					
					string giveItemName = SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(master.giveId).name;
					string takeItemName = SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(master.takeId).name;
					string favorItemName = SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(master.favorId).name;
					
					var routine = SingletonMonoBehaviour<DialogManager>.Instance.Routine_ShowSimpleTextDialog(
						master.name, 
						new List<string>()
						{
							string.Format(TextHelper.Get(master.talkId), giveItemName, master.giveCount, takeItemName, master.takeCount),
							TextHelper.Get(15012),
							string.Format(TextHelper.Get(master.talkId+1), favorItemName, master.favorCount),
							string.Format(TextHelper.Get(15013), master.name)
						});
					while (routine.MoveNext())
					{
						yield return routine.Current;
					}
					
					routine = SingletonMonoBehaviour<DialogManager>.Instance.Routine_ShowItemGetDialog(
						master.favorId, 
						master.favorCount,
						delegate() { 
						});
					while (routine.MoveNext())
					{
						yield return routine.Current;
					}
				}
			}
			else
			{
				rule.trades.Add(new QuestResult.ItemTradeModel() {traderId = traderId, tradeType = 2});
				
				string favorItemName = SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(master.favorId).name;
				
				var routine = SingletonMonoBehaviour<DialogManager>.Instance.Routine_ShowSimpleTextDialog(
					master.name, 
					new List<string>()
					{
						string.Format(TextHelper.Get(master.talkId+3), favorItemName, master.favorCount),
						string.Format(TextHelper.Get(15013), master.name)
					});
				while (routine.MoveNext())
				{
					yield return routine.Current;
				}
				
				routine = SingletonMonoBehaviour<DialogManager>.Instance.Routine_ShowItemGetDialog(
					master.favorId, 
					master.favorCount,
					delegate() { 
					});
				while (routine.MoveNext())
				{
					yield return routine.Current;
				}
			}

			IngameUnitGroup unitGroup = unitManager.ownUnitGroup;
			Vector2I gridPos = unitGroup.GridPos;

			// Runs after whichever branch above finished.
			foreach (var dir in IngameHelper.Around4Grid) {
				Vector2I gridPos2 = gridPos + dir;
				IngamePieceController piece = stage.pieceSheet.GetPieceOrNull(ref gridPos2);
				if(piece == null)
				{
					continue;
				}

				if (piece.PieceTypeId == IngamePieceTypeIds.Trader)
				{
					((IngameTraderPieceController)piece).KillTrader();
				}
			}
		}
		sm.SwitchState((int)IngameSceneController.EnState.WaitInput3);
	}
	
	private void State_EnemyThink1_Enter()
	{
	}
	
	private void State_EnemyThink1_Exit()
	{
	}
	
	/// <summary>
	/// Entry to the enemy phase: if any enemy group can act, thinking starts in EnemyThink2;
	/// otherwise only units in a penalty turn advance their penalty counter, and the phase jumps to
	/// EnemyThink3.
	/// </summary>
	private void State_EnemyThink1_Update()
	{
		bool b = 0 < CountEnemyActor();
		
		if (b)
		{
			sm.SwitchStateWithUpdate((int)EnState.EnemyThink2);
		}
		else
		{
			foreach (IngameUnitPieceController unit in unitManager.GetEnemyUnits())
			{
				if (unit.IsInPenaltyTurn)
				{
					unit.IncrementPenaltyTurnIndex();
				}
			}
			sm.SwitchStateWithUpdate((int)EnState.EnemyThink3);
		}
	}

	/// <summary>
	/// Counts enemy units, not groups, whose group can act, so a group of three counts 3; callers
	/// only compare the result with 0.
	/// </summary>
	public int CountEnemyActor()
	{
		int count = 0;
		foreach(IngameUnitPieceController p in unitManager.GetEnemyUnits())
		{
			if (p.Group.CanAnyAct)
			{
				++count;
			}
		}
		return count;
	}

	/// <summary>
	/// When entered while no enemy can act, closes the enemy round. Units without a remaining
	/// in-turn act reset their penalty and act counters, and also their move counter when no move
	/// remains; units still in a penalty turn advance it. If any enemy can act, Enter does nothing
	/// and Update does the thinking.
	/// </summary>
	private void State_EnemyThink2_Enter()
	{
		bool b = 0 < CountEnemyActor();
		if (!b)
		{
			foreach(IngameUnitPieceController unit in this.unitManager.GetEnemyUnits())
			{
				if(!unit.HasInturnAct)
				{
					unit.ResetPenaltyTurnIndex();
					unit.ResetInturnActIndex();
					if(!unit.HasInturnMove)
					{
						unit.ResetInturnMoveIndex();
					}
				}
				else if (unit.IsInPenaltyTurn)
				{
					unit.IncrementPenaltyTurnIndex();
				}
			}

			sm.SwitchStateWithUpdate((int)EnState.EnemyThink3);
		}
	}
	
	private void State_EnemyThink2_Exit()
	{
	}
	
	/// <summary>
	/// One thinking pass: UnitsThink, then each enemy not in a penalty turn advances its act index
	/// and its move index by the player's rule, 1 after a move and otherwise the leader's
	/// InturnMoveCount. While actors remain, the sequence is played and EnemyThink2 runs again;
	/// otherwise EnemyThink2 is switched to with an immediate update.
	/// </summary>
	private void State_EnemyThink2_Update()
	{
		UnitsThink();

		foreach (IngameUnitPieceController unit in this.unitManager.GetEnemyUnits())
		{
			if (!unit.IsInPenaltyTurn)
			{
				unit.IncrementInturnActIndex();
			
				if (unit.Leader.LastSelectedActionType == UnitFuncConst.ActionType.Move)
				{
					unit.PlusInturnMoveIndex(1);
				}
				else
				{
					unit.PlusInturnMoveIndex(unit.Leader.InturnMoveCount);
				}
			}
		}

		bool b = 0 < CountEnemyActor();
		if (b)
		{
			ToWaitRoutine(this.Routine_PlaySequence((int)EnState.EnemyThink2));
		}
		else
		{
			sm.SwitchStateWithUpdate((int)EnState.EnemyThink2);
		}
	}
	
	private void State_EnemyThink3_Enter()
	{
		// Pass-through state that goes straight to TurnEnd.
		sm.SwitchStateWithUpdate((int)IngameSceneController.EnState.TurnEnd);
	}
	
	private void State_EnemyThink3_Exit()
	{
	}
	
	private void State_EnemyThink3_Update()
	{
	}

	/// <summary>
	/// Applies poison, regen and per-turn AP damage in that order, pushing a wait on the last clip
	/// before each group so they play one after another. Every matching active dress adds either
	/// its flat gainValue or srcGainValue percent of Hp (HpMax relation) or of Ap (StrAttackSpeed
	/// relation), using integer division. Example: Hp 45 with srcGainValue 10 gives 4.
	/// </summary>
	private void State_TurnEnd_Enter()
	{
		PushClipEvent(IngameSequence.BaseClipEvent.CreateWait(sequenceMaker.lastClipId));

		foreach (IngameUnitPieceController unit in this.unitManager.GetUnits())
		{
			unit.NextPoisonDamage = 0;
			foreach (var dress in unit.Dresser.activeDresses)
			{
				if (dress.dressType == (int)UnitFuncConst.FuncSubType.DressPoison)
				{
					int gainValue = dress.gainValue;
					if (dress.gainRelationType == (int)UnitDressFunc.RelationType.HpMax)
					{
						gainValue = unit.Hp * dress.srcGainValue / 100;
					}
					else if (dress.gainRelationType == (int)UnitDressFunc.RelationType.StrAttackSpeed)
					{
						gainValue = unit.Ap * dress.srcGainValue / 100;
					}
					unit.NextPoisonDamage += gainValue;
					// A value that rounds to 0 while the running total is still 0 is raised to 1,
					// so such a dress deals at least 1. Example: Hp 5 at 10 percent gives 0,
					// stored as 1.
					if (unit.NextPoisonDamage == 0)
					{
						unit.NextPoisonDamage = 1;
					}
				}
			}
			if (unit.NextPoisonDamage > 0)
			{
				this.UnitLogicPoison(0, unit);
			}
		}
		PushClipEvent(IngameSequence.BaseClipEvent.CreateWait(sequenceMaker.lastClipId));
		
		foreach (IngameUnitPieceController unit in this.unitManager.GetUnits())
		{
			unit.NextRegen = 0;
			foreach (var dress in unit.Dresser.activeDresses)
			{
				if (dress.dressType == (int)UnitFuncConst.FuncSubType.DressRegen)
				{
					int gainValue = dress.gainValue;
					if (dress.gainRelationType == (int)UnitDressFunc.RelationType.HpMax)
					{
						gainValue = unit.Hp * dress.srcGainValue / 100;
					}
					else if (dress.gainRelationType == (int)UnitDressFunc.RelationType.StrAttackSpeed)
					{
						gainValue = unit.Ap * dress.srcGainValue / 100;
					}
					unit.NextRegen += gainValue;
					if (unit.NextRegen == 0)
					{
						unit.NextRegen = 1;
					}
				}
			}
			if (unit.NextRegen > 0)
			{
				this.UnitLogicRegen(0, unit);
			}
		}
		PushClipEvent(IngameSequence.BaseClipEvent.CreateWait(sequenceMaker.lastClipId));
		
		foreach (IngameUnitPieceController unit in this.unitManager.GetUnits())
		{
			unit.NextApDamage = 0;
			foreach (var dress in unit.Dresser.activeDresses)
			{
				if (dress.dressType == (int)UnitFuncConst.FuncSubType.DressApDamageEveryTurn)
				{
					int gainValue = dress.gainValue;
					if (dress.gainRelationType == (int)UnitDressFunc.RelationType.HpMax)
					{
						gainValue = unit.Hp * dress.srcGainValue / 100;
					}
					else if (dress.gainRelationType == (int)UnitDressFunc.RelationType.StrAttackSpeed)
					{
						gainValue = unit.Ap * dress.srcGainValue / 100;
					}
					unit.NextApDamage += gainValue;
					if (unit.NextApDamage == 0)
					{
						unit.NextApDamage = 1;
					}
				}
			}
			if (unit.NextApDamage > 0)
			{
				this.UnitLogicApDamageEveryTurn(0, unit);
			}
		}
		
		// 지뢰 리셋
		foreach (IngamePieceController item in this.unitManager.pieces.Values)
		{
			IngameTrapPieceController trap = item.AsTrap;
			if(trap == null)
			{
				continue;
			}

			// Every trap's fire count restarts at 0 each turn; pieces without a trap are skipped.
			trap.OnFireCount = 0;
		}

		foreach(IngameUnitPieceController unit in unitManager.GetUnits())
		{
			// NoneActionTurnValue counts consecutive turns in which a group leader chose no
			// action; any action, or not being a leader, sets it back to 0. Enemy-side units in
			// countdown also tick here.
			if(unit.LastSelectedActionType == UnitFuncConst.ActionType.None
			   && unit.IsGroupLeader)
			{
				unit.NoneActionTurnValue += 1;
			}
			else
			{
				unit.NoneActionTurnValue = 0;
			}
			if (unit.IsEnemySide && unit.IsCountDown)
			{
				this.UnitLogicCountDown(unit);
			}
		}
		
		// The turn index advances before the queued clips play and WaitInput1 starts.
		rule.turnIndex += 1;
		ToWaitRoutine(this.Routine_PlaySequence((int)IngameSceneController.EnState.WaitInput1));
		
	}
	
	private void State_TurnEnd_Exit()
	{
	}
	
	private void State_TurnEnd_Update()
	{
	}
	
	private void State_FloorEnd_Enter()
	{
		// Clears the player group's per-turn counters so that the next floor starts from zero.
		foreach (IngameUnitPieceController unit in this.unitManager.ownUnit.GroupMembers)
		{
			unit.ResetPenaltyTurnIndex();
			unit.ResetInturnActIndex();
			unit.ResetInturnMoveIndex();
		}
	}
	
	private void State_FloorEnd_Exit()
	{
	}
	
	/// <summary>
	/// Returns each step until every unit body is idle, then picks one ending: failure on
	/// PlayerDead or PlayerRetire, the next floor while floorIndex + 1 differs from FloorCount,
	/// otherwise stage clear.
	/// </summary>
	private void State_FloorEnd_Update()
	{
		SectorConceptModel sector = rule.ConceptModel;

		int calcing = 0;
		foreach (IngamePieceController piece in unitManager.pieces.Values)
		{
			IngameUnitPieceController unit = piece as IngameUnitPieceController;
			if (unit == null)
			{
				continue;
			}
			if (unit.UnitBody.IsIdleState == false)
			{
				++calcing;
			}
		}
		
		if (0 < calcing)
		{
			return;
		}

		if (rule.HasEndFlags(IngameSceneController.EnEndFlags.PlayerDead) || rule.HasEndFlags(IngameSceneController.EnEndFlags.PlayerRetire))
		{
			ToWaitRoutine(Routine_StageFail());
		}
		else if (rule.floorIndex + 1 != sector.FloorCount)
		{
			ToWaitRoutine(Routine_NextFloor());
		}
		else
		{
			ToWaitRoutine(Routine_StageClear());
		}
	}

	private void State_WaitRoutine_Enter()
	{
	}
	
	private void State_WaitRoutine_Exit()
	{
	}
	
	private void State_WaitRoutine_Update()
	{
		routineUpdater.UpdateCoroutine();
	}
	
	/// <summary>
	/// The state machine runs every fixed step, even while the object is inactive or before the
	/// floor has loaded; units, camera and tile map step only after that guard. The camera target
	/// follows cameraSecondTarget, offset along world forward by unitViewPointOffsetY, when one is
	/// set; otherwise the player camera positions it from the own unit.
	/// </summary>
	private void FixedUpdate()
	{
		this.touchScreen.Step();
		
		sm.Update();

		if (false == gameObject.activeSelf || !this.isEndFloorLoad)
		{
			return;
		}

		unitManager.Step();
		if (this.cameraSecondTarget != null)
		{
			this.cameraTarget.transform.position = this.cameraSecondTarget.transform.position + (Vector3.forward * SubInstanceOf<GameRuleManager, ConfigModel>.Instance.unitViewPointOffsetY);
		}
		else
		{
			this.playerCamera.Step(this.cameraTarget.transform, this.unitManager.ownUnit);
		}
		
		Rect rect = worldCamera.CameraRect;
		rect.center = VectorHelper.XYZ_to_XZ(cameraTarget.transform.position);
		cameraTarget.transform.SetXZ(rect.center);
		
		worldCamera.targetNode = cameraTarget.transform;
		worldCamera.Step();
		
		// The tile map steps after the camera so it uses this step's camera position.
		this.tileMap.SetViewPoint(this.worldCamera.positionNode.transform.position);
		this.tileMap.Step();
	}

	/// <summary>
	/// Converts seconds to a whole number of fixed steps, truncated: with fixedDeltaTime 0.02, 0.05
	/// seconds gives 2 steps.
	/// </summary>
	public static int WaitForSeconds(float sec)
	{
		return (int)(sec / Time.fixedDeltaTime);
	}
	
	/// <summary>
	/// Switches to WaitRoutine before starting the coroutine, so State_WaitRoutine_Update pumps it;
	/// the routine has to leave WaitRoutine by switching state itself.
	/// </summary>
	public void ToWaitRoutine(IEnumerator _routine)
	{
		sm.SwitchState((int)IngameSceneController.EnState.WaitRoutine);
		routineUpdater.StartCoroutine(_routine);
	}
	
	/// <summary>
	/// Instantiates the named prefab from the ScreenEffect folder under screenEffectAnchorObj at
	/// local origin on the Overlay layer, and lets the caller adjust it through onCreeateEffect. It
	/// then plays its Animation, yields once per step while IsPlaying holds and finally deactivates
	/// the object rather than destroying it.
	/// </summary>
	private IEnumerator RoutineScreenEffect(string effectName, System.Action<GameObject> onCreeateEffect = null)
	{
		IngameScreenEffectController effectOrig = GameObjectHelper.GetPrefab<IngameScreenEffectController>("Prefabs/Scene/Ingame/ScreenEffect/" + effectName);
		IngameScreenEffectController effect = effectOrig.Instantiate<IngameScreenEffectController>();
		
		effect.transform.parent = this.screenEffectAnchorObj.transform;
		effect.transform.localPosition = Vector3.zero;
		effect.gameObject.SetLayerParams2("Overlay", "Ingame", 0);
		effect.gameObject.SetActive(true);

		if (null != onCreeateEffect)
		{
			onCreeateEffect(effect.gameObject);
		}

		effect.GetComponent<Animation>().Play();
		while (effect.IsPlaying)
		{
			yield return null;
		}
		effect.gameObject.SetActive(false);
	}
}
