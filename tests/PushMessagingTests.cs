/*
 * Checks that setting up messaging logs the native init call with the flag, the app id and the
 * receiver object's name, and that fail and success messages to that object reach subscribers as
 * false, then true.
 */
using System;
using jp.co.lanvivia.messaging;
using UnityEngine;
using Xunit;

public class PushMessagingTests
{
	[Fact]
	public void SetupAsksTheNativeSideWithThisReceiverAndItsAnswerReachesTheSubscriber()
	{
		BootTests.StartFresh();
		var manager = MessagingManager.Instance;
		// Nullable, so the asserts below also fail if no answer arrives.
		bool? setupResult = null;
		manager.OnSetupResult += result => setupResult = result;

		var log = RebootPathTests.CaptureLog(() => manager.SetupMessaging("app-1", true));
		Assert.Contains("initMessaging(True, app-1, " + manager.gameObject.name + ")", log);

		// The native side answers through a message to the receiver object it was given.
		GameObject.Find(manager.gameObject.name).SendMessage("OnSetupFailedFromNative", "");
		Assert.False(setupResult);
		manager.gameObject.SendMessage("OnSetupSucceedFromNative", "");
		Assert.True(setupResult);
	}
}
