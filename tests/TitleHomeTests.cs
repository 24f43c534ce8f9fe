using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using UniRx;
using UnityEngine;
using Xunit;

/// <summary>From a local server: the title's data (ini file, login, master data), the asset bundles, a tutorial step, a transfer.</summary>
public class TitleHomeTests
{
	/// <summary>Answers each request with the body the path gives (null: 404) until disposed.</summary>
	sealed class LocalServer : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		public readonly List<string> Paths = new List<string>();
		public readonly List<string> Bodies = new List<string>();
		public readonly string Root;

		public LocalServer(Func<string, byte[]> answer)
		{
			Root = new Uri(Constants.IniFileUrl).GetLeftPart(UriPartial.Authority);
			listener.Prefixes.Add(Root + "/");
			listener.Start();
			Task.Run(() => {
				while (listener.IsListening) {
					HttpListenerContext context;
					try { context = listener.GetContext(); } catch (Exception) { return; }
					var path = context.Request.Url.AbsolutePath;
					lock (Paths) Paths.Add(path);
					using (var reader = new StreamReader(context.Request.InputStream)) lock (Bodies) Bodies.Add(reader.ReadToEnd());
					var body = answer(path);
					if (body == null) context.Response.StatusCode = 404;
					else context.Response.OutputStream.Write(body, 0, body.Length);
					context.Response.Close();
				}
			});
		}

