using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LitJson;
using UnityEngine;
using Xunit;

/// <summary>The gacha screen against the game server stand-in: a banner's lineup, and draws.</summary>
public class GachaServerTests
{
	/// <summary>The gachas the gacha screen lists when it opens (GachaViewController.GachaInfo, before its banners are built).</summary>
	static List<GachaParamMasterModel> ListedGachas()
	{
		var holder = new GameObject("GachaView");
		holder.SetActive(false);
		List<GachaParamMasterModel> listed = null;
		holder.AddComponent<GachaViewController>().GachaInfo(list => listed = list);
		return listed;
	}

	static void SetFields(object target, params (string name, object value)[] fields)
	{
		foreach (var (name, value) in fields) {
			var type = target.GetType();
			while (type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) == null) type = type.BaseType;
			type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
		}
	}

	/// <summary>The gacha's banner as the gacha screen builds it (UIFactory.CreateGachaBannerSingle, its prefab stood in for), drawing through whenDraw.</summary>
	static GachaBannerController Banner(GachaParamMasterModel gacha, Action<int, int, bool, Action> whenDraw)
	{
		GameServerTitleTests.StandIn<GachaBannerController>("Prefabs/UI/GachaBannerSingle");
		return UIFactory.CreateGachaBannerSingle(new GameObject("Banners"), gacha, whenDraw);
	}

	/// <summary>The banner's draw button (TriggerSingle) with the gem draw dialog stood in for, then the dialog's button pressed; the
	/// single draw's price as the dialog showed it.</summary>
	static string PressDraw(GachaBannerController banner, string button)
	{
		GameServerTitleTests.StandIn<GachaGemDialogController>("Prefabs/Dialog/GachaGemDialog");
		banner.TriggerSingle();
		EngineLoop.RunUntil(() => false, 5);
		var dialog = QuestServerTests.OpenDialog<GachaGemDialogController>();
		var single = dialog.transform.Find("singlePrice").GetComponent<TextMesh>().text;
		typeof(GachaGemDialogController).GetMethod(button, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dialog, null);
		return single;
	}

	/// <summary>A gacha that has started and has no end is listed with the others.</summary>
	[Fact]
	public void AStartedGachaWithoutAnEndIsListed()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			SingletonMonoBehaviour<MasterManager>.Instance.ImportGachaParamMasters(JsonMapper.ToObject<GachaParamMasterBaseModel[]>(
				"[{\"id\":2,\"gachaTitle\":\"Open Gacha\",\"startAt\":\"2020-01-01 00:00:00\",\"endAt\":null,\"itemId\":1,\"price\":5,\"itemUnit\":\"gems\"}]"));
			Assert.Equal(new[] { 1, 2 }, ListedGachas().Select(g => g.id));
		}
	}

	[Fact]
	public void TheBannersLineupNamesTheUnitsOfEachRarity()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			server.Player["tutorialId"] = Defs.TutorialStepId.Finish;
			var gacha = ListedGachas().Single();
			var banner = Banner(gacha, (gid, count, isGem, whenDrawn) => Assert.Fail("drawn"));

			// TriggerLineup: the text the lineup dialog shows names each rarity's rate and units, from the master data.
			GameServerTitleTests.StandIn<CommonDialogController>("Prefabs/Dialog/CommonDialog", typeof(ShadowTextController), typeof(TextMeshController));
			typeof(GachaBannerController).GetMethod("TriggerLineup", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(banner, null);
			Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectsOfType<CommonDialogController>().Any(d => d.gameObject.activeInHierarchy), 1200));
			var text = QuestServerTests.OpenDialog<CommonDialogController>().transform.Find("explainObj").GetComponent<TextMeshController>().Text;
			var units = text.Split('\n').Where(line => line.StartsWith(string.Format(TextHelper.Get(19009), ""))).ToArray();
			Assert.Equal(new[] { "Archer", "Mage", "Swordsman", "Knight" }.Select(name => string.Format(TextHelper.Get(19009), name)), units);
			Assert.Contains(string.Format(TextHelper.Get(19007), Constants.RarityAlphabet[2], 30f), text);
		}
	}

	[Fact]
	public void ADrawTakesTheGemsPutsTheDrawnUnitsInTheBoxAndTheStagesEndFinishesTheGuardedRequest()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			QuestServerTests.MenuScene();
			server.Player["tutorialId"] = Defs.TutorialStepId.Finish;
			Assert.Null(GameServerTitleTests.Run(SingletonMonoBehaviour<GameRuleManager>.Instance.LoadDataForHome()));
			var user = SingletonMonoBehaviour<UserManager>.Instance.User;
			var save = SingletonMonoBehaviour<SaveManager>.Instance;
			var gacha = ListedGachas().Single();
			var gems = user.gem;
			Assert.False(save.HasIncompletedRequest());

			// The gacha screen (its prefab absent: its banner list and view navigation stood in for) with its banner; the banner's draw
			// and the gem dialog's single draw: GachaViewController.whenDraw takes the gems from the reply and goes to the stage (its
			// prefab stood in for, the reveal's result and its start clip in it, and the unit thumbnail it shows).
			var holder = new GameObject("GachaView");
			holder.SetActive(false);
			var view = holder.AddComponent<GachaViewController>();
			var listHolder = new GameObject("BannerList");
			listHolder.SetActive(false);
			var list = listHolder.AddComponent<GachaBannerListController>();
			var navigation = new GameObject("Navigation").AddComponent<MenuViewNavigation>();
			SetFields(navigation, ("viewRoot", new GameObject("ViewRoot")));
			SetFields(view, ("banners", list), ("navigation", navigation));
			var banner = Banner(gacha, (Action<int, int, bool, Action>)Delegate.CreateDelegate(typeof(Action<int, int, bool, Action>), view, "whenDraw"));
			list.banners = new List<GachaBannerController> { banner };
			var stagePrefab = GameServerTitleTests.StandIn<GachaStageViewController>(ResourceHelper.GetMenuPrefabPath("GachaStageView"), typeof(tk2dSprite));
			stagePrefab.AddComponent<Animation>().AddClip(new AnimationClip(), "GachaStageStart");
			var result = GameServerTitleTests.StandIn<GachaStageResultController>("(stand-in)/GachaStageResult");
			result.transform.SetParent(stagePrefab.transform, false);
			SetFields(stagePrefab.GetComponent<GachaStageViewController>(), ("resultController", result.GetComponent<GachaStageResultController>()));
			GameServerTitleTests.StandIn<tk2dSprite>("Prefabs/UI/UnitThumbnail");
			Assert.Equal(string.Format(TextHelper.Get(19000), gacha.price), PressDraw(banner, "TriggerDraw"));
			Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<GachaStageViewController>() != null, 1200));
			EngineLoop.RunUntil(() => false, 30);
			Assert.Equal(gems - gacha.price, user.gem);
			Assert.Equal(server.Player["units"].AsArray().Select(u => (long)u["id"]), user.units.Select(u => u.id));
			Assert.True(save.HasIncompletedRequest());

			// The stage's start tap, its reveal's end (the clip's event, which the engine stand-in does not fire) and the tap after it.
			var stage = UnityEngine.Object.FindObjectOfType<GachaStageViewController>();
			var tap = typeof(GachaStageViewController).GetMethod("TriggerStart", BindingFlags.Instance | BindingFlags.NonPublic);
			tap.Invoke(stage, null);
			EngineLoop.RunUntil(() => false, 30);
			stage.transform.Find("GachaStageResult").GetComponent<GachaStageResultController>().OnFinish();
			tap.Invoke(stage, null);
			Assert.False(save.HasIncompletedRequest());
		}
	}
}
