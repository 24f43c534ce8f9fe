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
			// TriggerRegist: the edited decks become the user's, then UploadDeck sends them.
			var decks = User.unitDecks.Select(deck => new UnitDeckModel(deck)).ToArray();
			decks[1].SetUid(0, 4);
			decks[1].SetUid(1, 6);
			User.unitDecks = decks;
			User.activeDeckId = 2;
			bool saved = false;
			Screen<UnitDeckViewController>().UploadDeck(() => saved = true);
			Assert.True(EngineLoop.RunUntil(() => saved, 1200));

			Assert.Equal(2, (int)server.Player["active_deck"]);
			var deck = server.Player["decks"].AsArray().OfType<JsonObject>().Single(d => (int)d["deckId"] == 2);
			Assert.Equal(new long[] { 4, 6, 0, 0 }, Enumerable.Range(0, 4).Select(i => (long)deck["unit" + i]));
			Assert.Equal(User.unitDecks.Length, server.Player["decks"].AsArray().Count);
			// Home loads the decks saved.
			Assert.Null(GameServerTitleTests.Run(SingletonMonoBehaviour<GameRuleManager>.Instance.LoadDataForHome()));
			Assert.Equal((2, 2), (User.activeDeckId, User.GetDeckId(4)));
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

	[Fact]
	public void AnEvolveTurnsTheUnitIntoTheRecipesUnitAndTheLibraryOwnsIt()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			// Unit 4 at its maximum level, as the evolve screen asks; the coins the screen's coin check shows for its evolved unit.
			var unit = User.GetUnit(4);
			var evolved = SingletonMonoBehaviour<UnitManager>.Instance.GetEvolvedUnit(unit.unitId);
			var recipe = evolved.GetEvoMaster(0);
			var coinText = new GameObject("Coin").AddComponent<tk2dTextMesh>();
			Call(Screen<UnitEvolveConfirmViewController>(("CoinObj", coinText.gameObject), ("CoinLockObj", new GameObject("CoinLock")),
				("ConfirmGrayout", new GameObject("Confirm").AddComponent<UIButtonGrayout>()), ("evolvedMaster", evolved)), "CheckCoin");
			int coin = User.coin, herbs = User.GetItemCount(recipe.evoMaterial1), exp = unit.exp;
			// The library shows the evolved unit as seen, not owned.
			Assert.Equal(Types.UnitStats.Viewed, User.GetUnitStats(evolved.id));

			Assert.Null(GameServerTitleTests.Run(WWWHelper.RequestEvolve(4, recipe.recipeId)));
			Save.FinishRequest();

			// The unit keeps what the evolve screen's preview shows (SetupEvolve): half its exp, at the level the exp gives.
			Assert.Equal(evolved.id, unit.unitId);
			Assert.Equal(exp / 2, unit.exp);
			Assert.Equal(UnitLevelHelper.GetLevelByExp(unit.exp, evolved.expType), unit.level);
			Assert.True(unit.level > 1);
			Assert.Equal(herbs - recipe.evoMaterialCount1, User.GetItemCount(recipe.evoMaterial1));
			Assert.Equal(coin - int.Parse(coinText.text, System.Globalization.NumberStyles.AllowThousands), User.coin);
			Assert.Equal(Types.UnitStats.Owned, User.GetUnitStats(evolved.id));
			Assert.Equal(evolved.id, (int)ServerUnit(server, 4)["unitId"]);
			Assert.Contains(evolved.id, server.Player["stats"][1].AsArray().Select(id => (int)id));
			Assert.Equal(User.coin, (int)server.Player["coin"]);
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

			// A favourite sent anyway: the stand-in refuses, the error dialog opens and the request stays pending.
			var log = RebootPathTests.CaptureLog(() => {
				WWWHelper.RequestSell(new long[] { 8 }).Subscribe(_ => Assert.Fail("sold"));
				Assert.True(EngineLoop.RunUntil(() => server.Answered.Contains("sell 10001"), 1200));
				EngineLoop.RunUntil(() => false, 30);
			});
			Assert.Contains("Prefabs/Dialog/CommonDialog", log);
			Assert.NotNull(User.GetUnit(8));
			Assert.NotNull(ServerUnit(server, 8));
			Assert.Equal(coin + price, (int)server.Player["coin"]);
			Assert.True(Save.HasIncompletedRequest());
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
			Assert.False(User.GetUnit(3).IsUnrelated);
		}
	}

	[Fact]
	public void TheShopWidensTheBoxForGems()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			User.tutorialId = 9999;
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
