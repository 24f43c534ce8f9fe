using System;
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
	internal static GameServer.Server BootPastTutorial()
	{
		var server = GameServerTitleTests.BootToHome();
		Assert.Null(Run(WWWHelper.RequestTutorial(Defs.TutorialStepId.Finish)));
		Assert.Null(Run(Rules.LoadDataForHome()));
		Assert.False(User.IsInTutorial);
		return server;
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

			// The player's state marks the list: a sector tried once reads as begun after the player is loaded again.
			server.Player["sectors"].AsArray().Add(System.Text.Json.Nodes.JsonNode.Parse("{\"id\":1,\"mapId\":0,\"sectorId\":" + Sector + ",\"state\":1}"));
			Assert.Null(Run(Rules.LoadDataForHome()));
			Select.NormalBlocks = null;
			Assert.Equal(QuestList.BlockModel.BLOCK_IS_NORMAL, ChooseStory(Sector).type);
		}
	}

	// ---- the start ----

	/// <summary>The menu scene's object (the quest screens live in it: MenuManager keeps the rescue target, MenuUIManager opens the menu
	/// UIs under it), holding only its controller and its UI manager.</summary>
	internal static void MenuScene()
	{
		new GameObject("MenuScene", typeof(MenuUIManager), typeof(MenuSceneController));
		Assert.NotNull(SubInstanceOf<MenuSceneController, MenuManager>.Instance);
	}

	/// <summary>The start screen as QuestStartViewController.OnActivated leaves it: the chosen supporter as its friend unit (its prefab's objects absent, so not activated).</summary>
	internal static QuestStartViewController StartView()
	{
		var obj = new GameObject("QuestStartView");
		obj.SetActive(false);
		var view = obj.AddComponent<QuestStartViewController>();
		var friend = Select.SelectedFriend;
		typeof(QuestStartViewController).GetField("selectedFriendUnit", BindingFlags.Instance | BindingFlags.NonPublic)
			.SetValue(view, friend == null ? null : PlayerUnitModel.CreateFromFriend(friend));
		return view;
	}

	/// <summary>The start screen as MenuFactory makes it, its prefab stood in for: the buttons, sprites and labels its fields name, and its
	/// waiting window (the game's QuestStartWaitingController with its own).</summary>
	static QuestStartViewController StartScreen()
	{
		var prefab = GameServerTitleTests.StandIn<QuestStartViewController>(ResourceHelper.GetMenuPrefabPath("QuestStartView"), typeof(tk2dSprite),
			typeof(TextMesh), typeof(BoxCollider), typeof(tk2dUIItem), typeof(UITouchController), typeof(UIButtonGrayout));
		var waiting = GameServerTitleTests.StandIn<QuestStartWaitingController>("(stand-in)/QuestStartWaiting", typeof(TextMesh), typeof(tk2dSprite));
		waiting.transform.SetParent(prefab.transform, false);
		UnityEngine.Object.DestroyImmediate(prefab.transform.Find("waitingWindow").gameObject);
		new GameObject("page", typeof(TextMesh)).transform.SetParent(prefab.transform.Find("swipeView"), false);
		typeof(QuestStartViewController).GetField("waitingWindowObj", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(prefab.GetComponent<QuestStartViewController>(), waiting);
		return MenuFactory.CreateQuestStartView();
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

	/// <summary>The one dialog of the type open now.</summary>
	internal static T OpenDialog<T>() where T : DialogController
	{
		return Assert.Single(UnityEngine.Object.FindObjectsOfType<T>(), d => d.gameObject.activeInHierarchy);
	}

	/// <summary>With the common dialog stood in for (the objects its fields name, each with a label), runs the action and presses the Yes
	/// (TriggerButton2) of the dialog it opened, then runs until done. The log of the action and what followed the Yes.</summary>
	internal static string AnswerYes(Action action, Func<bool> done)
	{
		var prefab = GameServerTitleTests.StandIn<CommonDialogController>("Prefabs/Dialog/CommonDialog", typeof(ShadowTextController), typeof(TextMeshController));
		try {
			return RebootPathTests.CaptureLog(() => {
				action();
				EngineLoop.RunUntil(() => false, 30);
				Call(OpenDialog<CommonDialogController>(), "TriggerButton2");
				Assert.True(EngineLoop.RunUntil(done, 1200));
				EngineLoop.RunUntil(() => false, 30);
			});
		} finally {
			UnityEngine.Object.DestroyImmediate(prefab);
		}
	}

	/// <summary>The start screen's stream (QuestStartStream, QuestRestartStream) answered Yes at its confirm dialog and run to its end; the log.</summary>
	internal static string AfterConfirm(QuestStartViewController view, string stream)
	{
		Exception error = null;
		var done = false;
		var log = AnswerYes(() => ((IObservable<Unit>)Call(view, stream)).Subscribe(_ => done = true, e => error = e), () => done || error != null);
		Assert.Null(error);
		return log;
	}

	/// <summary>The start button (QuestStartStream) answered Yes at its confirm dialog: the game saves the start info, asks for the start,
	/// applies the reply (the stamina and the block's play taken, the block of the run saved, the quest state added) and asks for the in-game
	/// scene; the log of that.</summary>
	internal static QuestIngameConcepts.StartOperationResult StartAfterConfirm(QuestStartViewController view, out string log)
	{
		log = AfterConfirm(view, "QuestStartStream");
		return Rules.StagePrepare.progress.playSector;
	}

	/// <summary>The skip button (QuestStartViewController.TriggerSkip's SkipStream) with the skip dialog's prefab stood in for (the game's
	/// QuestSkipDialogController with its labels, its three buttons and the item count box its field places), answered at its skip button
	/// without the item: the game saves the start info, asks for the skip, takes the stamina, keeps the skip as the stage's result and asks
	/// for the result scene; the log of that.</summary>
	internal static StageResultModel SkipAfterDialog(QuestStartViewController view, out string log)
	{
		var prefab = GameServerTitleTests.StandIn<QuestSkipDialogController>("Prefabs/Dialog/QuestSkipDialog", typeof(ShadowTextController),
			typeof(TextMeshController), typeof(BoxCollider), typeof(tk2dUIItem), typeof(UITouchController), typeof(UIButtonGrayout));
		prefab.transform.Find("uiItemCountBoxPrefab").gameObject.AddComponent<UIItemCountBox>();
		Exception error = null;
		var skipped = false;
		try {
			log = RebootPathTests.CaptureLog(() => {
				((IObservable<Unit>)Call(view, "SkipStream")).Subscribe(_ => skipped = true, e => error = e);
				EngineLoop.RunUntil(() => false, 30);
				Assert.True(OpenDialog<QuestSkipDialogController>().transform.Find("buttonObjs1").GetComponent<tk2dUIItem>().SimulateClick());
				Assert.True(EngineLoop.RunUntil(() => skipped || error != null, 1200));
				EngineLoop.RunUntil(() => false, 30);
			});
		} finally {
			UnityEngine.Object.DestroyImmediate(prefab);
		}
		Assert.Null(error);
		return Rules.StageResult;
	}

	[Fact]
	public void TheStartTakesTheStaminaAndSavesTheRunTheInGameSceneStartsFrom()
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
			StartAfterConfirm(view, out var log);

			Assert.Contains(ResourceHelper.GetScenePrefabPath(SceneHelper.GetPrefabName(Constants.Scene.Ingame)), log);
			var progress = Rules.StagePrepare.progress;
			Assert.Equal(IngameProgressStates.StartBlock, progress.State);
			Assert.Same(progress, Progresses.GetByDeckId(1));
			Assert.Equal(3001, progress.preStartInfo.activeFriend.id);
			// The stamina as the game takes it, and as the stand-in took it.
			Assert.Equal(stamina - cost, User.curStamina);
			Assert.Equal(stamina - cost, (int)server.Player["stamina"]);
			Assert.True(User.GetDeck(1).IsPlaying);
			Assert.Equal(Sector, User.GetQuestState(1).sectorId);
			Assert.Equal(UserModel.QUESTSTATE_CHALLENGED, User.GetQuestSectorState(Sector));
		}
	}

	// ---- the end ----

	/// <summary>A story quest of the sector started with deck 1 and the supporter (the start screen's flow after its confirm).</summary>
	internal static QuestIngameConcepts.StartOperationResult StartStory(int friendId)
	{
		ChooseStory(Sector);
		ChooseSupporter(friendId);
		return StartAfterConfirm(StartView(), out _);
	}

	/// <summary>The result scene (ResultSceneController.InitStream) on the in-game scene's StageResult: its request and what it applies, up to
	/// the first result view (the level view; a tech quest's, the score view), whose prefab this build lacks: the scene's view navigation is
	/// stood in for (its object with the game's ResultViewNavigation), and the stream is followed until it asks for that view's prefab.</summary>
	static void ResultScene(string firstView = "LevelView")
	{
		var obj = new GameObject("ResultScene");
		obj.SetActive(false);
		var scene = obj.AddComponent<ResultSceneController>();
		typeof(ResultSceneController).GetField("navigation", BindingFlags.Instance | BindingFlags.NonPublic)
			.SetValue(scene, new GameObject("Navigation").AddComponent<QuestResult.ResultViewNavigation>());
		var log = RebootPathTests.CaptureLog(() => Run((IObservable<Unit>)Call(scene, "InitStream")));
		Assert.Contains("GetPrefab: not found: " + ResourceHelper.GetResultPrefabPath(firstView), log);
	}

	static IObservable<SequenceResultType> RunState(IngameRequestStateBase state)
	{
		return Observable.Create<SequenceResultType>(observer => {
			state.StateResCallback = result => { observer.OnNext(result); observer.OnCompleted(); };
			return Observable.FromCoroutine(() => state.Routine_Run()).Subscribe(_ => { }, observer.OnError);
		});
	}

	[Fact]
	public void AClearedQuestsResultGivesTheCoinsDropsUnitsExpAndMissionsTheResultScreensRead()
	{
		using (var server = BootPastTutorial()) {
			MenuScene();
			var coin = User.coin;
			var exp = User.exp;
			var herbs = User.GetItemCount(101);
			var tickets = User.GetItemCount(MasterDataId.ItemGachaTicket);
			var unit1 = User.GetUnit(1);
			var (unit1Exp, unit1Level) = (unit1.exp, unit1.level);
			StartStory(3001);

			// What the in-game scene kept of the run: coins, a herb and a unit dropped, the third floor reached, exp earned.
			var quest = Rules.StagePrepare.progress.quest = new IngameProgress.Quest { dropCoin = 120, floorIndex = 2, score = 500, playerExp = 40 };
			quest.dropedItems.Add(new IngameProgress.DropedItem(101, 2, 0));
			quest.dropedItems.Add(new IngameProgress.DropedItem(10201, 1, 2));
			quest.playerUnits.Add(new IngameProgress.PlayerUnitPiece { playerUnitId = 1, earnedExp = 30 });
			// IngameSceneController.Routine_ToResult's result, then the result scene.
			Rules.StageResult = IngameSceneController.CreateResultForStartView(true);
			Assert.Equal(new[] { 1, 2 }, Rules.StageResult.sector.playerMissions.Select(m => m.missionId));
			ResultScene();

			Assert.Equal("quest/result 0", server.Answered.Last());
			var result = Rules.StageResult;
			Assert.True(result.isCleared);
			Assert.False(result.isSkiped);
			Assert.Equal(TextHelper.Get(23003), result.GetResultText());
			var clear = result.apiResult.clearResult;
			var common = result.apiResult.commonResult;
			// The drop view: coins and gems after, the units and items got, the supporter's tickets; the level view: exp after, the units' exp.
			Assert.Equal(User.gem, clear.afterGem);
			Assert.Equal(new[] { (101, 2) }, clear.items.Select(i => (i.itemId, i.getTotal)));
			var got = Assert.Single(clear.units);
			Assert.Equal((10201, 2), (got.unitId, got.level));
			Assert.Equal(MasterDataId.ItemSupportTicket, clear.sItem.itemId);
			Assert.True(clear.canRequest);
			Assert.Equal(exp + 40, common.afterExp);
			Assert.Equal(unit1Exp + 30, common.earnedUnits.Single(u => u.id == 1).exp);
			Assert.Equal(500, result.scoreResult.clearScore);
			// Applied by the result scene: the items after (the floor mission's reward, a gacha ticket, the herbs), the run's progress gone.
			Assert.Equal(herbs + 2, User.GetItemCount(101));
			Assert.Equal(tickets + 1, User.GetItemCount(MasterDataId.ItemGachaTicket));
			Assert.Null(Progresses.GetByDeckId(1));

			// Home loads the player again: the deck is free, the sector marked cleared in the list, and the units at the levels their exp
			// gives by the game's level table: the deck's unit a level up, the new unit at its drop level.
			Assert.Null(Run(Rules.LoadDataForHome()));
			Assert.False(User.GetDeck(1).IsPlaying);
			unit1 = User.GetUnit(1);
			Assert.Equal(UnitLevelHelper.GetLevelByExp(unit1), unit1.level);
			Assert.True(unit1.level > unit1Level);
			var dropped = User.GetUnitList().Single(u => u.unitId == 10201);
			Assert.Equal((2, 2), (dropped.level, UnitLevelHelper.GetLevelByExp(dropped)));
			Assert.Equal(coin + 120, User.coin);
			Select.NormalBlocks = null;
			Assert.Equal(QuestList.BlockModel.BLOCK_IS_CLEAR, ChooseStory(Sector).type);
			Assert.Equal(2, User.GetMission(1).state);

			// A friend's rescue: a start with the friend's waiting deck gives the rescue to the floors; the result with them rescued, their item.
			MenuManager.Instance.RescueFriendId = 2001;
			MenuManager.Instance.RescueDeck = 1;
			var res = StartStory(3001);
			Assert.Equal(("Friend", 1), (res.rescue.playerName, (int)res.rescue.deckId));
			Rules.StagePrepare.progress.quest = new IngameProgress.Quest { rescuePlayerId = 2001, rescueDeckId = 1 };
			Rules.StagePrepare.progress.quest.rescued.Add(res.rescue);
			Rules.StageResult = IngameSceneController.CreateResultForStartView(true);
			ResultScene();
			Assert.Equal((101, 2), (Rules.StageResult.apiResult.clearResult.rItem.itemId, Rules.StageResult.apiResult.clearResult.rItem.getTotal));
			Assert.Equal(herbs + 4, User.GetItemCount(101));
		}
	}

	/// <summary>A player still in the tutorial who clears the quest: the result scene sends the tutorial's step once, then the result once.</summary>
	[Fact]
	public void ATutorialPlayersClearSendsTheTutorialStepAndTheResultOnceEach()
	{
		using (var server = BootPastTutorial()) {
			MenuScene();
			StartStory(3001);
			// The player at the tutorial's quest step, set and sent as the tutorial's scenes do (the quest list shows a tutorial player only
			// the tutorial's block, which the data lacks, so the run was started first).
			User.tutorialId = 4000;
			Assert.Null(Run(WWWHelper.RequestTutorial(User.tutorialId)));
			Assert.True(User.IsInTutorial);
			Rules.StagePrepare.progress.quest = new IngameProgress.Quest { floorIndex = 2 };
			Rules.StageResult = IngameSceneController.CreateResultForStartView(true);
			var answered = server.Answered.Count;
			ResultScene();
			Assert.Equal(new[] { "tutorial 0", "quest/result 0" }, server.Answered.Skip(answered));
		}
	}

	[Fact]
	public void AFailedQuestContinuesForGemsAsksForRescueAndEndsInTheFailResult()
	{
		using (var server = BootPastTutorial()) {
			MenuScene();
			var gem = User.gem;
			StartStory(2001);

			// The fail flow's continue: the price in gems, the continue counted.
			Assert.Equal(SequenceResultType.Ok, Result(RunState(new IngameContinueStateRescue(true))));
			Assert.Equal(gem - SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingame_ContinueGem, User.gem);
			Assert.Equal(1, User.GetQuestState(1).continuedCnt);
			Assert.True(Rules.StagePrepare.progress.IsInContinue);
			// Its rescue: the deck waits for a friend's rescue.
			Assert.Equal(SequenceResultType.Ok, Result(RunState(new IngameRescueStateRescue())));
			Assert.Equal(1, (int)server.Player["decks"][0]["rescue"]);

			// IngameSceneController.Routine_ToFailResult's result, then the result scene.
			Rules.StagePrepare.progress.quest = new IngameProgress.Quest { floorIndex = 1, playerExp = 15 };
			Rules.StageResult = IngameSceneController.CreateResultForStartView(false);
			Rules.StageResult.deckId = Rules.StagePrepare.progress.preStartInfo.deckId;
			ResultScene();
			Assert.Equal("quest/fail 0", server.Answered.Last());
			Assert.False(Rules.StageResult.isCleared);
			Assert.Equal(TextHelper.Get(23001), Rules.StageResult.GetResultText());
		}
	}

	[Fact]
	public void ASkipClearsAtOnceARestartGetsTheRunBackAndAResetEndsIt()
	{
		using (var server = BootPastTutorial()) {
			MenuScene();
			// The skip: its request, the stamina, the result scene asked for; the result scene then shows the skip with no request of its own.
			ChooseStory(Sector);
			ChooseSupporter(2001);
			var view = StartView();
			var stamina = User.curStamina;
			var skipped = SkipAfterDialog(view, out var log);
			Assert.Contains(ResourceHelper.GetScenePrefabPath(SceneHelper.GetPrefabName(Constants.Scene.Result)), log);
			Assert.Equal("quest/skip 0", server.Answered.Last());
			Assert.True(skipped.isCleared);
			Assert.True(skipped.isSkiped);
			Assert.Equal(stamina - Select.selectSector.stamina, User.curStamina);
			var answered = server.Answered.Count;
			ResultScene();
			Assert.Equal(answered, server.Answered.Count);
			Assert.Equal(TextHelper.Get(23004), Rules.StageResult.GetResultText());
			// Home loads the player again: the stamina stays taken, the sector cleared, no quest on the deck.
			Assert.Null(Run(Rules.LoadDataForHome()));
			Assert.Equal(stamina - Select.selectSector.stamina, User.curStamina);
			Assert.Equal(UserModel.QUESTSTATE_CLEAR, User.GetQuestSectorState(Sector));
			Assert.False(User.GetDeck(1).IsPlaying);

			// A start whose reply was lost (the app stopped): the deck plays on the stand-in and the saved run waits at its pre-start.
			ChooseStory(Sector);
			ChooseSupporter(2001);
			Call(view, "SavePreStartInfo", Types.QuestFormatType.StoryOrEvent, false, 0);
			var info = Rules.StagePrepare.progress.preStartInfo;
			var lost = Result(WWWHelper.RequestQuestStart(info.sectorId, info.activeFriend.id, info.deckId, 0, 0, 0));
			Assert.Null(Run(Rules.LoadDataForHome()));
			Assert.True(User.GetDeck(1).IsPlaying);
			// QuestRestartStream answered Yes at its confirm: the run's data asked for again, saved with the block, the in-game scene asked for.
			Assert.Equal(IngameProgressStates.PreStart, Progresses.GetByDeckId(1).State);
			log = AfterConfirm(view, "QuestRestartStream");
			Assert.Contains(ResourceHelper.GetScenePrefabPath(SceneHelper.GetPrefabName(Constants.Scene.Ingame)), log);
			Assert.Equal("quest/restart 0", server.Answered.Last());
			var progress = Rules.StagePrepare.progress;
			Assert.Same(Progresses.GetByDeckId(1), progress);
			Assert.Equal(lost.floors.Select(f => f.fseed), progress.playSector.floors.Select(f => f.fseed));
			Assert.Equal(IngameProgressStates.StartBlock, progress.State);

			// The reset: the restart (home's resume route) with the saved run gone (the save data cleared), pressed on the start screen
			// (MenuFactory's, its prefab stood in for): the game tells it at its notice, has the stand-in end the deck's quest and sets
			// the waiting window and the buttons again, on the deck as it still holds it (playing: the restart offered again).
			Rules.ClearSaveData();
			Select.questStartRoute = Types.QuestStartRoute.Restart;
			var screen = StartScreen();
			AnswerYes(() => screen.transform.Find("startButtonObj").GetComponent<tk2dUIItem>().SimulateClick(), () => server.Answered.Last() == "quest/reset 0");
			Assert.Empty(server.Player["questStates"].AsArray());
			Assert.Equal("infiltrate_icon_06", screen.transform.Find("startFontObj").GetComponent<tk2dSprite>().CurrentSprite.name);
			Assert.Equal("unit_organize_icon_07", screen.transform.Find("QuestStartWaiting/WaitingIconObj").GetComponent<tk2dSprite>().CurrentSprite.name);
			Assert.Null(Run(Rules.LoadDataForHome()));
			Assert.False(User.GetDeck(1).IsPlaying);
		}
	}

	// ---- the tech quests ----

	/// <summary>QuestSelectViewContoller.TriggerTech (its button shows when the setting techquest_IsEnable is on; the data leaves it off, as the ranking
	/// pages of an enabled tech quest need ranking rows 301, 302, 401, 402), QuestSelectTechViewController.whenSelect, QuestDetailTechViewController.whenStart.</summary>
	static QuestStartViewController ChooseTech()
	{
		Select.Clear();
		Select.questList = QuestSelectSceneModel.CreateTechQuest();
		Select.questType = QuestType.TECH;
		Select.selectQuest = Assert.Single(Select.questList).id;
		Select.selectSector = Select.activeQuest.sectors[0];
		Select.supportNpcId = SingletonMonoBehaviour<MasterManager>.Instance.TechquestScheduleMasters[Select.selectQuest].supportId;
		return StartView();
	}

	/// <summary>A tech run that ended on the floor with the score, as the in-game scene leaves it, then the result scene.</summary>
	static TechQuestOperation.TechQuestClearResult TechResult(int floor, int score)
	{
		Rules.StagePrepare.progress.quest = new IngameProgress.Quest { floorIndex = floor - 1, score = score };
		Rules.StageResult = IngameSceneController.CreateResultForStartView(false);
		ResultScene("ResultScoreView");
		return Rules.StageResult.techResult.commonResult;
	}

	[Fact]
	public void ATechQuestStartsFromTheTechListAndItsResultKeepsTheScoreTheFloorAndTheHighScore()
	{
		using (var server = BootPastTutorial()) {
			MenuScene();
			var view = ChooseTech();
			var techquest = server.Data("master/techquests").AsArray().Single();
			Assert.Equal((string)techquest["questName"], Select.activeQuest.name);
			Assert.Equal((int)techquest["questLevel"], Select.selectSector.end);
			var stamina = User.curStamina;
			var cost = Select.selectSector.stamina;
			Assert.True(cost > 0);

			// The start: the stand-in's sectors made one run by QuestDataHelper.Convert, the in-game scene asked for with it.
			var res = StartAfterConfirm(view, out var log);
			Assert.Contains(ResourceHelper.GetScenePrefabPath(SceneHelper.GetPrefabName(Constants.Scene.Ingame)), log);
			var progress = Rules.StagePrepare.progress;
			Assert.Equal(Types.QuestFormatType.Tech, progress.preStartInfo.questFormatType);
			Assert.Equal((int)techquest["id"], progress.preStartInfo.techQuestId);
			Assert.Equal((int)techquest["questLevel"], res.floors.Length);
			Assert.Equal((string)techquest["questName"], res.mapName);
			Assert.All(res.floors, f => Assert.NotEmpty(f.rooms));
			Assert.Equal(stamina - cost, User.curStamina);
			Assert.Equal(stamina - cost, (int)server.Player["stamina"]);
			Assert.True(User.GetDeck(1).QuestState.IsTechQuest);

			// The second floor reached with 700: the floor's first-reach reward, the score kept as the high score.
			var herbs = User.GetItemCount(101);
			var first = TechResult(2, 700);
			Assert.Equal("techquest/result 0", server.Answered.Last());
			Assert.Equal((101, 1), (first.floorFirstRewardItem.itemId, first.floorFirstRewardItem.cnt));
			Assert.Equal(herbs + 1, User.GetItemCount(101));
			Assert.Equal((700, 2, 1), (User.GetTechquestState(1).highScore, User.GetTechquestState(1).highFloor, User.GetTechquestState(1).playCount));
			Assert.Null(Progresses.GetByDeckId(1));

			// Again, the first floor with 300: no reward, the high score stays.
			Assert.Null(Run(Rules.LoadDataForHome()));
			StartAfterConfirm(ChooseTech(), out _);
			var second = TechResult(1, 300);
			Assert.Null(second.floorFirstRewardItem);
			Assert.Equal(700, Rules.StageResult.scoreResult.highScore);
			Assert.Equal((300, 700, 2, 2), (User.GetTechquestState(1).lastScore, User.GetTechquestState(1).highScore, User.GetTechquestState(1).highFloor, User.GetTechquestState(1).playCount));
		}
	}
}
