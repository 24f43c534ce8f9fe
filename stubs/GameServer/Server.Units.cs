// Stands in for the game server: the unit APIs (deck save, compound, fusion, evolve, sell, embody,
// favourite, box expand). Prices, experience and recipes come from the master data (units,
// unitLevels, unitEvos, unitStarFusions, settings).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Server
	{
		static readonly string[] RankNames = { "E", "D", "C", "B", "A", "S", "SS" };

		/// <summary>The setting of a rarity, 1 (E) to 7 (SS), e.g. "sell_Rank" and 3 give sell_RankC; 0 for another rarity.</summary>
		int RankMasterSetting(string prefix, int rarity)
		{
			return rarity >= 1 && rarity <= RankNames.Length ? Setting(prefix + RankNames[rarity - 1]) : 0;
		}

		JsonObject UnitMaster(int unitId)
		{
			return Rows(Data("master/units"), "id", unitId).FirstOrDefault() ?? throw new ServerError(BadParameter);
		}

		/// <summary>One of the player's units by its uid.</summary>
		JsonObject PlayerUnit(long uid)
		{
			return Rows(Player["units"], "id", uid).FirstOrDefault() ?? throw new ServerError(BadParameter);
		}

		bool InDeck(long uid)
		{
			return Player["decks"].AsArray().OfType<JsonObject>().Any(deck => Enumerable.Range(0, 4).Any(i => (long)deck["unit" + i] == uid));
		}

		/// <summary>A unit that may be used up (sold, compounded, fused): held, in no deck and not a favourite.</summary>
		JsonObject SpareUnit(long uid)
		{
			var unit = PlayerUnit(uid);
			if (InDeck(uid) || (int)unit["isFavorite"] != 0) throw new ServerError(BadParameter);
			return unit;
		}

		void RemoveUnits(IEnumerable<long> uids)
		{
			var units = Player["units"].AsArray();
			foreach (var uid in uids.ToList()) units.Remove(PlayerUnit(uid));
		}

		void PayCoin(int cost)
		{
			if ((int)Player["coin"] < cost) throw new ServerError(BadParameter);
			Player["coin"] = Num((int)Player["coin"] - cost);
		}

		/// <summary>The highest level up to the unit's maximum whose total experience (unitLevels, column growN of its expType) is reached.</summary>
		int LevelByExp(JsonObject master, int exp)
		{
			int level = 1;
			foreach (var row in Data("master/unitLevels").AsArray().OfType<JsonObject>()) {
				int rowLevel = (int)row["level"];
				if (rowLevel > level && rowLevel <= (int)master["lvMax"] && (int)row["grow" + (int)master["expType"]] <= exp) level = rowLevel;
			}
			return level;
		}

		/// <summary>The total experience of the level (unitLevels, column growN of the master's expType); 0 for level 1.</summary>
		int ExpByLevel(JsonObject master, int level)
		{
			var row = Rows(Data("master/unitLevels"), "level", level).FirstOrDefault();
			return row == null ? 0 : (int)row["grow" + (int)master["expType"]];
		}

		/// <summary>The first bonus event of the target that matches and is on now (its startAt to endAt, on its week day 1-7
		/// counted from root_BorderHour, or every day for week 0); null when none is.</summary>
		JsonObject BonusEvent(int target, Func<JsonObject, bool> match)
		{
			var day = (int)NowJst.AddHours(-Setting("root_BorderHour")).DayOfWeek;
			if (day == 0) day = 7;
			return Rows(Data("master/bonusEvents"), "target", target).FirstOrDefault(b => match(b)
				&& (b["startAt"] == null || Date(b["startAt"]) <= NowJst) && (b["endAt"] == null || NowJst < Date(b["endAt"]))
				&& ((int?)b["week"] ?? 0) is int week && (week == 0 || week == day));
		}

		/// <summary>The cost as a unit bonus event of the type (target 1: 2 compound, 3 fusion, 4 evolve) lowers it: bonusMag percent of it, truncated.</summary>
		int UnitBonusCost(int bonusType, int cost)
		{
			var bonus = BonusEvent(1, b => (int)b["bonusType"] == bonusType);
			return bonus == null ? cost : (int)(cost * ((int)bonus["bonusMag"] / 100f));
		}

		[Api("deckSave")]
		JsonObject DeckSave(JsonObject fields)
		{
			var activeDeckId = Int(fields, "activeDeckId");
			var decks = (fields["decks"] as JsonArray) ?? throw new ServerError(BadParameter);
			if (activeDeckId < 1 || activeDeckId > decks.Count) throw new ServerError(BadParameter);
			var saved = new JsonArray();
			for (int i = 0; i < decks.Count; i++) {
				var uids = decks[i].AsArray().Select(uid => (long)uid).ToArray();
				if (uids.Length > 4 || uids.Any(uid => uid != 0 && Rows(Player["units"], "id", uid).FirstOrDefault() == null)) throw new ServerError(BadParameter);
				var old = Rows(Player["decks"], "deckId", i + 1).FirstOrDefault();
				var deck = new JsonObject { ["playerId"] = Copy(Player["id"]), ["deckId"] = Num(i + 1), ["rescue"] = old == null ? Num(0) : Copy(old["rescue"]) };
				for (int slot = 0; slot < 4; slot++) deck["unit" + slot] = Num(slot < uids.Length ? uids[slot] : 0);
				saved.Add(deck);
			}
			Player["decks"] = saved;
			Player["active_deck"] = Num(activeDeckId);
			return new JsonObject();
		}

		/// <summary>The materials' experience (each its base experience plus compound_Rank of its rarity per level above 1, times the element bonus when it matches the base) goes to the base.</summary>
		[Api("compound")]
		JsonObject Compound(JsonObject fields)
		{
			var baseUid = Long(fields, "uid");
			var baseUnit = PlayerUnit(baseUid);
			var baseMaster = UnitMaster((int)baseUnit["unitId"]);
			var uids = ((fields["uids"] as JsonArray) ?? throw new ServerError(BadParameter)).Select(uid => (long)uid).ToList();
			if (uids.Count == 0 || uids.Contains(baseUid) || uids.Distinct().Count() != uids.Count) throw new ServerError(BadParameter);
			int gain = 0, cost = 0;
			foreach (var uid in uids) {
				var unit = SpareUnit(uid);
				var master = UnitMaster((int)unit["unitId"]);
				double exp = (int)master["baseExp"] + RankMasterSetting("compound_Rank", (int)master["rarity"]) * Math.Max(0, (int)unit["level"] - 1);
				if ((int)master["elemId"] == (int)baseMaster["elemId"] && (Setting("compound_ElementMatchYellow") == 1 || (int)baseMaster["elemId"] != 5)) {
					exp = Math.Round(exp * SettingNumber("compound_ElementMatchBonus"));
				}
				gain += (int)exp;
				cost += (int)unit["level"] * RankMasterSetting("compound_CoinBase", (int)baseMaster["rarity"]);
			}
			PayCoin(UnitBonusCost(2, cost));
			RemoveUnits(uids);
			baseUnit["exp"] = Num((int)baseUnit["exp"] + gain);
			baseUnit["level"] = Num(LevelByExp(baseMaster, (int)baseUnit["exp"]));
			return new JsonObject { ["bonus"] = 0, ["coin"] = Copy(Player["coin"]), ["exp"] = Copy(baseUnit["exp"]), ["lv"] = Copy(baseUnit["level"]) };
		}

		/// <summary>The material named for the slot by the base's unitStarFusions row fills the slot.</summary>
		[Api("fusion")]
		JsonObject Fusion(JsonObject fields)
		{
			var baseUid = Long(fields, "baseUid");
			var materialUid = Long(fields, "materialUid");
			var slot = Int(fields, "slot");
			var baseUnit = PlayerUnit(baseUid);
			var material = SpareUnit(materialUid);
			var recipe = Rows(Data("master/unitStarFusions"), "unitId", (int)baseUnit["unitId"]).FirstOrDefault();
			if (baseUid == materialUid || slot < 1 || slot > 8 || recipe == null || (int)recipe["fusionUnit" + slot] != (int)material["unitId"]
				|| (int)baseUnit["fusionSlot" + slot] != 0) throw new ServerError(BadParameter);
			int stars = Enumerable.Range(1, 8).Sum(i => (int)baseUnit["fusionSlot" + i]);
			PayCoin(UnitBonusCost(3, RankMasterSetting("fusion_CoinBase", (int)UnitMaster((int)baseUnit["unitId"])["rarity"]) * (stars + 1)));
			RemoveUnits(new[] { materialUid });
			baseUnit["fusionSlot" + slot] = Num(1);
			return new JsonObject { ["coin"] = Copy(Player["coin"]) };
		}

		/// <summary>The unitEvos recipe (rid) whose ancestor is the unit turns it into the recipe's unit with half its exp, for its items and evolve_Coin of the new rarity.</summary>
		[Api("evolve")]
		JsonObject Evolve(JsonObject fields)
		{
			var unit = PlayerUnit(Long(fields, "uid"));
			var rid = Int(fields, "rid");
			var recipe = Rows(Data("master/unitEvos"), "ancestor", (int)unit["unitId"]).FirstOrDefault(r => (int)r["recipeId"] == rid)
				?? throw new ServerError(BadParameter);
			var items = Player["items"].AsArray();
			var used = new JsonArray();
			for (int i = 1; i <= 4; i++) {
				int itemId = (int)recipe["evoMaterial" + i], count = (int)recipe["evoMaterialCount" + i];
				if (itemId == 0 || count <= 0) continue;
				var held = Rows(items, "itemId", itemId).FirstOrDefault();
				if (held == null || (int)held["count"] < count) throw new ServerError(BadParameter);
			}
			PayCoin(UnitBonusCost(4, RankMasterSetting("evolve_Coin", (int)UnitMaster((int)recipe["unitId"])["rarity"])));
			for (int i = 1; i <= 4; i++) {
				int itemId = (int)recipe["evoMaterial" + i], count = (int)recipe["evoMaterialCount" + i];
				if (itemId == 0 || count <= 0) continue;
				var held = Rows(items, "itemId", itemId).First();
				held["count"] = Num((int)held["count"] - count);
				used.Add(Copy(held));
			}
			unit["unitId"] = Copy(recipe["unitId"]);
			unit["exp"] = Num((int)unit["exp"] / 2);
			unit["level"] = Num(LevelByExp(UnitMaster((int)recipe["unitId"]), (int)unit["exp"]));
			SetOwned((int)recipe["unitId"]);
			return new JsonObject { ["coin"] = Copy(Player["coin"]), ["items"] = used, ["unit"] = Copy(unit) };
		}

		/// <summary>Each unit sells for its master's sellCoin plus sell_Rank of its rarity per level above 1.</summary>
		[Api("sell")]
		JsonObject Sell(JsonObject fields)
		{
			var uids = ((fields["uids"] as JsonArray) ?? throw new ServerError(BadParameter)).Select(uid => (long)uid).ToList();
			if (uids.Count == 0 || uids.Distinct().Count() != uids.Count) throw new ServerError(BadParameter);
			int price = 0;
			foreach (var uid in uids) {
				var unit = SpareUnit(uid);
				var master = UnitMaster((int)unit["unitId"]);
				price += (int)master["sellCoin"] + RankMasterSetting("sell_Rank", (int)master["rarity"]) * Math.Max(0, (int)unit["level"] - 1);
			}
			RemoveUnits(uids);
			Player["coin"] = Num((int)Player["coin"] + price);
			return new JsonObject { ["coin"] = Copy(Player["coin"]) };
		}

		/// <summary>Units in stock come into the box, as far as the box holds them.</summary>
		[Api("embody")]
		JsonObject Embody(JsonObject fields)
		{
			var units = Text(fields, "uids").Split(',', StringSplitOptions.RemoveEmptyEntries)
				.Select(text => PlayerUnit(long.TryParse(text, out var uid) ? uid : throw new ServerError(BadParameter))).ToList();
			int inBox = Player["units"].AsArray().Count(unit => (int)unit["isInstock"] == 0);
			if (units.Count == 0 || units.Any(unit => (int)unit["isInstock"] == 0) || inBox + units.Count > (int)Player["unitBox"]) throw new ServerError(BadParameter);
			foreach (var unit in units) unit["isInstock"] = Num(0);
			return new JsonObject();
		}

		[Api("favorite")]
		JsonObject Favorite(JsonObject fields)
		{
			var unit = PlayerUnit(Long(fields, "id"));
			var isFavorite = Int(fields, "isFavorite");
			if (isFavorite != 0 && isFavorite != 1) throw new ServerError(BadParameter);
			unit["isFavorite"] = Num(isFavorite);
			return new JsonObject();
		}

		/// <summary>The box grows by box_ExpandCount (up to root_UnitBoxMax) for box_ExpandGem gems.</summary>
		[Api("boxExpand")]
		JsonObject BoxExpand(JsonObject fields)
		{
			var newUnitBox = Int(fields, "newUnitBox");
			int gem = (int)Player["gem"], price = Setting("box_ExpandGem");
			if (newUnitBox != (int)Player["unitBox"] + Setting("box_ExpandCount") || newUnitBox > Setting("root_UnitBoxMax") || gem < price) {
				throw new ServerError(BadParameter);
			}
			Player["gem"] = Num(gem - price);
			Player["unitBox"] = Num(newUnitBox);
			return new JsonObject { ["gem"] = Copy(Player["gem"]) };
		}
	}
}
