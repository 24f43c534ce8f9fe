using System;
using System.Linq;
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
	public void TheHomeReportsTheStoryMetGivesTheDaysBonusAndResumesAPendingRequest()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			User.tutorialId = 9999;
			// The home's story check: a master story whose sector is open starts, up to its dialog.
			var opened = new TheaterStoryTriggerChecker(TheaterStoryTriggerType.HomeOpenSector,
				story => SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.IsPlayableSector(story.triggerPrm1));
			var log = RebootPathTests.CaptureLog(() => Assert.True(SingletonMonoBehaviour<MasterManager>.Instance.CheckAndPlayTheaterStory(opened).MoveNext()));
			Assert.Contains("Prefabs/Dialog/TheaterDialog", log);
			// The next visit reports the stories met before asking for the home data.
			Assert.Null(GameServerTitleTests.Run(WWWHelper.RequestTheaterStoryUpdate(User.GetTheaterStoriesForUpdate())));
			Assert.Equal(2, (int)server.Player["theaterStories"].AsArray().Single()["storyId"]);
			Assert.Empty(User.GetTheaterStoriesForUpdate());

			HomeOperation.HomeResult home = null;
			Assert.Null(GameServerTitleTests.Run(WWWHelper.RequestHome(), res => home = res));
			// The day's first visit: day 1 of the bonus, its gift with the four in the box.
			var bonus = Assert.Single(home.bonus);
			Assert.Equal(1, bonus.count);
			Assert.Equal(5, home.message);
			Assert.Equal(new[] { "gacha", "shop" }, home.banners.Select(b => b.bannerLink));
			Assert.Equal(User.stamina, home.stamina);
			Assert.Equal(User.emblemId, home.playerEmblem.emblemId);
			Assert.Equal(1, home.unreadActmissionCount);
			Assert.Equal(0, home.isNeedEmblemNotice);
			Assert.Null(home.incompletedRequestResult);
			Assert.Empty(home.rescuedDecks);

			// A guarded request left unanswered: the home sends its id and takes the player back.
			SingletonMonoBehaviour<SaveManager>.Instance.SaveRequest(77);
			server.Player["coin"] = 4321;
			Assert.Null(GameServerTitleTests.Run(WWWHelper.RequestHome(SingletonMonoBehaviour<SaveManager>.Instance.RequestSaveData.requestId), res => home = res));
			Assert.Empty(home.bonus);
			SingletonMonoBehaviour<UserManager>.Instance.SetUserData(home.incompletedRequestResult.player);
			SingletonMonoBehaviour<SaveManager>.Instance.FinishRequest();
			Assert.Equal(4321, User.coin);
			Assert.False(SingletonMonoBehaviour<SaveManager>.Instance.HasIncompletedRequest());
		}
	}

	[Fact]
	public void TheGiftBoxGivesOneGiftThenTheRestAndTheReloadedPlayerHoldsThem()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			HomeOperation.MessageModel[] messages = null;
			Assert.Equal(Types.ResponseCode.Success, Call<HomeOperation.MsgListResult>((ok, failed) => WWWHelper.RequestMsgList(ok, failed, false), res => messages = res.messages));
			Assert.Equal(new[] { 1, 10002, 101, 10 }, messages.Select(m => m.itemId));

			// The unit gift: the unit joins the box and counts as owned.
			var units = User.GetUnitList().Count;
			var unitGift = messages.Single(m => MasterDataId.IsUnitNormal(m.itemId));
			Assert.Equal(Types.ResponseCode.Success, Call<HomeOperation.MsgReceiveResult>((ok, failed) => WWWHelper.RequestMsgReceive(unitGift.id, ok, failed, false), res => {
				User.AddUnits(new[] { res.unit });
				User.SetUnitStats(res.unit.unitId, Types.UnitStats.Owned);
				messages = res.messages;
			}));
			Assert.Equal(units + 1, User.GetUnitList().Count);
			Assert.Equal(3, messages.Length);

			// The rest at once: gems and coins as the server counts them, items added.
			int coin = User.coin, herbs = User.GetItemCount(101);
			Assert.Equal(Types.ResponseCode.Success, Call<HomeOperation.MsgAllReceiveResult>((ok, failed) => WWWHelper.RequestMsgAllReceive(ok, failed, false), res => {
				foreach (var item in res.items) User.SetItemCount(item.itemId, User.GetItemCount(item.itemId) + item.getTotal);
				User.gem = res.gem.Value;
				User.coin = res.coin.Value;
				messages = res.messages;
			}));
			Assert.Empty(messages);
			Assert.Equal(new[] { 50 + 10, coin + 500, herbs + 3 }, new[] { User.gem, User.coin, User.GetItemCount(101) });

			// The home's reload of the player agrees with what the box gave (gems stay hidden during the tutorial).
			var given = new[] { User.coin, User.GetItemCount(101), User.GetUnitList().Count };
			Assert.Null(GameServerTitleTests.Run(SingletonMonoBehaviour<GameRuleManager>.Instance.RequestUserData()));
			Assert.Equal(given, new[] { User.coin, User.GetItemCount(101), User.GetUnitList().Count });

			// A gift already taken: the stand-in refuses and the game's error dialog opens.
			var log = RebootPathTests.CaptureLog(() => Call<HomeOperation.MsgReceiveResult>((ok, failed) => WWWHelper.RequestMsgReceive(unitGift.id, ok, failed, false), _ => Assert.Fail("given twice")));
			Assert.Equal("home/msg_receive 10001", server.Answered.Last());
			Assert.Contains("Prefabs/Dialog/CommonDialog", log);
		}
	}
}
