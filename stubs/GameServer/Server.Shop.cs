// Stands in for the game server: the gem shop. data/shop.json holds the products and the player's
// purchases (the log); a store receipt (its original JSON) is validated once against the products,
// and only with the store's signature, checked with the store's public key (publicKey).
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Server
	{
		public const int PurchaseAlreadyDone = 40001;
		public const int PurchaseInvalidReceipt = 40002;
		public const int InvalidProductId = 40003;

		[Api("purchase/list")]
		JsonObject PurchaseList(JsonObject fields)
		{
			return new JsonObject { ["gems"] = Copy(Data("shop")["products"]) };
		}

		[Api("purchase/log")]
		JsonObject PurchaseLog(JsonObject fields)
		{
			var logs = Data("shop")["purchases"].AsArray().OfType<JsonObject>()
				.Select(p => (JsonNode)new JsonObject { ["date"] = Copy(p["date"]), ["gem"] = Copy(p["gem"]) });
			return new JsonObject { ["logs"] = new JsonArray(logs.ToArray()) };
		}

		/// <summary>The signed receipt names an order and a product: each order counts once, its gems (and bonus) go to the player.</summary>
		[Api("purchase/purchaseAndroid")]
		JsonObject PurchaseAndroid(JsonObject fields)
		{
			if (!Signed(Text(fields, "receipt"), Text(fields, "signature"))) throw new ServerError(PurchaseInvalidReceipt);
			JsonObject receipt;
			try { receipt = JsonNode.Parse(Text(fields, "receipt")) as JsonObject; } catch (JsonException) { receipt = null; }
			var orderId = (string)receipt?["orderId"];
			if (string.IsNullOrEmpty(orderId)) throw new ServerError(PurchaseInvalidReceipt);
			var shop = Data("shop");
			var product = shop["products"].AsArray().OfType<JsonObject>().FirstOrDefault(p => (string)p["id"] == (string)receipt["productId"])
				?? throw new ServerError(InvalidProductId);
			var purchases = shop["purchases"].AsArray();
			if (purchases.Any(p => (string)p["orderId"] == orderId)) throw new ServerError(PurchaseAlreadyDone);
			var gems = (int)product["count"] + (int)product["countBonus"];
			Player["gem"] = (int)Player["gem"] + gems;
			Player["hasPayment"] = true;
			purchases.Add(new JsonObject { ["orderId"] = orderId, ["productId"] = Copy(product["id"]), ["date"] = Now(), ["gem"] = gems });
			return new JsonObject { ["gem"] = Copy(Player["gem"]), ["increaseGem"] = gems };
		}

		/// <summary>Whether the store signed the receipt (SHA1 with RSA, as the store signs).</summary>
		bool Signed(string receipt, string signature)
		{
			using (var rsa = RSA.Create()) {
				rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String((string)Data("shop")["publicKey"]), out _);
				try {
					return rsa.VerifyData(Encoding.UTF8.GetBytes(receipt), Convert.FromBase64String(signature), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
				} catch (FormatException) {
					return false;
				}
			}
		}
	}
}
