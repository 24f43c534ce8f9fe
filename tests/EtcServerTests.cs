using System;
using System.Linq;
using UniRx;
using UnityEngine;
using Xunit;

/// <summary>The other menu (serial code, review) against the game server stand-in.</summary>
public class EtcServerTests
{
	/// <summary>Enters a code in the code dialog (its prefab stood in for) that the menu's button opens, and submits it.</summary>
	static void EnterCode(EtcRootViewController menu, string code)
	{
		menu.gameObject.SendMessage("TriggerCode", null);
		var dialog = UnityEngine.Object.FindObjectOfType<InputDialogController>();
		dialog.transform.Find("codeInputObj").GetComponent<tk2dUITextInput>().Text = code;
		dialog.gameObject.SendMessage("TriggerSubmit", null);
	}

	[Fact]
	public void ASerialCodeAsTypedSendsItsGiftOnceAndTheReviewIsSentOnceAccepted()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			GameServerTitleTests.StandIn<InputDialogController>("Prefabs/Dialog/InputDialog", typeof(tk2dUITextInput), typeof(BoxCollider));
			var menu = GameObjectHelper.Instantiate(GameServerTitleTests.StandIn<EtcRootViewController>(ResourceHelper.GetMenuPrefabPath("EtcRootView"))).GetComponent<EtcRootViewController>();
			// The code as typed, its dash dropped by the entry, is taken.
			EnterCode(menu, "WELCOME-2026");
			Assert.True(EngineLoop.RunUntil(() => server.Answered.Last() == "serial_code 0", 1200));

			// The review, once the player says yes to its question.
			var dialog = GameServerTitleTests.StandIn<CommonDialogController>("Prefabs/Dialog/CommonDialog", typeof(ShadowTextController), typeof(TextMeshController));
			var user = SingletonMonoBehaviour<UserManager>.Instance.User;
			Assert.Equal(0, user.reviewed);
			menu.gameObject.SendMessage("TriggerReview", null);
			UnityEngine.Object.FindObjectOfType<CommonDialogController>().gameObject.SendMessage("TriggerButton2", null);
			Assert.True(EngineLoop.RunUntil(() => user.reviewed == 1, 1200));
			Assert.Equal("registerReview 0", server.Answered.Last());

			// A used code: refused; the menu swallows the error after the game's error dialog (no longer stood in for).
			UnityEngine.Object.DestroyImmediate(dialog);
			var log = RebootPathTests.CaptureLog(() => {
				EnterCode(menu, "WELCOME2026");
				Assert.True(EngineLoop.RunUntil(() => server.Answered.Last() == "serial_code 10001", 1200));
				EngineLoop.RunUntil(() => false, 30);
			});
			Assert.Contains("Prefabs/Dialog/CommonDialog", log);
		}
	}
}
