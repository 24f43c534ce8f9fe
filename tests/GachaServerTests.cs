using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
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

	[Fact]
	public void TheBannersLineupNamesTheUnitsOfEachRarity()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			var gacha = ListedGachas().Single();
			GachaLineupOperationResult res = null;
			Assert.Null(GameServerTitleTests.Run(Observable.FromCoroutine(() => WWWHelper.RequestGachaLineup(gacha.id, r => res = r))));

			var lineups = server.Data("gacha").AsArray().Single(g => (int)g["id"] == gacha.id)["lineups"].AsArray();
			Assert.Equal(lineups.Select(l => (int)l["percent"]), res.lineups.Select(l => l.percent));
			Assert.Equal(lineups.SelectMany(l => l["units"].AsArray().Select(u => (int)u)), res.lineups.SelectMany(l => l.units));
			// The banner's lineup text names each unit from the master data.
			Assert.Equal(new[] { "Swordsman", "Knight", "Archer", "Mage" },
				res.lineups.SelectMany(l => l.units).Select(id => SingletonMonoBehaviour<UnitManager>.Instance.GetMaster(id).name));
		}
	}

	[Fact]
	public void ADrawTakesTheGemsAndItsUnitsJoinTheBoxWhileTheRequestIsGuarded()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			var user = SingletonMonoBehaviour<UserManager>.Instance.User;
			user.tutorialId = 9999;
			var save = SingletonMonoBehaviour<SaveManager>.Instance;
			var gacha = ListedGachas().Single();
			int gems = (int)server.Player["gem"], held = user.GetUnitList().Count, total = server.Player["units"].AsArray().Count;
			Assert.False(save.HasIncompletedRequest());

			// GachaViewController.whenDraw: the gems from the reply, then the stage shows the units and
			// they join the box; the stage's last reveal finishes the guarded request.
			GachaDrawOperationResult res = null;
			Assert.Null(GameServerTitleTests.Run(WWWHelper.RequestGachaDraw(gacha.id, 1), r => res = r));
			user.gem = res.afterGem;
			Assert.True(save.HasIncompletedRequest());
			user.AddUnits(res.units);
			save.FinishRequest();

			Assert.Equal(gems - gacha.price, user.gem);
			Assert.Equal(user.gem, (int)server.Player["gem"]);
			var drawn = Assert.Single(res.units);
			Assert.Equal(held + 1, user.GetUnitList().Count);
			Assert.Equal(drawn.unitId, user.GetUnit(drawn.id).unitId);
			Assert.Contains(drawn.unitId, server.Data("gacha").AsArray()[0]["lineups"].AsArray().SelectMany(l => l["units"].AsArray().Select(u => (int)u)));
			Assert.False(save.HasIncompletedRequest());

			// Ten draws with gems for fewer: the banner checks one draw's price only, the stand-in refuses,
			// and the request stays pending behind the error dialog.
			Assert.True(gacha.price <= user.gem && gacha.price * 10 > user.gem);
			var log = RebootPathTests.CaptureLog(() => {
				WWWHelper.RequestGachaDraw(gacha.id, 10).Subscribe(_ => Assert.Fail("drawn"));
				Assert.True(EngineLoop.RunUntil(() => server.Answered.Contains("gacha/draw 10001"), 1200));
				EngineLoop.RunUntil(() => false, 30);
			});
			Assert.Contains("Prefabs/Dialog/CommonDialog", log);
			Assert.Equal(user.gem, (int)server.Player["gem"]);
			Assert.Equal(total + 1, server.Player["units"].AsArray().Count);
			Assert.True(save.HasIncompletedRequest());
		}
	}
}
