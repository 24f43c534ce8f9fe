/*
 * Presses the test screen's CPI and CLICK buttons through the frame loop and checks the console
 * log for one CPI call, the click's campaign address and no CPA call.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class AdSdkTestScreenTests
{
	[Fact]
	public void EachButtonCallsItsSdkCallOnce()
	{
		EngineLoop.Reset();
		new GameObject("main").AddComponent<mainTestPlugin>();
		var output = new StringWriter();
		var previous = Console.Out;
		Console.SetOut(output);
		try {
			EngineLoop.Step();
			Assert.Contains("Button:CPI", GUIRecorder.LastFrame);
			GUIRecorder.Press("CPI");
			EngineLoop.Step();
			GUIRecorder.Press("CLICK");
			EngineLoop.Step();
			EngineLoop.Step();
		} finally {
			// Console output is restored even when an assertion inside fails, so later tests print
			// normally.
			Console.SetOut(previous);
		}
		var log = output.ToString();
		Assert.Single(log.Split('\n'), l => l.Contains("eeafPlugin.CPI(YOUR_APP_ID, eeafplugin, , PLUGIN_CS_USER_01)"));
		Assert.Contains("http://pc.eeaf.jp/qr?c=YOUR_CAMPAIGN_CODE&sid=test654321", log);
		Assert.DoesNotContain("eeafPlugin.CPA", log);
	}
}
