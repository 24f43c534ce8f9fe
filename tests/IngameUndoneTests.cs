using System.Collections.Generic;
using System.Linq;
using LitJson;
using Xunit;
using IngameSliceParam = BattleManager.IngameSliceParam;

/// <summary>What the in-game scene's floor start leaves to its rule, its progress and its units, as IngameSceneController.11 joins them: the treasure room choice, the resume of a floor's bonus box, the training drop gate.</summary>
public class IngameUndoneTests
{
	static StagePrepareModel Prepare
	{
		get { return SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare; }
	}

	static IngameProgressManager Progresses
	{
		get { return SubInstanceOf<GameRuleManager, IngameProgressManager>.Instance; }
	}

	/// <summary>Sector 7's story quest as the master and the quest start reply give it, started on the progress.</summary>
	static QuestIngameConcepts.StartOperationResult StartQuest(IngameProgressModel progress)
	{
		SingletonMonoBehaviour<MasterManager>.Instance.ImportQuestSectors(JsonMapper.ToObject<QuestSectorMasterModel[]>(
			"[{\"id\":7,\"roomSize\":10,\"riverLevel\":3,\"floorStart\":1,\"floorCount\":3,\"floorDirection\":0,\"tilesetId\":1}]"));
		var result = JsonMapper.ToObject<QuestIngameConcepts.StartOperationResult>("{\"startSector\":7,\"floors\":[{\"fseed\":1,\"pseed\":2,\"rooms\":[]}],\"bossFloors\":[]}");
		progress.playSector = result;
		progress.preStartInfo.questFormatType = Types.QuestFormatType.StoryOrEvent;
		Prepare.progress = progress;
		return result;
	}

	[Fact]
	public void TheTreasureRoomOfAFloorIsNotChosenAgainOnceUsed()
	{
		BootTests.StartFresh();
		var result = StartQuest(new IngameProgressModel());
		var rule = new IngameSceneController.IngameRule();
		rule.ConceptModel = new SectorConceptModel(result, rule);
		rule.rooms.Set(new[] { new IngameRoom { stageRoomId = 1, isStart = true }, new IngameRoom { stageRoomId = 2 }, new IngameRoom { stageRoomId = 3 } });

		// The floor start's choice, as Routine_LoadFloorStart makes it: rooms used under the floor's slot label are skipped.
		System.Func<int> choose = () =>
		{
			List<int> used;
			rule.roomHistogram.result.TryGetValue(rule.ConceptModel.SlotLabel, out used);
			var dropRoom = rule.rooms.FindCanSpawnTreasureRoom(used ?? new List<int>());
			if (dropRoom != null) { rule.treasureDropRoomId = dropRoom.uref.roomId; }
			return dropRoom == null ? 0 : dropRoom.uref.roomId;
		};

		Assert.Equal(2, choose());
		Assert.Equal(3, choose());
		Assert.Equal(0, choose());
	}

	[Fact]
	public void AResumedFloorGivesItsBonusBoxWithTheLookItHad()
	{
		BootTests.BootToDebugStart();
		UnitBoxTests.SetUser("[]", "[]");
		StartQuest(Progresses.Create(1));
		// The floor's box as FloorStart's slot left it: the map's item in the PLUSV box; the empty backup box looks 0.
		var endRoom = IngameState.FloorArguments.endRoom;
		endRoom.uref.roomId = 4;
		endRoom.bonusItemId = 501;
		endRoom.bonusItemNum = 1;
		endRoom.bonusKind = MapBonusKind.Item;
		endRoom.button = new IngameSliceParam(new BattleManager.BonusButton { itemId = 501, itemNum = 1, bonusKind = MapBonusKind.Item }, Defs.BonusBoxVisual.PLUSV).button;
		Progresses.Save();

		// The app comes back: the save data is read again and the quest's progress taken up.
		SingletonMonoBehaviour<SaveManager>.Instance.Load();
		Prepare.progress = Progresses.GetByDeckId(1);
		var resumed = IngameState.FloorArguments.endRoom;
		// Routine_LoadFloorStart's resume: both slots are made from the kept box.
		var real = new IngameSliceParam(resumed.button, resumed.button.visual);
		var backup = new IngameSliceParam(resumed.button, resumed.GetBackupVisual());

		Assert.NotSame(endRoom, resumed);
		Assert.Equal(4, resumed.uref.roomId);
		Assert.Equal(501, real.button.itemId);
		Assert.Equal(Defs.BonusBoxVisual.PLUSV, real.button.visual);
		Assert.Equal(0, backup.button.visual);

		// A new quest with the deck starts without a box.
		Prepare.progress = Progresses.Create(1);
		Assert.Equal(0, IngameState.FloorArguments.endRoom.bonusItemId);
	}

	[Fact]
	public void ATrainingWaveDropsOnlyWhenTheLeaderHasTheAbilitiesItNames()
	{
		BootTests.StartFresh();
		SingletonMonoBehaviour<MasterManager>.Instance.UnitGrowMasterManager.Import(JsonMapper.ToObject<UnitGrowMasterBaseModel[]>("[]"));
		var units = SingletonMonoBehaviour<UnitManager>.Instance;
		units.ImportUnit(JsonMapper.ToObject<UnitMasterBaseModel[]>("[{\"id\":2,\"elemId\":2,\"lvMax\":10,\"hpMin\":100,\"hpMax\":100},{\"id\":3,\"elemId\":1,\"lvMax\":10,\"hpMin\":100,\"hpMax\":100}]"));
		units.ImportUnitAbility(JsonMapper.ToObject<UnitAbilityMasterBaseModel[]>("[{\"id\":7001,\"name\":\"A\"},{\"id\":7002,\"name\":\"B\"}]"));
		units.ImportUnitEquipAbility(JsonMapper.ToObject<UnitEquipAbilityMasterBaseModel[]>(
			"[{\"unitId\":2,\"ability1Id\":7001,\"ability2Id\":7002},{\"unitId\":3,\"ability1Id\":7001}]"));
		var wave = new TrainingMasterModel.Wave { conditionType = Defs.TrainingQuestType.ACTIVE_ABILITY_IDENTIFICATION, conditionPrm3 = "7001,7002" };

		// The gate as Routine_LoadFloorStart applies it to the own leader: every listed ability id must be the leader's.
		System.Func<int, bool> drops = unitId =>
		{
			var has = IngameUnitPieceController.Create(new PlayerUnitModel(1, unitId, 1, 0), 1).GetActiveAbilityIdList();
			return wave.conditionPrm3.Split(',').All(id => has.Contains(int.Parse(id)));
		};

		Assert.True(drops(2));
		Assert.False(drops(3));
	}
}
