using System;
using System.Linq;
using System.Reflection;
using UniRx;
using UnityEngine;
using LitJson;
using Xunit;

/// <summary>Mission and emblem masters as MasterManager imports them, looked up the way the screens do; the mission
/// (actmission) and emblem screens against the game server stand-in.</summary>
public class MissionEmblemTests
{
	[Fact]
	public void ASectorListsItsOwnMissionsInMasterOrderWithThePlayersProgress()
	{
		BootTests.BootToDebugStart();
		SingletonMonoBehaviour<MasterManager>.Instance.MissionMasterManager.Import(JsonMapper.ToObject<MissionMasterModel[]>(
			"[{\"id\":30,\"questType\":1,\"questSectorId\":5},{\"id\":10,\"questType\":1,\"questSectorId\":5},"
			+ "{\"id\":20,\"questType\":1,\"questSectorId\":6},{\"id\":40,\"questType\":2,\"questSectorId\":5}]"));
		var user = UnitBoxTests.SetUser("[]", "[]", "[{\"playerId\":1,\"missionId\":10,\"state\":2}]");

		var missions = user.GetMissionsByQuestSectorId(new XquestSectorId(1, 0, 5));

		Assert.Equal(new[] { 30, 10 }, missions.Select(m => m.missionId).ToArray());
		Assert.Equal(0, missions[0].state);
		Assert.Equal(2, missions[1].state);
	}

	static UserModel User { get { return SingletonMonoBehaviour<UserManager>.Instance.User; } }

	[Fact]
	public void TheMissionListsTapOnAClearedMissionReceivesItsRewardAndTheUnreadCountDrops()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			// The mission screen (its prefab and its rows' stood in for, under the menu scene), its list shown.
			new GameObject("MenuScene").AddComponent<MenuSceneController>();
			var icon = GameServerTitleTests.StandIn<CommonIconController>("Prefabs/UI/CommonIcon", typeof(tk2dSprite), typeof(tk2dTextMesh), typeof(tk2dSlicedSprite), typeof(PrefabInPrefab));
			icon.AddComponent<BoxCollider>();
			var item = GameServerTitleTests.StandIn<UIActmissionItemController>("Prefabs/UI/ActmissionItem", typeof(tk2dTextMesh), typeof(UITouchController));
			typeof(PrefabInPrefab).GetField("prefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(item.transform.Find("rewardIconPrefab").GetComponent<PrefabInPrefab>(), icon);
			var prefab = GameServerTitleTests.StandIn<ActmissionListViewController>(ResourceHelper.GetMenuPrefabPath("ActmissionListView"), typeof(UITouchController), typeof(tk2dUIScrollbar), typeof(tk2dSprite));
			// The category header's label, with the first category's sprite.
			var label = new GameObject("label", typeof(tk2dSprite), typeof(tk2dSpriteCollectionData));
			label.GetComponent<tk2dSpriteCollectionData>().spriteDefinitions = new[] { new tk2dSpriteDefinition { name = "actmission_category_name_01" } };
			label.GetComponent<tk2dSprite>().Collection = label.GetComponent<tk2dSpriteCollectionData>();
			label.transform.SetParent(prefab.transform.Find("actmissionCategoryNameTr"), false);
			var view = MenuFactory.CreateActmissionListView();
			view.OnCreate();
			bool shown = false;
			view.OnActivated(() => shown = true);
			Assert.True(EngineLoop.RunUntil(() => shown, 1200));
			Assert.Equal(2, User.unreadActmissionCount);

			// The cleared one's row (state 4): its tap sends the receive, and the mission counts as received.
			var rows = view.gameObject.GetComponentsInChildren<UIActmissionItemController>();
			rows.Single(r => r.transform.Find("nameObj").GetComponent<tk2dTextMesh>().text == "First steps").GetComponentInChildren<UITouchController>().onClick();
			Assert.True(EngineLoop.RunUntil(() => User.unreadActmissionCount == 1, 1200));
		}
	}

	[Fact]
	public void TheEmblemScreenMarksTheNewEmblemReadsThemAllAndLeavingItSendsTheNewLock()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			// The screen as MenuFactory makes it, its prefab and its rows' stood in for, under the menu scene.
			new GameObject("MenuScene").AddComponent<MenuSceneController>();
			GameServerTitleTests.StandIn<EmblemItemController>("Prefabs/UI/EmblemItem", typeof(UITouchController));
			GameServerTitleTests.StandIn<EmblemListViewController>(ResourceHelper.GetMenuPrefabPath("EmblemListView"),
				typeof(UITouchController), typeof(UIBrightnessController), typeof(BoxCollider), typeof(tk2dUIScrollbar));
			// The home's count of the unread ones, as the home left it.
			SubInstanceOf<MenuSceneController, MenuManager>.Instance.UnreadEmblemCount = User.CountUnreadEmblems();
			Assert.Equal(1, SubInstanceOf<MenuSceneController, MenuManager>.Instance.UnreadEmblemCount);
			var view = MenuFactory.CreateEmblemListView();
			view.OnCreate();
			bool shown = false;
			view.OnActivated(() => shown = true);
			Assert.True(EngineLoop.RunUntil(() => shown, 1200));
			// The new emblem's row is marked new; then every emblem counts as read.
			var rows = view.gameObject.GetComponentsInChildren<EmblemItemController>();
			Assert.Equal(new[] { true, false }, rows.OrderByDescending(r => r.EmblemId).Select(r => r.transform.Find("newMarkObj").gameObject.activeSelf));
			Assert.Equal(0, SubInstanceOf<MenuSceneController, MenuManager>.Instance.UnreadEmblemCount);

			// The lock switched on the screen is sent when it closes.
			view.gameObject.SendMessage("TriggerLockSwitch", null);
			bool closed = false;
			view.OnDeactivated(() => closed = true);
			Assert.True(EngineLoop.RunUntil(() => closed, 1200));
			Assert.Equal(1, (int)server.Player["isLockEmblem"]);
		}
	}
}
