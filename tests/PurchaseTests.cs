using System;
using UniRx;
using UnityEngine;
using Xunit;

/// <summary>The shop's purchase stream against the billing stand-in, which takes no payment.</summary>
public class PurchaseTests
{
	[Fact]
	public void AnUnpaidPurchaseFailsAtTheStoreAndIsNeitherValidatedNorConsumed()
	{
		BootTests.BootToDebugStart();
		UnitBoxTests.SetUser("[]", "[]");
		// The host that the title's ini file names.
		SingletonMonoBehaviour<WWWManager>.Instance.Host = LitJson.JsonMapper.ToObject<HostModel>("{\"hostType\":\"stg\"}");
		ValidatePurchaseResultModel result = null;
		Exception error = null;
		var completed = false;

		var log = RebootPathTests.CaptureLog(() => {
			SingletonMonoBehaviour<PurchaseManager>.Instance.PurchaseStream("gem_100")
				.Subscribe(r => result = r, e => error = e, () => completed = true);
			EngineLoop.RunUntil(() => error != null || completed, 120);
		});

		Assert.Null(result);
		Assert.False(completed);
		var appError = Assert.IsType<Exceptions.AppException>(error);
		Assert.Equal(Types.ResponseCode.ClPurchaseSystemFailed, appError.code);
		Assert.Contains("GoogleIAB.purchaseProduct(gem_100", log);
		Assert.DoesNotContain("consumeProduct", log);
	}
}
