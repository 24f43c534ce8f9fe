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
		server.Player["tutorialId"] = Defs.TutorialStepId.Finish;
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

	static JsonObject ServerMap(GameServer.Server server, long id)
	{
		return server.Player["maps"].AsArray().OfType<JsonObject>().FirstOrDefault(m => (long)m["map"]["id"] == id);
	}

	/// <summary>The map-making confirm's prefab stood in for (the game's MapCreateConfirmUIController with the texts and the buttons its
	/// fields name) while the item screen (MapSelectItemViewController, its prefab absent: the base map, the items its drag area
	/// reported and a view navigation set on it) opens the confirm as its gauge's OK does; the button named is then pressed, and the screen's
	/// CreateMap runs until it asks for its next view. The confirm's prices as shown, whether coins could pay, and the log.</summary>
	static (string coin, string gem, bool coinEnabled, string log) MakeMap(GameServer.Server server, PlayerMapModel baseMap, int[] items, string button)
	{
		var prefab = GameServerTitleTests.StandIn<MapCreateConfirmUIController>(ResourceHelper.GetMenuPrefabPath("MapCreateConfirmUI"),
			typeof(TextMeshController), typeof(BoxCollider), typeof(tk2dUIItem), typeof(UITouchController));
		var screen = new GameObject("MapSelectItemView").AddComponent<MapSelectItemViewController>();
		var fields = new (string, object)[] {
			("playerMap", baseMap), ("baseMap", baseMap?.map), ("navigation", new GameObject("Navigation").AddComponent<MenuViewNavigation>()),
			("mapItemMasters", items.Select(id => SingletonMonoBehaviour<MasterManager>.Instance.ItemMasters[id]).ToArray()),
		};
		foreach (var (name, value) in fields) {
			(typeof(MapSelectItemViewController).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic)
				?? typeof(MenuViewController).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic)).SetValue(screen, value);
		}
		try {
			typeof(MapSelectItemViewController).GetMethod("ShowMapCreateConfirm", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(screen, null);
			var confirm = Assert.Single(UnityEngine.Object.FindObjectsOfType<MapCreateConfirmUIController>(), c => c.gameObject.activeInHierarchy);
			GameObject Child(string name) { return confirm.transform.Find(name).gameObject; }
			var shown = (Child("coinCostTextObj").GetComponent<TextMeshController>().Text, Child("gemCostTextObj").GetComponent<TextMeshController>().Text,
				Child("coinButtonObj").GetComponent<Collider>().enabled);
			var count = server.Answered.Count;
			var log = RebootPathTests.CaptureLog(() => {
				Assert.True(Child(button).GetComponent<tk2dUIItem>().SimulateClick());
				Assert.True(EngineLoop.RunUntil(() => server.Answered.Count > count, 1200));
				EngineLoop.RunUntil(() => false, 30);
			});
			return (shown.Item1, shown.Item2, shown.Item3, log);
		} finally {
			UnityEngine.Object.DestroyImmediate(prefab);
		}
	}

	[Fact]
	public void TheItemScreenMakesAndRemakesMapsAndTheDetailGetsAndDeletesThem()
	{
		using (var server = BootToMaps()) {
			QuestServerTests.MenuScene();
			var userManager = SingletonMonoBehaviour<UserManager>.Instance;
			// A new map (no base) with a map item, paid with coins at the price the confirm shows: CreateMap takes the coins and the item,
			// keeps the map and counts it on its gauge.
			var (coin, items, maps, created) = (User.coin, User.GetItemCount(301), User.maps.Count, userManager.GetMapCreateCount());
			var made = MakeMap(server, null, new[] { 301 }, "coinButtonObj");
			Assert.Contains("GetPrefab: not found: " + ResourceHelper.GetMenuPrefabPath("MapCreateView"), made.log);
			Assert.True(made.coinEnabled);
			Assert.Equal((coin - int.Parse(made.coin), items - 1, maps + 1, created + 1), (User.coin, User.GetItemCount(301), User.maps.Count, userManager.GetMapCreateCount()));
			var newMap = User.maps.Last();
			Assert.Equal(new[] { 301 }, newMap.param.treasures);

			// The remake of map 101 with a rebirth item: the confirm shows the reincarnation's prices and offers no coins (the settings
			// leave them off); paid with gems, the base goes and the new map, one rebirth further, is the regenerate view's.
			var gem = User.gem;
			var baseMap = User.GetPlayerMap(101);
			var remade = MakeMap(server, baseMap, new[] { 302 }, "gemButtonObj");
			Assert.Contains("GetPrefab: not found: " + ResourceHelper.GetMenuPrefabPath("MapReincarnateView"), remade.log);
			Assert.Equal((Settings.map_ReincarnateCoinBase.ToString(), Settings.map_ReincarnateCost.ToString(), false), (remade.coin, remade.gem, remade.coinEnabled));
			Assert.Equal(gem - int.Parse(remade.gem), User.gem);
			Assert.Null(User.GetPlayerMap(101));
			Assert.Equal(1, User.maps.Last().map.reincarnate);

			// MapDetailListRankersController's refresh: map/get replaces a map the player holds.
			var got = Single(WWWHelper.RequestMapGet(newMap.map.id));
			Assert.Equal(User.GetPlayerMap(newMap.map.id).map.mapName, got.map.mapName);

			// MapFullDetailViewController.TriggerDelete on the player's own map.
			Request<WWWModel>(then => WWWHelper.RequestMapDelete(newMap.map.id, then));
			Assert.Null(ServerMap(server, newMap.map.id));
		}
	}

	/// <summary>The map detail (MapFullDetailViewController, its prefab absent: the map its Setup keeps, a view navigation and its common part
	/// with the play count's label and button) with the item dialog stood in for (the game's CommonItemDialogController with its labels and
	/// item count box): the detail's button (the trigger named) answered Yes at its dialog, run until the stand-in has answered; the detail.</summary>
	static MapFullDetailViewController PressOnDetail(GameServer.Server server, PlayerMapModel map, string trigger)
	{
		GameServerTitleTests.StandIn<CommonItemDialogController>("Prefabs/Dialog/CommonItemDialog", typeof(ShadowTextController), typeof(TextMeshController))
			.transform.Find("uiItemCountBoxPrefab").gameObject.AddComponent<UIItemCountBox>();
		var screen = new GameObject("MapFullDetailView").AddComponent<MapFullDetailViewController>();
		var common = new GameObject("MapDetailCommon", typeof(tk2dTextMesh), typeof(UIButtonGrayout)).AddComponent<MapDetailCommonController>();
		common.transform.SetParent(screen.transform, false);
		var fields = new (object, string, object)[] { (screen, "mapModel", map), (common, "model", map), (common, "playCountLabel", common.GetComponent<tk2dTextMesh>()),
			(common, "playCountButton", common.GetComponent<UIButtonGrayout>()), (screen, "navigation", new GameObject("Navigation").AddComponent<MenuViewNavigation>()) };
		foreach (var (target, name, value) in fields) {
			(target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic) ?? typeof(MenuViewController).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic)).SetValue(target, value);
		}
		var count = server.Answered.Count;
		RebootPathTests.CaptureLog(() => {
			typeof(MapFullDetailViewController).GetMethod(trigger, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(screen, null);
			EngineLoop.RunUntil(() => false, 30);
			typeof(CommonItemDialogController).GetMethod("TriggerButton2", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(QuestServerTests.OpenDialog<CommonItemDialogController>(), null);
			Assert.True(EngineLoop.RunUntil(() => server.Answered.Count > count, 1200));
			EngineLoop.RunUntil(() => false, 30);
		});
		return screen;
	}

	[Fact]
	public void TheDetailCopiesAFriendsMapAndSuppliesTheCopy()
	{
		using (var server = BootToMaps()) {
			// MapFullDetailViewController.TriggerCopy on a map the friend lends: the copy is the player's, for the gems its dialog names.
			var lent = Request<MapOperation.MapFriendMapResult>(then => WWWHelper.RequestMapFriendMap(2001, then));
			var gem = User.gem;
			PressOnDetail(server, lent.maps[0], "TriggerCopy");
			var copy = User.maps.Single(m => m.map.originalId == lent.maps[0].map.id);
			Assert.Equal(User.id, copy.map.playerId);
			Assert.Equal(gem - Settings.map_CopyCost, User.gem);

			// TriggerSupply on the copy: more plays for gems, its count shown again.
			var plays = copy.map.playCount;
			var detail = PressOnDetail(server, copy, "TriggerSupply");
			Assert.Equal(plays + Settings.map_SupplyPlayCount, User.GetPlayerMap(copy.map.id).map.playCount);
			Assert.Equal(gem - Settings.map_CopyCost - Settings.map_SupplyCost, User.gem);
			Assert.Equal(copy.map.playCount.ToString(), detail.GetComponentInChildren<tk2dTextMesh>().text);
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
		QuestSelect.questType = QuestType.RAID;
		QuestSelect.activeMapData = map;
		QuestSelect.isMapGrow = 0;
		var floors = SingletonMonoBehaviour<MasterManager>.Instance.GetMapFloorSectorMasters(1).Values.First();
		QuestSelect.selectSector = new QuestList.SectorModel { questType = QuestType.normalQuest, id = floors[0].sectorId, blockId = map.map.id, stamina = floors.Max(f => f.stamina) };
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

			// SkipStream on the friend's map, answered at its skip dialog: the skip's result kept, the result scene asked for; a home reload
			// finds the stamina taken.
			QuestServerTests.MenuScene();
			var lent = Request<MapOperation.MapFriendMapResult>(then => WWWHelper.RequestMapFriendMap(2001, then));
			ChooseMap(lent.maps[0], 1);
			var stamina = User.curStamina;
			var skipped = QuestServerTests.SkipAfterDialog(QuestServerTests.StartView(), out var log);
			Assert.Contains(ResourceHelper.GetScenePrefabPath(SceneHelper.GetPrefabName(Constants.Scene.Result)), log);
			Assert.Equal("map/skip 0", server.Answered.Last());
			Assert.True(skipped.isCleared && skipped.isSkiped);
			Assert.Equal(stamina - QuestSelect.selectSector.stamina, User.curStamina);
			Assert.Null(GameServerTitleTests.Run(rules.LoadDataForHome()));
			Assert.Equal(stamina - QuestSelect.selectSector.stamina, User.curStamina);

			// QuestStartStream on the player's own map, deck 1, answered Yes at its confirm: map/start's sector turned into the in-game
			// scene's floors by QuestDataHelper.Convert, the stamina taken, then the in-game scene is asked for.
			ChooseMap(User.GetPlayerMap(101), 1);
			stamina = User.curStamina;
			QuestServerTests.StartAfterConfirm(QuestServerTests.StartView(), out log);
			var ingamePrefab = ResourceHelper.GetScenePrefabPath(SceneHelper.GetPrefabName(Constants.Scene.Ingame));
			Assert.Contains(ingamePrefab, log);
			var sector = rules.StagePrepare.progress.playSector;
			Assert.Equal("Player's Den", sector.mapName);
			Assert.Equal(new[] { 1, 2, 3 }, sector.floors.Select(f => f.floorLevel).ToArray());
			Assert.All(sector.floors, f => Assert.Equal(3, f.rooms.Length));
			// The map's two enemy kinds, the floor's enemyCount (3) of them in all, and its treasure, spread over the rooms.
			Assert.All(sector.floors, f => Assert.Equal(3, f.rooms.SelectMany(r => r.normals.enemies).Sum(e => e.pop)));
			Assert.All(sector.floors, f => Assert.Equal(new[] { 20001, 20002 }, f.rooms.SelectMany(r => r.normals.enemies).Select(e => e.unitId).Distinct().OrderBy(id => id)));
			Assert.All(sector.floors, f => Assert.Equal(new[] { 101 }, f.rooms.SelectMany(r => r.normals.items).Select(t => t.itemId).ToArray()));
			Assert.Equal(stamina - QuestSelect.selectSector.stamina, User.curStamina);
			Assert.True(User.GetDeck(1).QuestState.IsMapQuest);
			// Home loads the player again: the stamina stays taken.
			Assert.Null(GameServerTitleTests.Run(rules.LoadDataForHome()));
			Assert.Equal(stamina - QuestSelect.selectSector.stamina, User.curStamina);

			// QuestRestartStream on deck 2, whose start was answered but whose block was never saved (the app
			// stopped): after the reboot's reload, map/restart gives the block again.
			ChooseMap(User.GetPlayerMap(101), 2);
			view.Call("SavePreStartInfo", Types.QuestFormatType.Map, false, 0);
			var info = rules.StagePrepare.progress.preStartInfo;
			Single(WWWHelper.RequestMapStart(info.activeFriend.id, info.deckId, info.mapId, info.sectorId, 0, 0));
			Assert.Null(GameServerTitleTests.Run(rules.LoadDataForHome()));
			User.activeDeckId = 2;
			var deck = User.ActiveDeck;
			var progress = progresses.GetByDeckId(deck.deckId);
			Assert.True(deck.QuestState.IsMapQuest);
			Assert.Equal(IngameProgressStates.PreStart, progress.State);
			log = QuestServerTests.AfterConfirm(QuestServerTests.StartView(), "QuestRestartStream");
			Assert.Contains(ingamePrefab, log);
			Assert.Equal("map/restart 0", server.Answered.Last());
			Assert.Same(progress, rules.StagePrepare.progress);
			Assert.Equal(IngameProgressStates.StartBlock, rules.StagePrepare.progress.State);
			Assert.Equal(2, rules.StagePrepare.progress.playSector.playerQuestState.deckId);
			Assert.Equal(3, rules.StagePrepare.progress.playSector.floors.Length);
		}
	}
}
