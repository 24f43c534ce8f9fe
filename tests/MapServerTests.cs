using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UniRx;
using UnityEngine;
using Xunit;

/// <summary>The map screens against the game server stand-in: making maps, friends' maps and a map's quest.</summary>
public class MapServerTests
{
	static UserModel User { get { return SingletonMonoBehaviour<UserManager>.Instance.User; } }
	static QuestSelectSceneModel QuestSelect { get { return SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect; } }
	static SettingManager.SettingsModel Settings { get { return SingletonMonoBehaviour<SettingManager>.Instance.Settings; } }

	/// <summary>Boots to home as a player who has finished the tutorial (the stand-in's state, not player.json, says
	/// so) and reaches the map gate with the gems the server keeps.</summary>
	static GameServer.Server BootToMaps()
	{
		var server = GameServerTitleTests.BootToHome();
		server.Player["tutorialId"] = 9999;
		Assert.Null(GameServerTitleTests.Run(SingletonMonoBehaviour<GameRuleManager>.Instance.LoadDataForHome()));
		Assert.Equal((int)server.Player["gem"], User.gem);
		return server;
	}

	/// <summary>Runs one of WWWHelper's request coroutines to its end; its reply.</summary>
	static T Request<T>(Func<Action<T>, IEnumerator> request) where T : class
	{
		T reply = null;
		Assert.Null(GameServerTitleTests.Run(Observable.FromCoroutine(() => request(r => reply = r))));
		Assert.NotNull(reply);
		return reply;
	}

	static T Single<T>(IObservable<T> stream)
	{
		T reply = default(T);
		Assert.Null(GameServerTitleTests.Run(stream, r => reply = r));
		return reply;
	}

	/// <summary>A request whose error the game shows: the log up to the error dialog.</summary>
	static string ErrorDialog(GameServer.Server server, Action request)
	{
		var count = server.Answered.Count;
		return RebootPathTests.CaptureLog(() => {
			request();
			Assert.True(EngineLoop.RunUntil(() => server.Answered.Count > count, 1200));
			EngineLoop.RunUntil(() => false, 30);
		});
	}

	static JsonObject ServerMap(GameServer.Server server, long id)
	{
		return server.Player["maps"].AsArray().OfType<JsonObject>().FirstOrDefault(m => (long)m["map"]["id"] == id);
	}

