using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using UniRx;
using UnityEngine;
using Xunit;

/// <summary>The unit screens against the game server stand-in: deck, compound, fusion, evolve and library, sell, box, detail, shop.</summary>
public class UnitServerTests
{
	static UserModel User { get { return SingletonMonoBehaviour<UserManager>.Instance.User; } }

	static SaveManager Save { get { return SingletonMonoBehaviour<SaveManager>.Instance; } }

	static JsonObject ServerUnit(GameServer.Server server, long uid)
	{
		return server.Player["units"].AsArray().OfType<JsonObject>().SingleOrDefault(u => (long)u["id"] == uid);
	}

	/// <summary>A screen's controller as its handlers run, on an inactive object (no prefab: its own fields stay empty but those given).</summary>
	static T Screen<T>(params (string name, object value)[] fields) where T : Component
	{
		var holder = new GameObject(typeof(T).Name);
		holder.SetActive(false);
		var screen = holder.AddComponent<T>();
		foreach (var (name, value) in fields) typeof(T).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(screen, value);
		return screen;
	}

	static object Call(object target, string method) { return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null); }

	[Fact]
	public void TheDeckScreenSavesTheEditedDecksAndTheActiveOne()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			// The deck screen as OnActivated leaves it (the original and editing decks copied from the user's), deck 2 edited and made active as
			// its drops and swipe leave them; its register button (TriggerRegist) makes the edited decks the user's, then UploadDeck sends them.
			var edited = User.unitDecks.Select(deck => new UnitDeckModel(deck)).ToArray();
			edited[1].SetUid(0, 4);
			edited[1].SetUid(1, 6);
			var screen = Screen<UnitDeckViewController>(("originalDecks", User.unitDecks.Select(deck => new UnitDeckModel(deck)).ToArray()), ("editingDecks", edited),
				("originalActiveDeckId", User.activeDeckId));
			screen.Navigation = new GameObject("Navigation").AddComponent<MenuViewNavigation>();
			User.activeDeckId = 2;
			Call(screen, "TriggerRegist");
			Assert.True(EngineLoop.RunUntil(() => server.Answered.Contains("deckSave 0"), 1200));
			Assert.Equal(new long[] { 4, 6, 0, 0 }, User.GetDeck(2).Uids.Take(4));
			// Home loads the decks sent.
			Assert.Null(GameServerTitleTests.Run(SingletonMonoBehaviour<GameRuleManager>.Instance.LoadDataForHome()));
			Assert.Equal((2, 2, 2), (User.activeDeckId, User.GetDeckId(4), User.GetDeckId(6)));
		}
	}

	[Fact]
	public void ACompoundRaisesTheBaseByTheMaterialsExpForTheCoinsThePreviewShows()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			// The compound screen with unit 1 as its base and unit 6 chosen: its cost (the bonus event's rate applied) and the materials' exp.
			var baseUnit = User.GetUnit(1);
			var screen = Screen<UnitCompoundSelectViewController>(("baseUnit", baseUnit), ("selectedUnits", new List<long> { 6 }));
			int coin = User.coin, level = baseUnit.level, cost = (int)Call(screen, "GetCost"), exp = baseUnit.exp + (int)Call(screen, "GetMaterialExp");

			UnitCompoundResultModel res = null;
			Assert.Null(GameServerTitleTests.Run(WWWHelper.RequestCompound(1, new long[] { 6 }), r => res = r));
			Assert.True(Save.HasIncompletedRequest());
			Save.FinishRequest();

			Assert.Equal(exp, baseUnit.exp);
			Assert.Equal(UnitLevelHelper.GetLevelByExp(baseUnit), baseUnit.level);
			Assert.True(baseUnit.level > level);
			Assert.Equal(coin - cost, User.coin);
			Assert.Null(User.GetUnit(6));
			Assert.Null(ServerUnit(server, 6));
			Assert.Equal(baseUnit.level, (int)ServerUnit(server, 1)["level"]);
			Assert.Equal(User.coin, (int)server.Player["coin"]);
		}
	}

	[Fact]
	public void AFusionFillsTheStarSlotWithTheRecipesMaterial()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			// The fusion confirm on unit 4 (at its maximum level, as the screen asks) as the base screen leaves it: the cost it shows.
			QuestServerTests.MenuScene();
			MenuSceneController.Instance.SelectedFusionBaseUid = 4;
			var costText = new GameObject("Cost").AddComponent<tk2dTextMesh>();
			Screen<UnitFusionConfirmViewController>(("cost", costText), ("lackOfCoinObj", new GameObject("LackOfCoin"))).OnCreate();
			var baseUnit = User.GetUnit(4);
			var recipe = SingletonMonoBehaviour<UnitManager>.Instance.UnitStarFusionMasters[baseUnit.unitId];
			Assert.Equal(recipe.fusionUnit1, User.GetUnit(5).unitId);
			int coin = User.coin, cost = int.Parse(costText.text, System.Globalization.NumberStyles.AllowThousands);

			Assert.Null(GameServerTitleTests.Run(WWWHelper.RequestFusion(4, 5, 1)));
			Save.FinishRequest();

			Assert.Equal(1, baseUnit.StarCnt);
			Assert.True(baseUnit.HasBeenFused(1));
			Assert.Equal(coin - cost, User.coin);
			Assert.Null(User.GetUnit(5));
			Assert.Equal(1, (int)ServerUnit(server, 4)["fusionSlot1"]);
			Assert.Equal(User.coin, (int)server.Player["coin"]);
		}
	}

	/// <summary>The evolve confirm as the evolve list pushes it on the unit (MenuFactory, then SetupEvolve), its prefab stood in for: the objects
	/// its fields name, the before and after panels (a PrefabInPrefab holding the unit parameter panel and its unit icon), the material icons.</summary>
	static UnitEvolveConfirmViewController EvolveConfirm(PlayerUnitModel unit)
	{
		void Holds(GameObject slot, GameObject inner) { typeof(PrefabInPrefab).GetField("prefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(slot.GetComponent<PrefabInPrefab>(), inner); }
		var icon = GameServerTitleTests.StandIn<CommonIconController>("Prefabs/UI/CommonIcon", typeof(tk2dSprite), typeof(tk2dTextMesh), typeof(tk2dSlicedSprite),
			typeof(PrefabInPrefab), typeof(UIUnitIcon1Controller), typeof(TextMeshController));
		icon.AddComponent<BoxCollider>();
		icon.AddComponent<ColoredObjectCollection>();
		// The unit icon's face is the common icon's (a sprite and its UIUnitIcon1Controller).
		var unitIcon = GameServerTitleTests.StandIn<UnitIconController>("Prefabs/UI/UnitIcon", typeof(tk2dSprite), typeof(MeshRenderer), typeof(tk2dTextMesh));
		unitIcon.AddComponent<UITouchController>();
		Holds(unitIcon.transform.Find("uiUnitIconPrefab").gameObject, icon.transform.Find("unitIconObj").gameObject);
		var panel = GameServerTitleTests.StandIn<UnitParameterController>("(stand-in)/UnitParameter", typeof(tk2dSprite), typeof(tk2dTextMesh), typeof(TextMeshController),
			typeof(MenuGaugeController), typeof(TextMesh));
		foreach (var gauge in panel.GetComponentsInChildren<MenuGaugeController>(true)) gauge.gaugeObj = gauge.gameObject;
		var screen = GameServerTitleTests.StandIn<UnitEvolveConfirmViewController>(ResourceHelper.GetMenuPrefabPath("UnitEvolveConfirmView"), typeof(PrefabInPrefab),
			typeof(tk2dTextMesh), typeof(UIButtonGrayout), typeof(BoxCollider));
		foreach (var slot in screen.GetComponentsInChildren<PrefabInPrefab>(true))
			Holds(slot.gameObject, slot.name.StartsWith("ItemObjects") ? icon : slot.name == "BeforeObj" || slot.name == "AfterObj" ? panel : null);
		var view = MenuFactory.CreateUnitEvolveConfirmView();
		view.SetupEvolve(unit);
		return view;
	}

	[Fact]
	public void AnEvolveTurnsTheUnitIntoTheRecipesUnitAndTheLibraryOwnsIt()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			// The evolve confirm on unit 4 (at its maximum level, as the screen asks): the cost it shows, its confirm left pressable by the
			// level, material and coin checks, the first material's icon, its preview of the evolved unit.
			QuestServerTests.MenuScene();
			var screen = EvolveConfirm(User.GetUnit(4));
			GameObject Part(string name) { return screen.transform.Find(name).gameObject; }
			var after = Part("AfterObj").GetComponentInChildren<UnitParameterController>().UnitModel;
			var material = Part("ItemObjects0").GetComponentInChildren<CommonIconController>();
			int coin = User.coin, herbs = User.GetItemCount(material.ItemId);
			int cost = int.Parse(Part("CoinObj").GetComponent<tk2dTextMesh>().text, System.Globalization.NumberStyles.AllowThousands);
			Assert.True(Part("ConfirmObj").GetComponent<Collider>().enabled);
			// The library shows the evolved unit as seen, not owned.
			Assert.Equal(Types.UnitStats.Viewed, User.GetUnitStats(after.unitId));

			// The confirm's Yes sends the evolve; the unit after a reload is what the preview showed.
			QuestServerTests.AnswerYes(screen.TriggerEvolve, () => server.Answered.Contains("evolve 0"));
			Assert.Null(GameServerTitleTests.Run(SingletonMonoBehaviour<GameRuleManager>.Instance.RequestUserData()));
			var unit = User.GetUnit(4);
			Assert.Equal((after.unitId, after.exp, after.level), (unit.unitId, unit.exp, unit.level));
			Assert.True(unit.level > 1);
			Assert.Equal(herbs - material.ItemCount, User.GetItemCount(material.ItemId));
			Assert.Equal(coin - cost, User.coin);
			Assert.Equal(Types.UnitStats.Owned, User.GetUnitStats(after.unitId));
			Assert.Contains(after.unitId, server.Player["stats"][1].AsArray().Select(id => (int)id));
		}
	}

	[Fact]
	public void ASaleBringsTheCoinsThePriceShowsAndAFavouriteIsNotSold()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			// The sell screen lists the box's units in no deck that are not favourites; stock units stay apart.
			var sellable = User.GetUnitList().FindAll(u => u.IsUnrelated).Select(u => u.id).ToList();
			Assert.Equal(new long[] { 4, 5, 6 }, sellable.OrderBy(id => id));
			Assert.Equal(new long[] { 7 }, User.GetStockUnitList().Select(u => u.id));
			int coin = User.coin, price = UnitHelper.GetSellPrice(User.GetUnit(6));

			Assert.Null(GameServerTitleTests.Run(WWWHelper.RequestSell(new long[] { 6 })));
			Save.FinishRequest();

			Assert.Equal(coin + price, User.coin);
			Assert.Equal(User.coin, (int)server.Player["coin"]);
			Assert.Null(User.GetUnit(6));
			Assert.Null(ServerUnit(server, 6));
		}
	}

	[Fact]
	public void EmbodyingBringsAStockUnitIntoTheBox()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			int inBox = User.GetUnitList().Count;
			bool done = false;
			WWWHelper.RequestEmbody(7, () => done = true, code => Assert.Fail("code " + code), false);
			Assert.True(EngineLoop.RunUntil(() => done, 1200));

			Assert.Empty(User.GetStockUnitList());
			Assert.Equal(inBox + 1, User.GetUnitList().Count);
			Assert.Equal(0, (int)ServerUnit(server, 7)["isInstock"]);
		}
	}

	[Fact]
	public void TheDetailSavesAChangedFavourite()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			// The unit detail (its prefab stood in for: the game's UnitDetailUIController with its heart button and fade) as its Setup leaves
			// it on unit 3; the heart pressed changes the unit, leaving the detail (TriggerBack) sends the change.
			var holder = new GameObject("UnitDetailUI", typeof(AlphaAnimationController));
			holder.SetActive(false);
			var detail = holder.AddComponent<UnitDetailUIController>();
			var heart = new GameObject("Fav", typeof(tk2dSprite), typeof(BoxCollider), typeof(tk2dUIItem), typeof(UITouchController));
			var fields = new (string, object)[] { ("favButtonObj", heart), ("unitModel", User.GetUnit(3)), ("lastFavStatus", User.GetUnit(3).isFavorite) };
			foreach (var (name, value) in fields) typeof(UnitDetailUIController).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(detail, value);
			holder.SetActive(true);
			Assert.True(heart.GetComponent<tk2dUIItem>().SimulateClick());
			Call(detail, "TriggerBack");
			Assert.True(EngineLoop.RunUntil(() => server.Answered.Contains("favorite 0"), 1200));

			Assert.Equal(1, (int)ServerUnit(server, 3)["isFavorite"]);
		}
	}

	[Fact]
	public void TheShopWidensTheBoxForGems()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			User.tutorialId = Defs.TutorialStepId.Finish;
			var settings = SingletonMonoBehaviour<SettingManager>.Instance.Settings;
			int box = User.unitBox, gems = (int)server.Player["gem"];
			int oldBox = 0, newBox = 0;
			WWWHelper.RequestBoxExpand((before, after) => { oldBox = before; newBox = after; });
			Assert.True(EngineLoop.RunUntil(() => newBox != 0, 1200));

			Assert.Equal(box, oldBox);
			Assert.Equal(box + settings.box_ExpandCount, User.unitBox);
			Assert.Equal(newBox, User.unitBox);
			Assert.Equal(gems - settings.box_ExpandGem, User.gem);
			Assert.Equal(User.unitBox, (int)server.Player["unitBox"]);
			Assert.Equal(User.gem, (int)server.Player["gem"]);
		}
	}
}
