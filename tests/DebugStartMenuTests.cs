using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class DebugStartMenuTests
{
	[Fact]
	public void AHostButtonChoosesThatHost()
	{
		BootTests.BootToDebugStart();
		var button = GUIRecorder.LastFrame.Single(l => l.StartsWith("Button:") && l.Contains("custom - "));

		GUIRecorder.Press(button.Substring("Button:".Length));
		EngineLoop.Step();
		EngineLoop.Step();

		Assert.Equal("custom", SingletonMonoBehaviour<DebugManager>.Instance.HostKey);
		Assert.Contains(GUIRecorder.LastFrame, l => l.Contains("Host Key: custom"));
	}

	[Fact]
	public void ClearLocalGeneralSaveDataResetsTheSaveData()
	{
		BootTests.BootToDebugStart();
		var saveManager = SingletonMonoBehaviour<SaveManager>.Instance;
		saveManager.SaveData.userLv = 42;
		saveManager.Save();
		saveManager.Load();
		Assert.Equal(42, saveManager.SaveData.userLv);

		GUIRecorder.Press("Clear Local GeneralSaveData");
		EngineLoop.Step();
		EngineLoop.Step();

		Assert.Equal(0, saveManager.SaveData.userLv);
		saveManager.Load();
		Assert.Equal(0, saveManager.SaveData.userLv);
		Assert.Contains(GUIRecorder.LastFrame, l => l.Contains("Last Command: ") && l.Contains("Clear Local GeneralSaveData"));
	}

	[Fact]
	public void GameStartReadsTheIniFileAndTakesTheChosenHostsServer()
	{
		BootTests.BootToDebugStart();
		var iniUrl = new Uri(Constants.IniFileUrl);
		var listener = new HttpListener();
		listener.Prefixes.Add(iniUrl.GetLeftPart(UriPartial.Authority) + "/");
		listener.Start();
		string askedPath = null;
		Task.Run(() => {
			var context = listener.GetContext();
			askedPath = context.Request.Url.AbsolutePath;
			var ini = "{\"publicVer\":1,\"servers\":[{\"hostType\":\"other\",\"url\":\"http://other.invalid/\"},{\"hostType\":\"stable\",\"url\":\"" + iniUrl.GetLeftPart(UriPartial.Authority) + "/api/\"}]}";
			var body = Encoding.UTF8.GetBytes(ini);
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		});
		try {
			GUIRecorder.Press("GAME START");
			var wwwManager = SingletonMonoBehaviour<WWWManager>.Instance;
			Assert.True(EngineLoop.RunUntil(() => wwwManager.Host != null && wwwManager.Host.url != null, 600));

			Assert.Equal(iniUrl.AbsolutePath, askedPath);
			Assert.Equal(iniUrl.GetLeftPart(UriPartial.Authority) + "/api/", wwwManager.Host.url);
			Assert.Equal("stable", DebugManager.RebootHostKey);
			Assert.False(SingletonMonoBehaviour<DebugManager>.Instance.IsRender);
		} finally {
			listener.Close();
		}
	}
}
