using System;
using System.Linq;
using UniRx;
using UnityEngine;
using Xunit;

/// <summary>The ranking screen against the game server stand-in.</summary>
public class RankingServerTests
{
	[Fact]
	public void TheRankingPagesAskForTheirRankingAndTheOwnRankShowsThePlayersRow()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			// The top page's orders: this week's map plays (last week, latest), all time, then the map scores.
			var orders = RankingViewController.CreateDefaultRankingOrders();
			Assert.Equal(new[] { 1, 1, 2, 202, 202, 200 }, orders.Select(o => o.rankingId));
			var now = SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst;
			Assert.Equal(now.AddDays(-7).Date, orders[0].time.Value.Date);

			RankingOperation.RankingOperationResult ranking = null;
			Assert.Null(GameServerTitleTests.Run(WWWHelper.RequestRanking(orders[1]), res => ranking = res));
			Assert.Equal(1, ranking.rankingId);

			// The switch to the own rank asks again for the player's row alone.
			var mine = new RankingViewController.RankingOrder(orders[1].rankingId, orders[1].param, orders[1].time, true);
			Assert.Null(GameServerTitleTests.Run(WWWHelper.RequestRanking(mine), res => ranking = res));
			Assert.Equal(WWWHelper.GetUid(), ranking.scores.Single().player.playerId);

			// A ranking the master lacks: the stand-in refuses it and the game's error dialog opens.
			var log = RebootPathTests.CaptureLog(() => {
				WWWHelper.RequestRanking(new RankingViewController.RankingOrder(999, 0, now, false)).Subscribe(_ => Assert.Fail("ranked"));
				Assert.True(EngineLoop.RunUntil(() => server.Answered.Last() == "ranking 10001", 1200));
				EngineLoop.RunUntil(() => false, 30);
			});
			Assert.Contains("Prefabs/Dialog/CommonDialog", log);
		}
	}
}
