using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using Xunit;

/// <summary>The shop: the purchase stream against the billing stand-in, which takes no payment unless a test approves
/// it, the product list and stamina recovery against the game server stand-in.</summary>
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
			// Waits until an error or completion arrives, for at most 120 runs of the loop.
			EngineLoop.RunUntil(() => error != null || completed, 120);
		});

		Assert.Null(result);
		// An error ends the stream, so completion must never fire as well.
		Assert.False(completed);
		var appError = Assert.IsType<Exceptions.AppException>(error);
		Assert.Equal(Types.ResponseCode.ClPurchaseSystemFailed, appError.code);
		Assert.Contains("GoogleIAB.purchaseProduct(gem_100", log);
		// The log proves the store was asked, and that nothing was consumed after the failure.
		Assert.DoesNotContain("consumeProduct", log);
	}

	static UserModel User { get { return SingletonMonoBehaviour<UserManager>.Instance.User; } }

	[Fact]
	public void TheShopListsTheStoresProductsAndAnApprovedPurchaseIsValidatedAndConsumed()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			User.tutorialId = Defs.TutorialStepId.Finish;
			var purchases = SingletonMonoBehaviour<PurchaseManager>.Instance;
			// The store sells one of the server's two products.
			GoogleIAB.TestSkus.Add(new GoogleSkuInfo(new Dictionary<string, object> { { "productId", "gem_500" }, { "price", "¥1,200" } }));
			try {
				Assert.Null(GameServerTitleTests.Run(purchases.RequestInitInventory()));
				// Only gem_500 is in TestSkus, so the list holds just that product, its price
				// "¥1,200" read as 1200.
				var product = Assert.Single(purchases.GetProducts());
				Assert.Equal(550, product.Count);
				Assert.Equal(1200, product.PriceInt);
				Assert.False(purchases.HasIncompletePurchase);

				// This test approves the purchase: the stand-in validates the receipt, the store consumes it.
				GoogleIAB.TestApprovePurchases = true;
				// The gem count comes from the server before paying, so after the purchase
				// User.gem must be that count plus 550.
				var gem = (int)server.Player["gem"];
				ValidatePurchaseResultModel paid = null;
				var log = RebootPathTests.CaptureLog(() => Assert.Null(GameServerTitleTests.Run(purchases.PurchaseStream("gem_500"), res => paid = res)));
				Assert.Equal(550, paid.increaseGem);
				Assert.Equal(gem + 550, User.gem);
				Assert.Contains("GoogleIAB.consumeProduct(gem_500)", log);
			} finally {
				GoogleIAB.TestApprovePurchases = false;
				GoogleIAB.TestSkus.Clear();
			}
		}
	}

	[Fact]
	public void AStaminaItemRecoversTheLevelsFullStamina()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			var potions = User.GetItemCount(MasterDataId.ItemStaminaHeal);
			// Setting stamina to 3 keeps it below the maximum, so the refill can be seen.
			User.stamina = 3;
			bool done = false;
			WWWHelper.RequestRecoverStamina(false, () => done = true);
			Assert.True(EngineLoop.RunUntil(() => done, 1200));
			Assert.Equal(User.staminaMax, User.curStamina);
			// The client and the server must agree on the refilled value.
			Assert.Equal((int)server.Player["stamina"], User.staminaMax);
			Assert.Equal(potions - 1, User.GetItemCount(MasterDataId.ItemStaminaHeal));
		}
	}
}