	[Fact]
	public void TheItemScreenMakesAndRemakesMapsAndTheDetailGetsAndDeletesThem()
	{
		using (var server = BootToMaps()) {
			var userManager = SingletonMonoBehaviour<UserManager>.Instance;
			// MapSelectItemViewController.CreateMap: a new map (no base) with a map item, paid with coins.
			var coin = User.coin;
			var made = Request<MapOperation.MapCreateResult>(then => WWWHelper.RequestMapCreate(
				new MapOperation.MapCreateRequest { mid = 0, items = new[] { 301 }, isCoin = 1 }, then));
			Assert.NotEqual(coin, made.coin);
			Assert.Equal(0, made.result.create.map.reincarnate);
			userManager.AddMapCreateCount();
			User.gem = made.gem;
			User.coin = made.coin;
			User.SetPlayerMap(made.result.create);
			User.AddItemCount(301, -1);
			var newId = made.result.create.map.id;
			Assert.Equal(coin - Settings.map_CreateCoinBase, User.coin);
			Assert.Equal(1, userManager.GetMapCreateCount());
			Assert.Equal(new[] { 101L, newId }, User.maps.Select(m => m.map.id).ToArray());
			Assert.Equal(new[] { 301 }, User.GetPlayerMap(newId).param.treasures);
			Assert.Equal(1, User.GetItemCount(301));
			Assert.Equal(1, (int)server.Player["items"].AsArray().First(i => (int)i["itemId"] == 301)["count"]);

			// The remake of map 101 with a rebirth item, paid with gems: the base and its quest states go,
			// the new map is one rebirth further (the regenerate view's case).
			var gem = User.gem;
			var baseMap = User.GetPlayerMap(101).map;
			var remade = Request<MapOperation.MapCreateResult>(then => WWWHelper.RequestMapCreate(
				new MapOperation.MapCreateRequest { mid = baseMap.id, items = new[] { 302 }, isCoin = 0 }, then));
			Assert.Equal(gem - Settings.map_CreateCost, remade.gem);
			Assert.Equal(1, remade.result.create.map.reincarnate);
			User.gem = remade.gem;
			User.DeletePlayerMap(baseMap.id);
			User.QuestState_ClearByMapId(baseMap.id);
			User.SetPlayerMap(remade.result.create);
			Assert.Null(User.GetPlayerMap(101));
			Assert.Null(ServerMap(server, 101));
			Assert.Equal(baseMap.mapPattern, User.GetPlayerMap(remade.result.create.map.id).map.mapPattern);

			// MapDetailListRankersController's refresh: map/get replaces a map the player holds.
			var got = Single(WWWHelper.RequestMapGet(newId));
			Assert.Equal(User.GetPlayerMap(newId).map.mapName, got.map.mapName);
			// RankingViewController: a ranked friend's map is fetched for its detail, not kept.
			var ranked = Single(WWWHelper.RequestMapGet(501));
			Assert.Equal("Friend", ranked.param.rankers.Single().name);
			Assert.Null(User.GetPlayerMap(501));

			// MapFullDetailViewController.TriggerDelete on the player's own map.
			Request<WWWModel>(then => WWWHelper.RequestMapDelete(newId, then));
			User.DeletePlayerMap(newId);
			User.QuestState_ClearByMapId(newId);
			Assert.Null(ServerMap(server, newId));
			Assert.Single(User.maps);

			// A map item the player no longer has: the stand-in refuses, the game shows its error dialog.
			var log = ErrorDialog(server, () => Observable.FromCoroutine(() => WWWHelper.RequestMapCreate(
				new MapOperation.MapCreateRequest { items = new[] { 302 }, isCoin = 1 }, _ => Assert.Fail("accepted"))).Subscribe());
			Assert.Contains("Prefabs/Dialog/CommonDialog", log);
			Assert.Equal("map/create 10001", server.Answered.Last());
			Assert.Single(server.Player["maps"].AsArray());
		}
	}

	[Fact]
	public void AFriendsMapsAreListedCopiedAndSupplied()
	{
		using (var server = BootToMaps()) {
			// MapSelectFriendViewController.OnActivated: the friends who lend maps.
			var friends = Request<MapOperation.MapFriendListResult>(WWWHelper.RequestMapFriendList).friends;
			var friend = friends.Single();
			Assert.Equal("Friend", friend.playerName);
			Assert.Equal(Settings.map_FriendMapPlayLimit, friend.countRemain);

			// whenSelect keeps the friend; MapSelectFriendMapViewController asks for that friend's maps.
			QuestSelect.selectMapFriend = friend.playerId;
			var lent = Request<MapOperation.MapFriendMapResult>(then => WWWHelper.RequestMapFriendMap(QuestSelect.selectMapFriend, then));
			Assert.Equal(new long[] { 501, 502 }, lent.maps.Select(m => m.map.id).ToArray());
			Assert.Equal("map_count_remain_03", Constants.FriendMapCountRemain_SpriteNames[lent.countRemain]);

			// MapFullDetailViewController.TriggerCopy on the friend's map: the copy is the player's, for gems.
			var gem = User.gem;
			var copy = Request<MapOperation.MapCopyResult>(then => WWWHelper.RequestMapCopy(lent.maps[0].map.id, then)).result;
			User.SetPlayerMap(copy);
			User.gem -= Settings.map_CopyCost;
			Assert.Equal(501, copy.map.originalId);
			Assert.Equal(User.id, copy.map.playerId);
			Assert.Equal((int)server.Player["gem"], User.gem);
			Assert.Equal(gem - Settings.map_CopyCost, User.gem);

			// TriggerSupply on the copy: more plays for gems.
			var mapModel = User.GetPlayerMap(copy.map.id);
			var plays = mapModel.map.playCount;
			Request<WWWModel>(then => WWWHelper.RequestMapSupply(mapModel.map.id, then));
			mapModel.map.playCount += Settings.map_SupplyPlayCount;
			User.gem -= Settings.map_SupplyCost;
			Assert.Equal(plays + Settings.map_SupplyPlayCount, (int)ServerMap(server, copy.map.id)["map"]["playCount"]);
			Assert.Equal((int)server.Player["gem"], User.gem);

			// The maps of a friend who does not exist: the stand-in's PlayerNotFound and the game's error dialog.
			var log = ErrorDialog(server, () => Observable.FromCoroutine(() => WWWHelper.RequestMapFriendMap(9999, _ => Assert.Fail("accepted"))).Subscribe());
			Assert.Contains("Prefabs/Dialog/CommonDialog", log);
			Assert.Equal("map/fmap 10002", server.Answered.Last());
		}
	}

