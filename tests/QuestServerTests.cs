using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UniRx;
using UnityEngine;
using Xunit;

/// <summary>
/// Quests and tech quests against the game server stand-in, grouped by screen: the quest choice (QuestSelect*), the start
/// (QuestStartViewController), the end (the in-game scene's fail flow, ResultSceneController) and the tech quests. Each
/// job runs the game's code as its screen joins it, up to where the next screen or a dialog would open (no prefab exists).
/// </summary>
public class QuestServerTests
{
	static GameRuleManager Rules { get { return SingletonMonoBehaviour<GameRuleManager>.Instance; } }
	static UserModel User { get { return SingletonMonoBehaviour<UserManager>.Instance.User; } }
	static QuestSelectSceneModel Select { get { return Rules.QuestSelect; } }
	static IngameProgressManager Progresses { get { return SubInstanceOf<GameRuleManager, IngameProgressManager>.Instance; } }

	const int Sector = 1001;

	static Exception Run<T>(IObservable<T> stream, Action<T> onNext = null) { return GameServerTitleTests.Run(stream, onNext); }

	static T Result<T>(IObservable<T> stream)
	{
		T result = default(T);
		Assert.Null(Run(stream, r => result = r));
		return result;
	}

	/// <summary>Boots with the stand-in, past the tutorial (its last step, as the tutorial sends it), the player loaded as home loads it.</summary>
	static GameServer.Server BootPastTutorial()
	{
		var server = GameServerTitleTests.BootToHome();
		Assert.Null(Run(WWWHelper.RequestTutorial(9999)));
		Assert.Null(Run(Rules.LoadDataForHome()));
		Assert.False(User.IsInTutorial);
		return server;
	}

	/// <summary>The stream ends at the game's error dialog (a prefab this build lacks) after the stand-in answers the API with the code.</summary>
	static void ExpectError<T>(GameServer.Server server, IObservable<T> stream, string answered)
	{
		var count = server.Answered.Count;
		var emitted = false;
		var log = RebootPathTests.CaptureLog(() => {
			stream.Subscribe(_ => emitted = true, _ => { });
			EngineLoop.RunUntil(() => server.Answered.Count > count, 1200);
			EngineLoop.RunUntil(() => false, 30);
		});
		Assert.True(server.Answered.Count > count, log);
		Assert.Equal(answered, server.Answered.Last());
		Assert.False(emitted);
		Assert.Contains("Prefabs/Dialog/CommonDialog", log);
	}

