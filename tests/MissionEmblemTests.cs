using System;
using System.Linq;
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
		Assert.Equal(30, missions[0].Mission.id);
	}

	[Fact]
	public void AnEmblemShowsItsNameAndNoEmblemShowsTheLevel()
	{
		BootTests.BootToDebugStart();
		var emblems = SingletonMonoBehaviour<MasterManager>.Instance.EmblemMasterManager;
		emblems.Import(JsonMapper.ToObject<EmblemMasterBaseModel[]>("[{\"id\":3,\"name\":\"Hero\"}]"));

		Assert.Equal("Hero", EmblemMasterManager.Instance.GetEmblemNameOrLvText(3, 12));
		Assert.Equal("Lv.12", EmblemMasterManager.Instance.GetEmblemNameOrLvText(0, 12));
	}

	static UserModel User { get { return SingletonMonoBehaviour<UserManager>.Instance.User; } }

	[Fact]
	public void TheMissionListGivesAClearedMissionsRewardToTheGiftBoxAndRefusesOneStillOpen()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			Assert.False(WWWHelper.IsEnableDummyActmissionApi);
			// The mission screen (its prefab stood in for, under the menu scene) counts what is not yet received, as the home does.
			new GameObject("MenuScene").AddComponent<MenuSceneController>();
			var prefab = GameServerTitleTests.StandIn<ActmissionListViewController>(ResourceHelper.GetMenuPrefabPath("ActmissionListView"), typeof(UITouchController), typeof(tk2dUIScrollbar), typeof(tk2dSprite));
			new GameObject("label", typeof(tk2dSprite)).transform.SetParent(prefab.transform.Find("actmissionCategoryNameTr"), false);
			var view = MenuFactory.CreateActmissionListView();
			view.OnCreate();
			bool shown = false;
			view.OnActivated(() => shown = true);
			Assert.True(EngineLoop.RunUntil(() => shown, 1200));
			HomeOperation.HomeResult home = null;
			Assert.Null(GameServerTitleTests.Run(WWWHelper.RequestHome(), res => home = res));
			Assert.Equal(User.unreadActmissionCount, home.unreadActmissionCount);

			ActmissionWihtPlayerModel[] missions = null;
			Assert.Null(GameServerTitleTests.Run(WWWHelper.RequestActmissionList(), res => missions = res.playerActmissions));
			Assert.Equal(new[] { 4, 1 }, missions.Select(m => m.playerActmission.state));
			Assert.Equal("First steps", missions[0].actmission.name);

			// The screen sends only a cleared one (state 4): it becomes received, its dialogs come along.
			ActmissionReceiveRewardOperationResultModel reward = null;
			Assert.Null(GameServerTitleTests.Run(WWWHelper.RequestActmissionRewardReceive(missions[0].actmission.id), res => reward = res));
			Assert.Equal(5, reward.playerActmissions.Single().playerActmission.state);
			Assert.Equal("First steps", reward.infoDialogs.Single().title);
			HomeOperation.MessageModel[] messages = null;
			WWWHelper.RequestMsgList(res => messages = res.messages, null, false);
			Assert.True(EngineLoop.RunUntil(() => messages != null, 1200));
			Assert.Equal(missions[0].actmission.itemId, messages.Last().itemId);

			// One still open: the stand-in refuses it and the game's error dialog opens.
			var log = RebootPathTests.CaptureLog(() => {
				WWWHelper.RequestActmissionRewardReceive(missions[1].actmission.id).Subscribe(_ => Assert.Fail("received"));
				Assert.True(EngineLoop.RunUntil(() => server.Answered.Last() == "player/actmission/receive_reward 10001", 1200));
				EngineLoop.RunUntil(() => false, 30);
			});
			Assert.Contains("Prefabs/Dialog/CommonDialog", log);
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

			// An emblem the player lacks: the stand-in refuses it and the game's error dialog opens.
			var log = RebootPathTests.CaptureLog(() => {
				WWWHelper.RequestEmblemUpdate(3, 0).Subscribe(_ => Assert.Fail("worn"));
				Assert.True(EngineLoop.RunUntil(() => server.Answered.Last() == "player/emblem/update 10001", 1200));
				EngineLoop.RunUntil(() => false, 30);
			});
			Assert.Contains("Prefabs/Dialog/CommonDialog", log);
			Assert.Equal(1, (int)server.Player["emblemId"]);
		}
	}
}
