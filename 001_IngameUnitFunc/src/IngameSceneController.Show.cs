using UnityEngine;

public partial class IngameSceneController : SceneController
{
	/// <summary>
	/// The scene is shown: what it runs on is made (the state machine with its states, the stage,
	/// the unit manager, the sequence, the camera) on the objects its prefab holds,
	/// the party is set up and the floor start runs; FixedUpdate steps the state machine from then
	/// on.
	/// </summary>
	public override void OnShow()
	{
		base.OnShow();

		sm = new IngameStateMachine();
		AddStates();
		routineUpdater = new SingleCoroutineUpdater();
		playerCameraMoveUpdater = new SingleCoroutineUpdater();
		sequenceMaker = new IngameSequence.SequecneMaker();
		sequencePlayer = new IngameSequence.SequencePlayer();
		playerCamera = new PlayerCamera();
		// The camera's fixed target is the scene's own; the prefab does not hold it.
		cameraFiexedTarget = new GameObject("CameraFixedTarget").transform;
		cameraFiexedTarget.parent = transform;
		waitInputSubState = new IngameSceneState.WaitInputSubState(this);
		stage = new IngameStage();
		// The stage's tile map is the scene's, also when the quest resumes past its first floor.
		stage.LoadTileMapAlways(GameObjectHelper.GetComponent<IngameTileMap>(tileMapObj), new int[0]);
		// The party is placed before the first floor is drawn: until then the map is empty (all wall).
		stage.tileMap.baseTileMapData = IngameTileImage.CreateEmpty(0, 0);
		unitManager = IngameUnitManager.Create(this);

		attackRangeMarker.Setup();
		SetupComponents();
		worldEffectManager.Setup();

		SetupStage();
		ToWaitRoutine(Routine_FloorStart());
	}

	void AddStates()
	{
		sm.AddState(EnState.None, "None");
		sm.AddState(EnState.TurnStart, "TurnStart", State_TurnStart_Enter);
		sm.AddState(EnState.WaitInput1, "WaitInput1", State_WaitInput1_Enter);
		sm.AddState(EnState.WaitInput2, "WaitInput2", null, null, State_WaitInput2_Update);
		sm.AddState(EnState.WaitInput3, "WaitInput3", State_WaitInput3_Enter, State_WaitInput3_Exit, State_WaitInput3_Update);
		sm.AddState(EnState.EnemyThink1, "EnemyThink1", State_EnemyThink1_Enter, State_EnemyThink1_Exit, State_EnemyThink1_Update);
		sm.AddState(EnState.EnemyThink2, "EnemyThink2", State_EnemyThink2_Enter, State_EnemyThink2_Exit, State_EnemyThink2_Update);
		sm.AddState(EnState.EnemyThink3, "EnemyThink3", State_EnemyThink3_Enter, State_EnemyThink3_Exit, State_EnemyThink3_Update);
		sm.AddState(EnState.WaitRoutine, "WaitRoutine", State_WaitRoutine_Enter, State_WaitRoutine_Exit, State_WaitRoutine_Update);
		sm.AddState(EnState.Fail, "Fail", () => routineUpdater.StartCoroutine(Routine_Fail()), null, routineUpdater_Update);
		sm.AddState(EnState.Result, "Result", () => routineUpdater.StartCoroutine(Routine_StageClear()), null, routineUpdater_Update);
		sm.AddState(EnState.TurnEnd, "TurnEnd", State_TurnEnd_Enter, State_TurnEnd_Exit, State_TurnEnd_Update);
		sm.AddState(EnState.FloorEnd, "FloorEnd", State_FloorEnd_Enter, State_FloorEnd_Exit, State_FloorEnd_Update);
		sm.AddState(EnState.CheckStairs, "CheckStairs", State_CheckStairs_Enter, State_CheckStairs_Exit, State_CheckStairs_Update);
		sm.AddState(EnState.CheckTrader, "CheckTrader", State_CheckTrader_Enter, State_CheckTrader_Exit, State_CheckTrader_Update);
		// Debug: the unit func test panel runs funcs by hand while the turn waits here.
		sm.AddState(EnState.TestUnitFunc, "TestUnitFunc");
	}

	void routineUpdater_Update()
	{
		routineUpdater.UpdateCoroutine();
	}

	/// <summary>
	/// The floor's play starts (or goes on after a continue or rescue): what was queued meanwhile
	/// (spawns, logs) plays, then the party's input.
	/// </summary>
	void State_TurnStart_Enter()
	{
		ToWaitRoutine(Routine_PlaySequence(EnState.WaitInput1));
	}

	/// <summary>
	/// The party's input of a turn begins: enemies waiting out their turn lag in the party's room
	/// get ready (they appear with the next sequence), members who have spent their acts get them
	/// back (as enemies do in EnemyThink2), the input sub state starts and WaitInput2 waits for the
	/// input.
	/// </summary>
	void State_WaitInput1_Enter()
	{
		CheckSpawnByTimeLag();
		foreach (var unit in unitManager.ownUnit.GroupMembers)
		{
			if (!unit.HasInturnAct)
			{
				unit.ResetPenaltyTurnIndex();
				unit.ResetInturnActIndex();
				if (!unit.HasInturnMove)
				{
					unit.ResetInturnMoveIndex();
				}
			}
		}
		waitInputSubState.Enter();
		sm.SwitchStateWithUpdate(EnState.WaitInput2);
	}
}