	/// <summary>The quest start screen (its prefab absent), for its steps that save the quest's progress.</summary>
	sealed class QuestStartView
	{
		readonly QuestStartViewController view;

		public QuestStartView()
		{
			var obj = new GameObject("QuestStartView");
			obj.SetActive(false);
			view = obj.AddComponent<QuestStartViewController>();
		}

		public void Call(string name, params object[] args)
		{
			typeof(QuestStartViewController).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(view, args);
		}
	}

	/// <summary>The map screens' choices up to the quest start screen: the map (MapFullDetailViewController.TriggerPlay),
	/// its first sector (MapSelectSectorViewController) and the friend's unit (quest/list's supporter).</summary>
	static void ChooseMap(PlayerMapModel map, int deckId)
	{
		QuestSelect.Clear();
		QuestSelect.questType = 3;
		QuestSelect.activeMapData = map;
		QuestSelect.isMapGrow = 0;
		var floors = SingletonMonoBehaviour<MasterManager>.Instance.GetMapFloorSectorMasters(1).Values.First();
		QuestSelect.selectSector = new QuestList.SectorModel { questType = 1, id = floors[0].sectorId, blockId = map.map.id, stamina = floors.Max(f => f.stamina) };
		QuestSelect.friendList = new[] { new QuestList.FriendModel { id = 2001, name = "Friend", leaderId = 2, leaderLevel = 5, level = 8, friend = true, lastLogin = DateTime.Now } };
		QuestSelect.selectFriend = 2001;
		User.activeDeckId = deckId;
	}

