using System;
using System.Linq;
using System.Reflection;
using FriendList;
using FriendOperation;
using UniRx;
using UnityEngine;
using Xunit;

/// <summary>The friend screens against the game server stand-in: list and detail, requests, search and rescue log.</summary>
public class FriendServerTests
{
	static FriendSceneManager Friends { get { return SingletonMonoBehaviour<GameRuleManager>.Instance.friendManager; } }

	static void Holds(GameObject prefab, string slot, GameObject inner)
	{
		typeof(PrefabInPrefab).GetField("prefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(prefab.transform.Find(slot).GetComponent<PrefabInPrefab>(), inner);
	}

	/// <summary>A friend screen pushed as the friend menu pushes it, under the menu scene, its friend count handed to it as its prefab
	/// does; its prefab stood in for, and those of its rows (their leader icon the common icon), the detail and the friend dialog.</summary>
	static T Push<T>(Func<T> create) where T : MenuViewController
	{
		QuestServerTests.MenuScene();
		var icon = GameServerTitleTests.StandIn<CommonIconController>("Prefabs/UI/CommonIcon", typeof(tk2dSprite), typeof(tk2dTextMesh), typeof(tk2dSlicedSprite),
			typeof(PrefabInPrefab), typeof(UIUnitIcon1Controller));
		var row = GameServerTitleTests.StandIn<FriendListController>("Prefabs/UI/FriendList", typeof(TextMesh), typeof(PrefabInPrefab), typeof(UITouchController));
		Holds(row, "iconObj", icon);
		Holds(GameServerTitleTests.StandIn<FriendConsentController>("Prefabs/UI/FriendConsent", typeof(TextMesh), typeof(PrefabInPrefab), typeof(UIButtonGrayout)), "iconObj", icon);
		GameServerTitleTests.StandIn<FriendDetailController>("Prefabs/UI/FriendDetail", typeof(UITouchController)).AddComponent<ScaleController>();
		GameServerTitleTests.StandIn<FriendDialogController>("Prefabs/Dialog/FriendDialog", typeof(TextMesh));
		var count = GameServerTitleTests.StandIn<UIMenuCountController>("(stand-in)/FriendCount", typeof(tk2dTextMesh));
		View<T>();
		var navigation = UnityEngine.Object.Instantiate(GameServerTitleTests.StandIn<MenuViewNavigation>("(stand-in)/Navigation")).GetComponent<MenuViewNavigation>();
		T view = null;
		navigation.PushView(() => {
			view = create();
			var held = UnityEngine.Object.Instantiate(count);
			held.name = "(count)";
			held.transform.SetParent(view.transform, false);
			view.gameObject.SendMessage("OnCreateFriendCount", held, SendMessageOptions.DontRequireReceiver);
			return view;
		});
		Assert.True(EngineLoop.RunUntil(() => !navigation.IsNavigationg, 1200));
		return view;
	}

	/// <summary>A friend screen's prefab stood in for: the objects its serialized fields name, its friend row the friend list's row.</summary>
	static void View<T>() where T : MenuViewController
	{
		var prefab = GameServerTitleTests.StandIn<T>(ResourceHelper.GetMenuPrefabPath(typeof(T).Name.Replace("Controller", "")),
			typeof(TextMeshController), typeof(tk2dUITextInput), typeof(PrefabInPrefab));
		if (prefab.transform.Find("friendObj") != null) Holds(prefab, "friendObj", Resources.Load<GameObject>("Prefabs/UI/FriendList"));
		// The detail and the row that the screen makes itself are not the prefab's.
		foreach (var made in new[] { "detail", "friendCtr" }) if (prefab.transform.Find(made) != null) UnityEngine.Object.DestroyImmediate(prefab.transform.Find(made).gameObject);
	}

	/// <summary>The count the screen shows ("friends/max").</summary>
	static string Count(MenuViewController view) { return view.transform.Find("(count)/countObj").GetComponent<tk2dTextMesh>().text; }

	/// <summary>The screen's row (of the kind given) that shows the name.</summary>
	static GameObject Row<T>(MenuViewController view, string name) where T : Component
	{
		EngineLoop.Step();
		return view.gameObject.GetComponentsInChildren<T>().Single(r => r != null && r.transform.Find("nameObj")?.GetComponent<TextMesh>().text == name).gameObject;
	}

	/// <summary>Presses the friend dialog's Yes.</summary>
	static void Yes()
	{
		Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectsOfType<FriendDialogController>().Any(d => d.gameObject.activeInHierarchy), 60));
		QuestServerTests.OpenDialog<FriendDialogController>().gameObject.SendMessage("TriggerButton2", null);
	}

	[Fact]
	public void TheListsDetailMarksAFriendAndRemovesOneUnmarkedAfterItsConfirm()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			var view = Push(MenuFactory.CreateFriendListView);
			var friend = Assert.Single(Friends.friends);
			Assert.Equal("1/30", Count(view));

			// The row opens the detail; its mark button marks the friend once the server takes it, and again takes it off.
			Row<FriendListController>(view, "Friend").SendMessage("TriggerSelect", null);
			var detail = ((FriendDetailController)typeof(FriendListViewController).GetField("detail", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(view)).gameObject;
			detail.SendMessage("TriggerSetMark", null);
			Assert.True(EngineLoop.RunUntil(() => friend.isMark == 1, 1200));
			detail.SendMessage("TriggerSetMark", null);
			Assert.True(EngineLoop.RunUntil(() => friend.isMark == 0, 1200));

			// Removal, after its confirm: the friend leaves the list and the count, and the held list is dropped.
			detail.SendMessage("TriggerRemoveFriend", null);
			Yes();
			Assert.True(EngineLoop.RunUntil(() => Friends.friends.Count == 0, 1200));
			Assert.Equal("0/30", Count(view));
			Assert.Null(SubInstanceOf<MenuSceneController, MenuManager>.Instance.friendResult.holdData);
		}
	}

	[Fact]
	public void TheConsentScreenAcceptsOneRequestAndDeclinesAnother()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			var view = Push(MenuFactory.CreateFriendConsentView);
			Assert.Equal(new[] { 4001, 5001 }, Friends.requests.Select(r => r.playerId));
			// The asker's leader icon holds the leader's fusion.
			Assert.Equal(1, Row<FriendConsentController>(view, "Asker").GetComponentInChildren<CommonIconController>().UnitFusion);

			// A row's accept, after its confirm: the player joins the friends and the count.
			Row<FriendConsentController>(view, "Asker").SendMessage("TriggerConsent", null);
			Yes();
			Assert.True(EngineLoop.RunUntil(() => Friends.requests.Count == 1, 1200));
			Assert.Equal(new[] { 2001, 4001 }, Friends.friends.Select(f => f.playerId));
			Assert.Equal("2/30", Count(view));

			// The other's decline: the request goes, and the held list is dropped.
			Row<FriendConsentController>(view, "Caller").SendMessage("TriggerCancel", null);
			Yes();
			Assert.True(EngineLoop.RunUntil(() => Friends.requests.Count == 0, 1200));
			Assert.Equal(2, Friends.friends.Count);
			Assert.Null(SubInstanceOf<MenuSceneController, MenuManager>.Instance.friendResult.holdData);
		}
	}

	[Fact]
	public void ASearchFindsAPlayerByDisplayIdAndTheResultSendsARequest()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			// The typed id: the find is kept for the result screen that the search pushes, which shows the player.
			var search = Push(MenuFactory.CreateFriendSearchView);
			search.transform.Find("inputObj").GetComponent<tk2dUITextInput>().Text = "600100100";
			View<FriendSearchResultViewController>();
			search.gameObject.SendMessage("TriggerSearch", null);
			Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<FriendSearchResultViewController>() != null, 1200));
			var result = UnityEngine.Object.FindObjectOfType<FriendSearchResultViewController>();
			Assert.Equal((6001, 1), (Friends.serarchResult.playerId, Friends.canRequest));
			Assert.NotNull(Row<FriendListController>(result, "Wanderer"));

			// The result's request: sent, and its dialog says so.
			result.gameObject.SendMessage("TriggerRequest", null);
			Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<FriendDialogController>() != null, 1200));
			var dialog = QuestServerTests.OpenDialog<FriendDialogController>();
			Assert.Equal(string.Format(TextHelper.Get(20017), "Wanderer"), dialog.transform.Find("explainObj").GetComponent<TextMesh>().text);
		}
	}

	[Fact]
	public void TheRescueLogListsWhoRescuedThePlayer()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			// FriendRescueLogViewController.OnActivated's log.
			LogResult log = null;
			Assert.Null(GameServerTitleTests.Run(WWWHelper.RequestFriendLog(), res => log = res));
			Assert.Equal(new[] { "Stranger", "Friend" }, log.wasRescueLogs.Select(l => l.playerName));
			Assert.Equal(new byte[] { 0, 1 }, log.wasRescueLogs.Select(l => l.isFriend));
			Assert.Equal(new DateTime(2026, 1, 3, 18, 30, 0), log.wasRescueLogs[0].logAt);
			Assert.Single(log.rescueLogs);
		}
	}
}