	static object Call(object target, string method, params object[] args)
	{
		return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, args);
	}

	// ---- the quest choice ----

	/// <summary>QuestSelectViewContoller.TriggerNormal, then QuestSelectNormalViewController.whenSelect and QuestDetailNormalViewController.whenStart.</summary>
	static QuestList.BlockModel ChooseStory(int sectorId)
	{
		Select.Clear();
		Select.questList = QuestSelectSceneModel.CreateNormalQuest();
		Select.questType = QuestType.STORY;
		var block = Select.questList.Single(b => b.sectors.Any(s => s.id == sectorId));
		Select.selectQuest = block.id;
		Select.selectSector = Select.activeQuest.sectors.Single(s => s.id == sectorId);
		return block;
	}

	/// <summary>QuestSelectSupportViewController.OnActivated's request, then its whenSelect.</summary>
	static void ChooseSupporter(int friendId)
	{
		Select.friendList = Result(WWWHelper.RequestQuestList()).friends;
		Select.selectFriend = friendId;
	}

	[Fact]
	public void TheQuestListShowsTheSectorsWithThePlayersStateAndTheStandInsSupporters()
	{
		using (var server = BootPastTutorial()) {
			var block = ChooseStory(Sector);
			var master = server.Data("master/questBlocks").AsArray().Single(b => (int)b["sectorId"] == Sector);
			Assert.Equal((string)master["name"], block.name);
			Assert.Equal(QuestList.BlockModel.BLOCK_IS_NEW, block.type);
			var sector = Select.selectSector;
			var sectorMaster = server.Data("master/questSectors").AsArray().Single(s => (int)s["id"] == Sector);
			Assert.Equal((int)sectorMaster["stamina"], sector.stamina);
			Assert.Equal((int)sectorMaster["floorCount"], sector.end);
			Assert.Equal(UserModel.QUESTSTATE_NEW, sector.questState);

			ChooseSupporter(2001);
			var friends = server.Data("friends").AsArray();
			Assert.Equal(friends.Select(f => (int)f["playerId"]), Select.friendList.Select(f => f.id));
			var chosen = Select.SelectedFriend;
			Assert.Equal("Friend", chosen.name);
			Assert.True(chosen.friend);
			Assert.True(chosen.supportPoint > 0);
			Assert.True(chosen.GetLoginTimeSpan() > TimeSpan.Zero);

			// The player's state marks the list: a sector tried once reads as begun after the player is loaded again.
			server.Player["sectors"].AsArray().Add(System.Text.Json.Nodes.JsonNode.Parse("{\"id\":1,\"mapId\":0,\"sectorId\":" + Sector + ",\"state\":1}"));
			Assert.Null(Run(Rules.LoadDataForHome()));
			Select.NormalBlocks = null;
			Assert.Equal(QuestList.BlockModel.BLOCK_IS_NORMAL, ChooseStory(Sector).type);

			// Asked for by a player the stand-in does not know (no login yet: uid 0): its error code, the game's error dialog.
			typeof(GameRuleManager).GetProperty("Uid").SetValue(Rules, 0);
			ExpectError(server, WWWHelper.RequestQuestList(), "quest/list 10002");
		}
	}

	// ---- the start ----

	/// <summary>The menu scene's object (the quest screens live in it: MenuManager keeps the rescue target), holding only its controller.</summary>
	static void MenuScene()
	{
		new GameObject("MenuScene").AddComponent<MenuSceneController>();
		Assert.NotNull(SubInstanceOf<MenuSceneController, MenuManager>.Instance);
	}

	/// <summary>The start screen as QuestStartViewController.OnActivated leaves it: the chosen supporter as its friend unit (its prefab's objects absent, so not activated).</summary>
	static QuestStartViewController StartView()
	{
		var obj = new GameObject("QuestStartView");
		obj.SetActive(false);
		var view = obj.AddComponent<QuestStartViewController>();
		var friend = Select.SelectedFriend;
		typeof(QuestStartViewController).GetField("selectedFriendUnit", BindingFlags.Instance | BindingFlags.NonPublic)
			.SetValue(view, friend == null ? null : PlayerUnitModel.CreateFromFriend(friend));
		return view;
	}

	/// <summary>The start button (QuestStartViewController.TriggerStart's QuestStartStream) up to its checks' dialogs; the log of what it showed.</summary>
	static string PressStart(GameServer.Server server, QuestStartViewController view)
	{
		var count = server.Answered.Count;
		var log = RebootPathTests.CaptureLog(() => {
			((IObservable<Unit>)Call(view, "QuestStartStream")).Subscribe(_ => Assert.Fail("started"), _ => { });
			EngineLoop.RunUntil(() => false, 30);
		});
		Assert.Equal(count, server.Answered.Count);
		return log;
	}

	/// <summary>QuestStartStream after its confirm dialog's Yes: the start info saved, the start request, the reply applied (the stamina and
	/// the block's play taken, the block of the run saved, the quest state added), then the in-game scene asked for; the log of that ask.</summary>
	static QuestIngameConcepts.StartOperationResult StartAfterConfirm(QuestStartViewController view, out string log)
	{
		var stamina = Select.selectSector.stamina;
		var format = Select.QuestFormatType;
		Call(view, "SavePreStartInfo", format, false, 0);
		var info = Rules.StagePrepare.progress.preStartInfo;
		IObservable<QuestIngameConcepts.StartOperationResult> request;
		if (format == Types.QuestFormatType.StoryOrEvent) {
			User.SetQuestSectorState(info.sectorId, 1);
			request = WWWHelper.RequestQuestStart(info.sectorId, info.activeFriend.id, info.deckId, info.rescueTargetPlayerId, info.rescueTargetDeckId, 0);
		} else {
			request = WWWHelper.RequestTechQuestStart(info.deckId, info.techQuestId);
		}
		var res = Result(request);
		Assert.True(string.IsNullOrEmpty(res.textViewMessage));
		if (format == Types.QuestFormatType.StoryOrEvent) {
			User.ReduceQuestBlockState_PlayCount(Select.selectQuest);
		}
		SingletonMonoBehaviour<UserManager>.Instance.ConsumeStamina(stamina);
		Call(view, "SaveStartBlock", Rules.StagePrepare.progress, res);
		User.QuestState_AddWithAssert(res.playerQuestState);
		log = RebootPathTests.CaptureLog(() => {
			Rules.GotoIngame();
			EngineLoop.RunUntil(() => false, 30);
		});
		return res;
	}

	/// <summary>Each floor of the reply as the in-game scene's floor start takes it: the rooms joined into one floor, the rooms' enemies made units.</summary>
	static void GenerateFloors(QuestIngameConcepts.StartOperationResult res)
	{
		for (var i = 0; i < res.floors.Length; i++) {
			var rule = new IngameSceneController.IngameRule();
			rule.ConceptModel = new SectorConceptModel(res, rule);
			rule.floorIndex = i;
			rule.rnd = RandomWrapper.CreateXorshift(rule.FloorModel.pseed);
			rule.rndFloor = RandomWrapper.CreateXorshift(rule.FloorModel.fseed);
			var rooms = new List<IngameRoom>();
			IngameTileImage image = null;
			new IngameAutomaticGeneration().ConceptGenerate(rule, (w, h) => image = IngameTileImage.CreateEmpty(w, h),
				(x, y, size, room) => { rooms.Add(room); image.DrawImage(x * size, y * size, room.image); }, (pieces, x, y, room) => { });
			Assert.Equal(res.floors[i].rooms.Length, rooms.Count);
			Assert.Single(rooms, r => r.isStart);
			foreach (var room in rooms) {
				var enemies = SectorConceptModel.toEnemyList(room.ConceptRoom.normals.enemies, rule.FloorModel.floorLevelWidth);
				Assert.All(enemies, e => Assert.NotNull(SingletonMonoBehaviour<UnitManager>.Instance.BunitMasters[e.unitId]));
			}
		}
	}

	[Fact]
	public void TheStartTakesTheStaminaAndTheRepliesFloorsBecomeTheInGameScenesParameter()
	{
		using (var server = BootPastTutorial()) {
			MenuScene();
			ChooseStory(Sector);
			ChooseSupporter(3001);
			var view = StartView();

			// Too little stamina: the start button's own check offers the recovery dialog and sends nothing.
			var staminaBefore = (int)server.Player["stamina"];
			server.Player["stamina"] = 2;
			server.Player["staminaUpdateAt"] = GameServer.Server.Now();
			Assert.Null(Run(Rules.LoadDataForHome()));
			Assert.Contains("Prefabs/Dialog/StaminaRecoverConfirmDialog", PressStart(server, view));
			server.Player["stamina"] = staminaBefore;
			server.Player["staminaUpdateAt"] = "2026-01-01 00:00:00";
			Assert.Null(Run(Rules.LoadDataForHome()));
			// Enough: the button asks to confirm.
			Assert.Contains("Prefabs/Dialog/CommonDialog", PressStart(server, view));

			var cost = Select.selectSector.stamina;
			var stamina = User.curStamina;
			var res = StartAfterConfirm(view, out var log);

			Assert.Contains(ResourceHelper.GetScenePrefabPath(SceneHelper.GetPrefabName(Constants.Scene.Ingame)), log);
			var progress = Rules.StagePrepare.progress;
			Assert.Same(res, progress.playSector);
			Assert.Equal(IngameProgressStates.StartBlock, progress.State);
			Assert.Same(progress, Progresses.GetByDeckId(1));
			Assert.Equal(3001, progress.preStartInfo.activeFriend.id);
			Assert.Equal(Sector, res.startSector);
			Assert.Equal(3, res.floors.Length);
			Assert.Equal(3, res.floors.Select(f => f.fseed).Distinct().Count());
			Assert.All(res.floors, f => Assert.NotEmpty(f.rooms));
			Assert.True(res.isRescue);
			Assert.True(res.isContinue);
			Assert.Null(res.rescue);
			Assert.Equal(res.floors.Sum(f => f.rooms.Sum(r => r.normals.enemies.Length)), res.totalEnemyCount);
			GenerateFloors(res);
			// The stamina as the game takes it, and as the stand-in took it.
			Assert.Equal(stamina - cost, User.curStamina);
			Assert.Equal(stamina - cost, (int)server.Player["stamina"]);
			Assert.True(User.GetDeck(1).IsPlaying);
			Assert.Equal(Sector, User.GetQuestState(1).sectorId);
			Assert.Equal(UserModel.QUESTSTATE_CHALLENGED, User.GetQuestSectorState(Sector));

			// A sector that does not exist: the stand-in's error code, the game's error dialog; nothing is taken.
			ExpectError(server, WWWHelper.RequestQuestStart(9999, 3001, 1, 0, 0, 0), "quest/start 10001");
			Assert.Equal(stamina - cost, (int)server.Player["stamina"]);
		}
	}
}
