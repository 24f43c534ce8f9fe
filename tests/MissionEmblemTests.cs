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
	public void TheEmblemListLoadsThePlayersEmblemsAndLeavingItSendsTheNewChoice()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			Assert.Null(GameServerTitleTests.Run(WWWHelper.RequestEmblemList(), res => {
				User.LoadEmblems(res.playerEmblems);
				User.emblemId = res.emblemId;
			}));
			Assert.Equal(new[] { 1 }, User.emblems.Keys);
			Assert.Equal(1, User.emblemId);
			Assert.Equal(0, User.CountUnreadEmblems());

			// The lock switched on the screen is sent when it closes.
			User.isLockEmblem = 1;
			Assert.Null(GameServerTitleTests.Run(WWWHelper.RequestEmblemUpdate(User.emblemId, User.isLockEmblem)));
			Assert.Equal(1, (int)server.Player["isLockEmblem"]);

			// An emblem the player lacks: the stand-in refuses it and the game's error dialog opens.
			var log = RebootPathTests.CaptureLog(() => {
				WWWHelper.RequestEmblemUpdate(2, 0).Subscribe(_ => Assert.Fail("worn"));
				Assert.True(EngineLoop.RunUntil(() => server.Answered.Last() == "player/emblem/update 10001", 1200));
				EngineLoop.RunUntil(() => false, 30);
			});
			Assert.Contains("Prefabs/Dialog/CommonDialog", log);
			Assert.Equal(1, (int)server.Player["emblemId"]);
		}
	}
}
