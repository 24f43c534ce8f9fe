using System;
using System.Linq;
using UniRx;
using UnityEngine;
using Xunit;

/// <summary>The other menu (serial code, review) against the game server stand-in.</summary>
public class EtcServerTests
{
	[Fact]
	public void ASerialCodeSendsItsGiftOnceTheReviewIsRecordedAndAnUnknownCodeEndsAtTheErrorDialog()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			// The code dialog's submit: the gift waits in the gift box.
			WWWModel accepted = null;
			Assert.Null(GameServerTitleTests.Run(WWWHelper.CommonRequestWithRetryAndCancelStream<SerialCodeOperation, WWWModel>(ope => ope.Setup("WELCOME2026")), res => accepted = res));
			Assert.NotNull(accepted);
			HomeOperation.MessageModel[] messages = null;
			WWWHelper.RequestMsgList(res => messages = res.messages, null, false);
			Assert.True(EngineLoop.RunUntil(() => messages != null, 1200));
			Assert.Equal(MasterDataId.ItemGachaTicket, messages.Last().itemId);

			// The review, sent once while the player has not reviewed.
			var user = SingletonMonoBehaviour<UserManager>.Instance.User;
			Assert.Equal(0, user.reviewed);
			Assert.Null(GameServerTitleTests.Run(WWWHelper.CommonRequestWithRetryAndCancelStream<ReviewOperation, WWWModel>(ope => ope.Setup(Types.RetryDialogType.YesNoOrTitle)), _ => user.reviewed = 1));
			Assert.Equal(1, (int)server.Player["reviewed"]);

			// A used code: refused; the screen swallows the error after the game's error dialog.
			var log = RebootPathTests.CaptureLog(() => {
				WWWHelper.CommonRequestWithRetryAndCancelStream<SerialCodeOperation, WWWModel>(ope => ope.Setup("WELCOME2026"))
					.Catch((Exceptions.AppException ex) => Observable.Empty<WWWModel>())
					.Subscribe(_ => Assert.Fail("accepted twice"));
				Assert.True(EngineLoop.RunUntil(() => server.Answered.Last() == "serial_code 10001", 1200));
				EngineLoop.RunUntil(() => false, 30);
			});
			Assert.Contains("Prefabs/Dialog/CommonDialog", log);
		}
	}
}
