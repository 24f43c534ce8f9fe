// Stands in for the game server: the gacha APIs. A gacha is a row of the master's gachaParams (its
// price and the item that pays it, item 1 being gems) and a row of data/gacha.json (its lineups: for
// each rarity, the chance in hundredths of a percent and the unit ids drawn).
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Server
	{
		const int GemItemId = 1;

		JsonObject Gacha(int gid)
		{
			if (Rows(Data("master/gachaParams"), "id", gid).FirstOrDefault() == null) throw new ServerError(BadParameter);
			return Rows(Data("gacha"), "id", gid).FirstOrDefault() ?? throw new ServerError(BadParameter);
		}

		[Api("gacha/lineup")]
		JsonObject GachaLineup(JsonObject fields)
		{
			return new JsonObject { ["lineups"] = Copy(Gacha(Int(fields, "gid"))["lineups"]) };
		}

		/// <summary>
		/// Takes the price times the count from the gems (or the gacha's item) and draws that many units: a
		/// rarity by the lineups' chances, then one of its units. A unit that finds the box full goes to stock.
		/// </summary>
		[Api("gacha/draw")]
		JsonObject GachaDraw(JsonObject fields)
		{
			var gid = Int(fields, "gid");
			var count = Int(fields, "gnum");
			var lineups = Gacha(gid)["lineups"].AsArray().OfType<JsonObject>().ToList();
			var param = Rows(Data("master/gachaParams"), "id", gid).First();
			int price = (int)param["price"] * count, itemId = (int)param["itemId"];
			if (count < 1 || lineups.Count == 0) throw new ServerError(BadParameter);
			if (itemId == GemItemId) {
				if ((int)Player["gem"] < price) throw new ServerError(BadParameter);
				Player["gem"] = Num((int)Player["gem"] - price);
			} else {
				var item = Rows(Player["items"], "itemId", itemId).FirstOrDefault();
				if (item == null || (int)item["count"] < price) throw new ServerError(BadParameter);
				item["count"] = Num((int)item["count"] - price);
			}

			var units = Player["units"].AsArray();
			var drawn = new JsonArray();
			int inStock = 0;
			for (int i = 0; i < count; i++) {
				int roll = Random.Shared.Next(lineups.Sum(l => (int)l["percent"]));
				var lineup = lineups.First(l => (roll -= (int)l["percent"]) < 0);
				var ids = lineup["units"].AsArray();
				int unitId = (int)ids[Random.Shared.Next(ids.Count)];
				bool stock = units.Count(u => (int)u["isInstock"] == 0) >= (int)Player["unitBox"];
				inStock += stock ? 1 : 0;
				drawn.Add(Copy(NewUnit(unitId, 1, stock)));
			}
			return new JsonObject { ["units"] = drawn, ["inStock"] = inStock, ["afterGem"] = Copy(Player["gem"]) };
		}
	}
}