		public void Dispose() { listener.Close(); }
	}

	static byte[] Utf8(string s) { return Encoding.UTF8.GetBytes(s); }

	static string Ini(string root)
	{
		return "{\"publicVer\":1,\"servers\":[{\"hostType\":\"stable\",\"url\":\"" + root + "/api/\",\"abUrl\":\"" + root + "/ab/\"}]}";
	}

	/// <summary>Every master table of the reply, empty unless given.</summary>
	static string Masters(Dictionary<string, string> tables)
	{
		var fields = typeof(MasterAllResult).GetFields().Where(f => f.FieldType.IsArray).Select(f => f.Name);
		return "{\"code\":0," + string.Join(",", fields.Select(n => "\"" + n + "\":" + (tables.ContainsKey(n) ? tables[n] : "[]"))) + "}";
	}

	static void Wait(IObservable<Unit> stream)
	{
		bool done = false;
		Exception error = null;
		stream.Subscribe(_ => { }, ex => { error = ex; done = true; }, () => done = true);
		Assert.True(EngineLoop.RunUntil(() => done, 600));
		Assert.Null(error);
	}

	[Fact]
	public void TitleDataLogsInAndGivesTheMasterDataToEachManager()
	{
		BootTests.BootToDebugStart();
		var masters = Masters(new Dictionary<string, string> {
			{ "settings", "[{\"keyStr\":\"root_ConnectTimeoutSec\",\"prmStr\":\"45\"},{\"keyStr\":\"root_Inherit_Help\",\"prmStr\":\"help.html\"}]" },
			{ "texts", "[{\"id\":10013,\"text\":\"Clear the cache?\"}]" },
			{ "tutorialSteps", "[{\"id\":2000},{\"id\":2100},{\"id\":3000}]" },
			{ "theaterStories", "[{\"id\":101,\"triggerType\":101},{\"id\":102,\"triggerType\":101}]" },
			{ "units", "[{\"id\":1001,\"name\":\"Liena\"}]" },
		});
		using (var server = new LocalServer(path => {
			switch (path) {
			case "/ini": return Utf8(Ini(new Uri(Constants.IniFileUrl).GetLeftPart(UriPartial.Authority)));
			case "/api/login": return Utf8("{\"code\":0,\"player\":{\"id\":7,\"name\":\"Taro\",\"inviteCode\":\"INV7\",\"displayId\":\"1234567\"},\"abVersion\":\"3\"}");
			case "/api/master": return Utf8(masters);
			default: return null;
			}
		})) {
			Wait(SingletonMonoBehaviour<GameRuleManager>.Instance.LoadDataForTitleIfNeed());
			Assert.Equal(new[] { "/ini", "/api/login", "/api/master" }, server.Paths.ToArray());
		}

		Assert.Equal(7, WWWHelper.GetUid());
		Assert.Equal("Taro", SingletonMonoBehaviour<UserManager>.Instance.UserName);
		Assert.Equal("INV7", SingletonMonoBehaviour<UserManager>.Instance.InviteCode);
		Assert.Equal("3", SingletonMonoBehaviour<SettingManager>.Instance.abVersion);
		Assert.Equal("help.html", SingletonMonoBehaviour<SettingManager>.Instance.Settings.root_Inherit_Help);
		Assert.Equal(45, SingletonMonoBehaviour<WWWManager>.Instance.ConnectTimeoutSec);
		Assert.Equal("Clear the cache?", TextHelper.Get(10013));
		Assert.Equal(3000, TutorialStepMasterManager.Instance.GetNextStep(2100));
		Assert.Equal(TutorialStepMasterManager.Completed, TutorialStepMasterManager.Instance.GetNextStep(3000));
		Assert.Equal(new[] { 101, 102 }, SingletonMonoBehaviour<MasterManager>.Instance.GetTheaterStoriesByTriggerType(101).Select(s => s.id).ToArray());
		Assert.Equal("Liena", SingletonMonoBehaviour<UnitManager>.Instance.UnitMasters[1001].name);
		// Loaded once a boot: a second call asks nothing.
		Wait(SingletonMonoBehaviour<GameRuleManager>.Instance.LoadDataForTitleIfNeed());
	}

	[Fact]
	public void TheBundlesOfTheLoginsVersionAreDownloadedOnceAndTheirAssetsLoad()
	{
		BootTests.BootToDebugStart();
		Environment.SetEnvironmentVariable("UNITY_TEMPORARY_CACHE_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));
		var root = new Uri(Constants.IniFileUrl).GetLeftPart(UriPartial.Authority);
		SingletonMonoBehaviour<WWWManager>.Instance.Host = new HostModel { abUrl = root + "/ab/" };
		SingletonMonoBehaviour<SettingManager>.Instance.abVersion = "3";
		var folder = "/ab/" + PlatformHelper.PlatformRuntimeShortName + "/3/";
		var bundle = new MemoryStream();
		using (var zip = new ZipArchive(bundle, ZipArchiveMode.Create, true))
		using (var writer = new StreamWriter(zip.CreateEntry("assets/story/s101.txt").Open()))
			writer.Write("once upon a time");
		var progress = new List<string>();
		using (var server = new LocalServer(path => {
			if (path == folder + "asset_bundle.json") return Utf8("{\"assetBundles\":[{\"name\":\"story\",\"crc\":11,\"files\":[\"Assets/Story/s101.txt\"]}]}");
			if (path == folder + "story") return bundle.ToArray();
			return null;
		})) {
			var manager = SingletonMonoBehaviour<AssetBundleManager>.Instance;
			bool done = false;
			manager.PreLoadAssetBundle(() => done = true, (count, max) => progress.Add(count + "/" + max));
			Assert.True(EngineLoop.RunUntil(() => done, 600));
			Assert.Equal(new[] { folder + "asset_bundle.json", folder + "story" }, server.Paths.ToArray());
			Assert.Equal(new[] { "0/1", "1/1" }, progress.ToArray());

			// Known and unchanged: the next boot downloads only the index.
			done = false;
			manager.PreLoadAssetBundle(() => done = true, null);
			Assert.True(EngineLoop.RunUntil(() => done, 600));
			Assert.Equal(3, server.Paths.Count);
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
		BootTests.BootToDebugStart();
		var root = new Uri(Constants.IniFileUrl).GetLeftPart(UriPartial.Authority);
		SingletonMonoBehaviour<WWWManager>.Instance.Host = new HostModel { url = root + "/api/" };
		TutorialStepMasterManager.Instance.Import(LitJson.JsonMapper.ToObject<TutorialStepMasterBaseModel[]>("[{\"id\":2000},{\"id\":2100},{\"id\":3000}]"));
		var user = UnitBoxTests.SetUser("[]", "[]");
		using (var server = new LocalServer(path => path == "/api/tutorial" ? Utf8("{\"code\":0}") : null)) {
			var step = new Tutorial.TutorialStepEmpty(2100);
			Assert.Equal(3000, user.tutorialId);
			bool done = false;
			Observable.FromCoroutine(step.Enter).Subscribe(_ => { }, () => done = true);
			Assert.True(EngineLoop.RunUntil(() => done && server.Bodies.Count == 1, 600));
			Assert.Equal("/api/tutorial", server.Paths.Single());
			Assert.Contains("id=2100", server.Bodies.Single());
		}
		new Tutorial.TutorialStepEmpty(3000);
		Assert.Equal(Defs.TutorialStepId.Finish, user.tutorialId);
	}

	[Fact]
	public void AfterATransferTheLocalDataIsClearedAndTheNextLoginUsesTheSameUuid()
	{
		BootTests.BootToDebugStart();
		var root = new Uri(Constants.IniFileUrl).GetLeftPart(UriPartial.Authority);
		SingletonMonoBehaviour<WWWManager>.Instance.Host = new HostModel { url = root + "/api/" };
		var saves = SingletonMonoBehaviour<SaveManager>.Instance;
		var uuid = saves.GetUuid();
		saves.SaveData.userLv = 12;
		saves.Save();
		using (var server = new LocalServer(path => path == "/api/inherit/inherit" ? Utf8("{\"code\":0}")
			: path == "/api/login" ? Utf8("{\"code\":0,\"player\":{\"id\":5}}") : null)) {
			bool done = false;
			Observable.FromCoroutine(() => WWWHelper.RequestPlayerInherit(123, "code9", _ => done = true)).Subscribe();
			Assert.True(EngineLoop.RunUntil(() => done, 600));
			Assert.Contains("code9", server.Bodies[0]);

			SingletonMonoBehaviour<GameRuleManager>.Instance.ClearSaveData();
			Assert.Equal(0, saves.SaveData.userLv);
			saves.Load();
			Assert.Equal(uuid, saves.GetUuid());

			done = false;
			WWWHelper.RequestLogin(saves.GetUuid()).Subscribe(_ => done = true);
			Assert.True(EngineLoop.RunUntil(() => done, 600));
			Assert.Contains(uuid, server.Bodies[1]);
		}
	}
}
