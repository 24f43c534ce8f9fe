using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The home screen and its gift box against the game server stand-in.</summary>
public class HomeServerTests
{
	static UserModel User { get { return SingletonMonoBehaviour<UserManager>.Instance.User; } }

	/// <summary>Runs a request of the callback kind (the gift box's) to its answer; the error code, or Success.</summary>
	static Types.ResponseCode Call<T>(Action<Action<T>, Action<Types.ResponseCode>> request, Action<T> whenSuccess)
	{
		var code = Types.ResponseCode.ConnectDone;
		request(res => { whenSuccess(res); code = Types.ResponseCode.Success; }, error => code = error);
		EngineLoop.RunUntil(() => code != Types.ResponseCode.ConnectDone, 1200);
		return code;
	}

	[Fact]
	public void TheHomeGivesTheDaysBonusResumesAPendingRequestAndPlaysAndReportsTheStoryMet()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			// The tutorial done, on the player that the game keeps and on the one that a resumed request gives back.
			server.Player["tutorialId"] = User.tutorialId = Defs.TutorialStepId.Finish;
			// The home screen pushed as the menu scene pushes it: the day's first visit sets the stamina that the
			// reply gives and the gift count (the four in the box and the day's bonus), and asks for the login bonus
			// view (its prefab absent).
			server.Player["stamina"] = User.stamina + 7;
			var navigation = HomeScene();
			var log = RebootPathTests.CaptureLog(() => {
				navigation.PushView(MenuFactory.CreateHomeView);
				EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<HomeViewController>() == null, 1200);
			});
			Assert.Equal((int)server.Player["stamina"], User.stamina);
			Assert.Equal(5, SubInstanceOf<MenuSceneController, MenuManager>.Instance.HomeCount);
			Assert.Contains("not found: " + ResourceHelper.GetMenuPrefabPath("LoginBonusView"), log);

			// The common dialog and the theater dialog stood in for (the latter's name labels too).
			GameServerTitleTests.StandIn<CommonDialogController>("Prefabs/Dialog/CommonDialog", typeof(ShadowTextController), typeof(TextMeshController));
			var theater = GameServerTitleTests.StandIn<TheaterDialogController>("Prefabs/Dialog/TheaterDialog", typeof(tk2dSprite), typeof(SpriteRenderer));
			var names = new[] { new GameObject("nameL"), new GameObject("nameR") }.Select(o => { o.transform.SetParent(theater.transform, false); return o.AddComponent<TextMeshController>(); });
			typeof(TheaterDialogController).GetField("nameLabels", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(theater.GetComponent<TheaterDialogController>(), names.ToArray());

			// A guarded request left unanswered: the home sent back to sends the id that the save data keeps,
			// applies the player that the reply gives for it and clears the guard.
			var save = SingletonMonoBehaviour<SaveManager>.Instance;
			save.SaveRequest(77);
			server.Player["coin"] = User.coin + 300;
			navigation.SwapView(MenuFactory.CreateHomeView);
			Assert.True(EngineLoop.RunUntil(() => !save.HasIncompletedRequest(), 1200));
			Assert.Equal((int)server.Player["coin"], User.coin);

			// That visit goes on to its story check (the emblem notice it asks answered No): the story of the open
			// sector plays in the theater dialog to its end, and the next visit reports it played and clears the
			// stories kept for update.
			Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<CommonDialogController>() != null, 1200));
			UnityEngine.Object.FindObjectOfType<CommonDialogController>().gameObject.SendMessage("TriggerButton1", null);
			Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<TheaterDialogController>() != null, 1200));
			var story = UnityEngine.Object.FindObjectOfType<TheaterDialogController>();
			Assert.Equal("The forest path is open.", story.transform.Find("textLabel").GetComponent<TextMesh>().text);
			story.gameObject.SendMessage("NextTrigger", null);
			Assert.True(EngineLoop.RunUntil(() => story == null, 1200));
			navigation.SwapView(MenuFactory.CreateHomeView);
			Assert.True(EngineLoop.RunUntil(() => server.Player["theaterStories"].AsArray().Any(s => (int)s["storyId"] == 2 && (int)s["playedCount"] == 1), 1200));
			Assert.Empty(User.GetTheaterStoriesForUpdate());
		}
	}

	/// <summary>The menu scene with its header (the user status panel in its title) and background, and its view
	/// navigation; the home screen's prefab, its sub slots' sprites and its mission count stood in for.</summary>
	static MenuViewNavigation HomeScene()
	{
		QuestServerTests.MenuScene();
		var header = GameServerTitleTests.StandIn<MenuHeaderController>("(stand-in)/MenuHeader", typeof(PrefabInPrefab), typeof(UserStatusPanelController), typeof(tk2dSprite));
		foreach (var name in new[] { "name", "coinText", "gemText" }) new GameObject(name, typeof(TextMesh)).transform.SetParent(header.transform.Find("titleObj"), false);
		var ui = MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance;
		typeof(MenuUIManager).GetProperty("MenuHeader").SetValue(ui, UnityEngine.Object.Instantiate(header).GetComponent<MenuHeaderController>());
		typeof(MenuUIManager).GetProperty("MenuBgInOut").SetValue(ui, new GameObject("MenuBg").AddComponent<UIOnOffController>());
		var home = GameServerTitleTests.StandIn<HomeViewController>(ResourceHelper.GetMenuPrefabPath("HomeView"), typeof(tk2dSprite), typeof(UITouchController),
			typeof(UICountJumpController), typeof(UIInfoJumpController), typeof(HomeSubSlotController));
		foreach (var slot in home.GetComponentsInChildren<HomeSubSlotController>(true))
			foreach (var name in new[] { "thumbnailObj", "bgSpriteObj" }) typeof(HomeSubSlotController).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(slot, slot.gameObject);
		home.transform.Find("actmissionCountJumpPrefab").gameObject.AddComponent<UICountJumpController>();
		return UnityEngine.Object.Instantiate(GameServerTitleTests.StandIn<MenuViewNavigation>("(stand-in)/Navigation")).GetComponent<MenuViewNavigation>();
	}

	/// <summary>The gift box screen as MenuFactory makes it, its prefab and those of its rows and icons stood in for,
	/// under the menu scene that it asks for; its list shown.</summary>
	static HomeMessageViewController GiftBox()
	{
		new GameObject("MenuScene").AddComponent<MenuSceneController>();
		GameServerTitleTests.StandIn<HomeMessageController>("Prefabs/UI/HomeMessage", typeof(TextMesh));
		GameServerTitleTests.StandIn<CommonIconController>("Prefabs/UI/CommonIcon", typeof(tk2dSprite), typeof(tk2dTextMesh), typeof(tk2dSlicedSprite),
			typeof(PrefabInPrefab), typeof(UIUnitIcon1Controller)).AddComponent<BoxCollider>();
		GameServerTitleTests.StandIn<HomeMessageViewController>(ResourceHelper.GetMenuPrefabPath("HomeMessageView"));
		var view = MenuFactory.CreateHomeMessageView();
		view.OnCreate();
		Assert.True(EngineLoop.RunUntil(() => Rows(view).Length > 0, 1200));
		return view;
	}

	static HomeMessageController[] Rows(HomeMessageViewController view)
	{
		return view.gameObject.GetComponentsInChildren<HomeMessageController>().Where(r => r != null).ToArray();
	}

	static string Label(HomeMessageController row, string field) { return row.transform.Find(field).GetComponent<TextMesh>().text; }

	[Fact]
	public void TheGiftBoxShowsItsGiftsWithTheirDatesAndGivesOneGiftThenTheRest()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			var view = GiftBox();
			var rows = Rows(view);
			Assert.Equal(new[] { "Welcome gift", "A new friend joins you", "Herbs for the road", "Pocket money" }, rows.Select(r => Label(r, "messageObj")));
			Assert.Equal("2026/01/01\n00:00", Label(rows[0], "timeObj"));

			// The unit gift's receive: the unit joins the box, the list is what is left.
			var units = User.GetUnitList().Count;
			rows[1].gameObject.SendMessage("TriggerReceive", null);
			Assert.True(EngineLoop.RunUntil(() => Rows(view).Length == 3, 1200));
			Assert.Equal(units + 1, User.GetUnitList().Count);

			// The rest at once, after the box's own question: gems and coins as the server counts them, items added.
			var dialog = GameServerTitleTests.StandIn<CommonDialogController>("Prefabs/Dialog/CommonDialog", typeof(ShadowTextController), typeof(TextMeshController));
			int coin = User.coin, herbs = User.GetItemCount(101);
			view.gameObject.SendMessage("TriggerAllReceive", null);
			UnityEngine.Object.FindObjectOfType<CommonDialogController>().gameObject.SendMessage("TriggerButton2", null);
			Assert.True(EngineLoop.RunUntil(() => Rows(view).Length == 0, 1200));
			Assert.Equal(new[] { 50 + 10, coin + 500, herbs + 3 }, new[] { User.gem, User.coin, User.GetItemCount(101) });

			// The home's reload of the player agrees with what the box gave.
			var given = new[] { User.coin, User.GetItemCount(101), User.GetUnitList().Count };
			Assert.Null(GameServerTitleTests.Run(SingletonMonoBehaviour<GameRuleManager>.Instance.RequestUserData()));
			Assert.Equal(given, new[] { User.coin, User.GetItemCount(101), User.GetUnitList().Count });

			// A gift already taken: the stand-in refuses and the game's error dialog (no longer stood in for) opens.
			UnityEngine.Object.DestroyImmediate(dialog);
			var log = RebootPathTests.CaptureLog(() => Call<HomeOperation.MsgReceiveResult>((ok, failed) => WWWHelper.RequestMsgReceive(2, ok, failed, false), _ => Assert.Fail("given twice")));
			Assert.Equal("home/msg_receive 10001", server.Answered.Last());
			Assert.Contains("Prefabs/Dialog/CommonDialog", log);
		}
	}
}
