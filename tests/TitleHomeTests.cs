using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UniRx;
using UnityEngine;
using Xunit;

/// <summary>The title and the account: the title data, a tutorial step, the transfer, deletion and the name against the
/// game server stand-in; the asset bundles of the stand-in's folder.</summary>
public class TitleHomeTests
{
	static UserModel User { get { return SingletonMonoBehaviour<UserManager>.Instance.User; } }

	static string Setting(GameServer.Server server, string key)
	{
		return (string)server.Data("master/settings").AsArray().First(s => (string)s["keyStr"] == key)["prmStr"];
	}

	/// <summary>Runs a request coroutine of the game (as a screen starts it) to its end.</summary>
	static void RunRoutine(System.Collections.IEnumerator routine)
	{
		bool done = false;
		Observable.FromCoroutine(() => routine).Subscribe(_ => { }, () => done = true);
		Assert.True(EngineLoop.RunUntil(() => done, 1200));
	}

	[Fact]
	public void TheTitleDataReachesTheSettingsAndTheStoriesOncePerBoot()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			Assert.Equal((string)server.Player["inviteCode"], SingletonMonoBehaviour<UserManager>.Instance.InviteCode);
			Assert.Equal((string)server.Player["abVersion"], SingletonMonoBehaviour<SettingManager>.Instance.abVersion);
			Assert.Equal(Setting(server, "root_Inherit_Help"), SingletonMonoBehaviour<SettingManager>.Instance.Settings.root_Inherit_Help);
			Assert.Equal(int.Parse(Setting(server, "root_ConnectRetryCnt")), SingletonMonoBehaviour<WWWManager>.Instance.ConnectRetryCnt);
			Assert.Equal(new[] { 2 }, SingletonMonoBehaviour<MasterManager>.Instance.GetTheaterStoriesByTriggerType(TheaterStoryTriggerType.HomeOpenSector).Select(s => s.id));
			// Loaded once a boot: a second call asks nothing.
			var asked = server.Answered.Count;
			Assert.Null(GameServerTitleTests.Run(SingletonMonoBehaviour<GameRuleManager>.Instance.LoadDataForTitleIfNeed()));
			Assert.Equal(asked, server.Answered.Count);
		}
	}

	[Fact]
	public void TheBundlesOfTheLoginsVersionAreDownloadedOnceAndTheirAssetsLoad()
	{
		Environment.SetEnvironmentVariable("UNITY_TEMPORARY_CACHE_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
		var progress = new List<string>();
		using (var server = GameServerTitleTests.BootToHome()) {
			var folder = "/ab/" + PlatformHelper.PlatformRuntimeShortName + "/" + (string)server.Player["abVersion"] + "/";
			var answered = server.Answered.Count;
			var manager = SingletonMonoBehaviour<AssetBundleManager>.Instance;
			bool done = false;
			manager.PreLoadAssetBundle(() => done = true, (count, max) => progress.Add(count + "/" + max));
			Assert.True(EngineLoop.RunUntil(() => done, 600));
			Assert.Equal(new[] { folder + "asset_bundle.json", folder + "story" }, server.Answered.Skip(answered));
			Assert.Equal(new[] { "0/1", "1/1" }, progress.ToArray());

			// Known and unchanged: the next boot downloads only the index.
			done = false;
			manager.PreLoadAssetBundle(() => done = true, null);
			Assert.True(EngineLoop.RunUntil(() => done, 600));
			Assert.Equal(answered + 3, server.Answered.Count);
		}

		var assets = SingletonMonoBehaviour<AssetBundleManager>.Instance;
		Assert.True(assets.HasResource("s101.txt"));
		Assert.Equal("once upon a time", assets.GetOrNull<TextAsset>("s101.txt").text);
		TextAsset loaded = null;
		assets.LoadOrNull<TextAsset>("Assets/Story/s101.txt", asset => loaded = asset);
		Assert.True(EngineLoop.RunUntil(() => loaded != null, 120));
		Assert.Equal("once upon a time", loaded.text);
		Assert.Null(assets.GetOrNull<TextAsset>("s102.txt"));
	}

	[Fact]
	public void ATutorialStepMovesThePlayerToTheNextStepAndTellsTheServerTheStepEntered()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			var step = new Tutorial.TutorialStepEmpty(2000);
			bool done = false;
			Observable.FromCoroutine(step.Enter).Subscribe(_ => { }, () => done = true);
			Assert.True(EngineLoop.RunUntil(() => done && server.Answered.Last() == "tutorial 0", 1200));
			Assert.Equal(2000, (int)server.Player["tutorialId"]);
		}
	}

	[Fact]
	public void TheSystemMenusTransferCodeMovesThePlayerAtTheTitleOnce()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			// The system menu asks for a code; the transfer dialog would show it.
			PlayerDataInheritBaseModel inherit = null;
			RunRoutine(WWWHelper.RequestPlayerInheritIssue(res => inherit = res.inherit));

			// The other device's title sends them.
			bool moved = false;
			RunRoutine(WWWHelper.RequestPlayerInherit(inherit.inheritId, inherit.inheritCode, _ => moved = true));
			Assert.True(moved);

			// The code is used up: a second transfer is refused with the game's error dialog.
			var log = RebootPathTests.CaptureLog(() => {
				Observable.FromCoroutine(() => WWWHelper.RequestPlayerInherit(inherit.inheritId, inherit.inheritCode, _ => Assert.Fail("moved twice"))).Subscribe();
				Assert.True(EngineLoop.RunUntil(() => server.Answered.Last() == "inherit/inherit 10002", 1200));
				EngineLoop.RunUntil(() => false, 30);
			});
			Assert.Contains("Prefabs/Dialog/CommonDialog", log);
		}
	}

	[Fact]
	public void TheTitlesDeleteAfterItsTwoQuestionsDeletesThePlayerThenTheLocalDataAndReboots()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			var saves = SingletonMonoBehaviour<SaveManager>.Instance;
			saves.SaveData.userLv = 12;
			// The title's delete (TitleViewController.TriggerDataDelete), its two questions answered Yes: the server
			// first, then the local data, then the reboot.
			var title = UnityEngine.Object.Instantiate(GameServerTitleTests.StandIn<TitleViewController>("(stand-in)/TitleView", typeof(tk2dTextMesh), typeof(UITouchController)));
			GameServerTitleTests.StandIn<CommonDialogController>("Prefabs/Dialog/CommonDialog", typeof(ShadowTextController), typeof(TextMeshController));
			var log = RebootPathTests.CaptureLog(() => {
				title.gameObject.SendMessage("TriggerDataDelete", null);
				for (int yes = 0; yes < 2; yes++, EngineLoop.RunUntil(() => false, 30))
					QuestServerTests.OpenDialog<CommonDialogController>().gameObject.SendMessage("TriggerButton2", null);
				Assert.True(EngineLoop.RunUntil(() => saves.SaveData.userLv == 0, 1200));
			});
			Assert.Contains("playerDelete 0", log);
			Assert.Contains("SceneManager.LoadScene: reboot", log);
		}
	}

	[Fact]
	public void TheSystemMenusNameChangeKeepsTheNameAsTypedAndABlankNameCannotBeSubmitted()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			// The system menu's name change opens the name dialog with the name as it stands.
			Action open = () => DialogHelper.ShowNameChange(SingletonMonoBehaviour<UserManager>.Instance.UserName, null, null);
			Assert.True(GameServerTitleTests.EnterName(open, "ミカ"));
			Assert.True(EngineLoop.RunUntil(() => SingletonMonoBehaviour<UserManager>.Instance.UserName == "ミカ", 1200));
			Assert.False(GameServerTitleTests.EnterName(open, "  "));
		}
	}
}