	[Fact]
	public void TheQuestStartScreenSkipsStartsAndRestartsAMapsQuest()
	{
		using (var server = BootToMaps()) {
			var rules = SingletonMonoBehaviour<GameRuleManager>.Instance;
			var progresses = SubInstanceOf<GameRuleManager, IngameProgressManager>.Instance;
			var view = new QuestStartView();

			// SkipStream on the friend's map: the result scene is asked for with the skip's result.
			var lent = Request<MapOperation.MapFriendMapResult>(then => WWWHelper.RequestMapFriendMap(2001, then));
			ChooseMap(lent.maps[0], 1);
			view.Call("SavePreStartInfo", Types.QuestFormatType.Map, true, 0);
			var info = rules.StagePrepare.progress.preStartInfo;
			var log = RebootPathTests.CaptureLog(() => {
				var skipped = Single(WWWHelper.RequestMapSkip(info.activeFriend.id, info.deckId, info.mapId, info.sectorId, QuestSelect.isMapGrow, info.activeFriend, 0, 0));
				rules.StageResult = new StageResultModel { isCleared = true, isSkiped = true, apiResult = skipped };
				SingletonMonoBehaviour<SceneManager>.Instance.StartScene(Constants.Scene.Result);
				EngineLoop.RunUntil(() => false, 30);
			});
			Assert.Contains(ResourceHelper.GetScenePrefabPath(SceneHelper.GetPrefabName(Constants.Scene.Result)), log);
			var result = rules.StageResult.apiResult;
			Assert.True(result.commonResult.skiped);
			Assert.Equal(501, result.commonResult.playerMap.map.id);
			Assert.Equal(1200, result.scoreResult.highScore);
			Assert.Equal(User.coin, result.clearResult.afterCoin);
			Assert.Empty(server.Player["questStates"].AsArray());

			// QuestStartStream on the player's own map, deck 1: map/start's sector turned into the in-game
			// scene's floors by QuestDataHelper.Convert, then the in-game scene is asked for.
			ChooseMap(User.GetPlayerMap(101), 1);
			view.Call("SavePreStartInfo", Types.QuestFormatType.Map, false, 0);
			info = rules.StagePrepare.progress.preStartInfo;
			var stamina = User.curStamina;
			log = RebootPathTests.CaptureLog(() => {
				var start = Single(WWWHelper.RequestMapStart(info.activeFriend.id, info.deckId, info.mapId, info.sectorId, QuestSelect.isMapGrow, 0));
				Assert.True(string.IsNullOrEmpty(start.textViewMessage));
				SingletonMonoBehaviour<UserManager>.Instance.ConsumeStamina(QuestSelect.selectSector.stamina);
				view.Call("SaveStartBlock", rules.StagePrepare.progress, start);
				User.QuestState_AddWithAssert(start.playerQuestState);
				rules.GotoIngame();
				EngineLoop.RunUntil(() => false, 30);
			});
			var ingamePrefab = ResourceHelper.GetScenePrefabPath(SceneHelper.GetPrefabName(Constants.Scene.Ingame));
			Assert.Contains(ingamePrefab, log);
			var sector = rules.StagePrepare.progress.playSector;
			Assert.Equal("Player's Den", sector.mapName);
			Assert.Equal(new[] { 1, 2, 3 }, sector.floors.Select(f => f.floorLevel).ToArray());
			Assert.All(sector.floors, f => Assert.Equal(3, f.rooms.Length));
			// The map's one enemy kind, the floor's enemyCount of them, and its treasure, spread over the rooms.
			Assert.All(sector.floors, f => Assert.Equal(3, f.rooms.SelectMany(r => r.normals.enemies).Where(e => e.unitId == 20001).Sum(e => e.pop)));
			Assert.All(sector.floors, f => Assert.Equal(new[] { 101 }, f.rooms.SelectMany(r => r.normals.items).Select(t => t.itemId).ToArray()));
			Assert.Equal(stamina - QuestSelect.selectSector.stamina, User.curStamina);
			Assert.True(User.GetDeck(1).QuestState.IsMapQuest);
			Assert.Equal(101, (long)server.Player["questStates"][0]["mapId"]);

			// QuestRestartStream on deck 2, whose start was answered but whose block was never saved (the app
			// stopped): after the reboot's reload, map/restart gives the block again.
			ChooseMap(User.GetPlayerMap(101), 2);
			view.Call("SavePreStartInfo", Types.QuestFormatType.Map, false, 0);
			info = rules.StagePrepare.progress.preStartInfo;
			Single(WWWHelper.RequestMapStart(info.activeFriend.id, info.deckId, info.mapId, info.sectorId, 0, 0));
			Assert.Null(GameServerTitleTests.Run(rules.LoadDataForHome()));
			User.activeDeckId = 2;
			var deck = User.ActiveDeck;
			var progress = progresses.GetByDeckId(deck.deckId);
			Assert.True(deck.QuestState.IsMapQuest);
			Assert.Equal(2, progress.state);
			log = RebootPathTests.CaptureLog(() => {
				var restart = Single(WWWHelper.RequestMapRestart(progress.preStartInfo.deckId, true));
				view.Call("SaveStartBlock", progress, restart);
				rules.StagePrepare.Clear();
				rules.StagePrepare.progress = progresses.GetByDeckId(deck.deckId);
				rules.GotoIngame();
				EngineLoop.RunUntil(() => false, 30);
			});
			Assert.Contains(ingamePrefab, log);
			Assert.Equal(IngameProgressStates.StartBlock, rules.StagePrepare.progress.State);
			Assert.Equal(2, rules.StagePrepare.progress.playSector.playerQuestState.deckId);
			Assert.Equal(3, rules.StagePrepare.progress.playSector.floors.Length);

			// A map that is gone (the stand-in's BadParameter): the game's error path ends at the error dialog.
			log = ErrorDialog(server, () => WWWHelper.RequestMapStart(2001, 1, 999, 1, 0, 0).Subscribe(_ => Assert.Fail("accepted"), rules.CatchForReboot));
			Assert.Contains("Prefabs/Dialog/CommonDialog", log);
			Assert.Equal("map/start 10001", server.Answered.Last());
		}
	}
}
