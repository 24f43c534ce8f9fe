// Stands in for the game server: the maps' APIs (making, getting, deleting, copying and supplying a map,
// the friends who lend maps and their maps, and a map's quest: start, skip, restart). The player's maps
// are `maps` in player.json, the other players' maps `maps` in friends.json (PlayerMapModel rows).
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Server
	{
		JsonArray PlayerMaps { get { return Player["maps"].AsArray(); } }

		/// <summary>The other player of friends.json, or PlayerNotFound.</summary>
		JsonObject MapOwner(long playerId)
		{
			return Rows(Data("friends"), "playerId", playerId).FirstOrDefault() ?? throw new ServerError(PlayerNotFound);
		}

		/// <summary>A map of the player's, or of any other player's when others is true; else BadParameter.</summary>
		JsonObject FindMap(long mapId, bool others)
		{
			var mine = PlayerMaps.OfType<JsonObject>().FirstOrDefault(m => (long)m["map"]["id"] == mapId);
			if (mine != null || !others) return mine ?? throw new ServerError(BadParameter);
			return Data("friends").AsArray().SelectMany(p => p["maps"].AsArray()).OfType<JsonObject>()
				.FirstOrDefault(m => (long)m["map"]["id"] == mapId) ?? throw new ServerError(BadParameter);
		}

		/// <summary>One more than the largest map id of all players.</summary>
		long NextMapId()
		{
			var all = PlayerMaps.Concat(Data("friends").AsArray().SelectMany(p => p["maps"].AsArray())).OfType<JsonObject>();
			return all.Select(m => (long)m["map"]["id"]).DefaultIfEmpty(0).Max() + 1;
		}

		/// <summary>Takes gems (or coins) from the player; BadParameter when there are too few.</summary>
		void MapPay(string field, int cost)
		{
			if ((int)Player[field] < cost) throw new ServerError(BadParameter);
			Player[field] = Num((int)Player[field] - cost);
		}

		/// <summary>The friend's plays of lent maps left today (0 to map_FriendMapPlayLimit), kept on its row.</summary>
		int MapCountRemain(JsonObject owner)
		{
			if (owner["mapCountRemain"] == null) owner["mapCountRemain"] = Num(Setting("map_FriendMapPlayLimit"));
			return (int)owner["mapCountRemain"];
		}

		/// <summary>Makes a map from the items put into it (they become its treasures; its enemies are the master
		/// boss units), paid with gems or coins (a reincarnated map at the reincarnation's prices);
		/// with a base map of the player's (mid) the new map takes its place, one rebirth further when an item is a
		/// rebirth item. A map paid with coins counts on the map-making gauge (achievement 4) as the game counts it:
		/// a reincarnated one only when map_ReincarnateCoinGaugeLink is on.</summary>
		[Api("map/create")]
		JsonObject MapCreate(JsonObject fields)
		{
			var req = fields["req"] as JsonObject ?? throw new ServerError(BadParameter);
			var baseId = Long(req, "mid");
			var baseMap = baseId == 0 ? null : FindMap(baseId, false);
			if (baseMap == null && PlayerMaps.Count >= Setting("map_CreateLimit")) throw new ServerError(BadParameter);
			var items = (req["items"] as JsonArray ?? new JsonArray()).Select(i => (int)i).ToArray();
			foreach (var group in items.GroupBy(i => i)) {
				var owned = Rows(Player["items"], "itemId", group.Key).FirstOrDefault();
				if (owned == null || (int)owned["count"] < group.Count()) throw new ServerError(BadParameter);
			}
			var itemRows = items.Select(id => Rows(Data("master/items"), "id", id).FirstOrDefault()).Where(r => r != null).ToArray();
			var reborn = itemRows.Any(r => (int)r["itype"] == 6);
			var reincarnate = baseMap == null ? 0 : (int)baseMap["map"]["reincarnate"] + (reborn ? 1 : 0);
			var coin = Long(req, "isCoin") == 1;
			if (coin) MapPay("coin", Setting(reincarnate > 0 ? "map_ReincarnateCoinBase" : "map_CreateCoinBase"));
			else MapPay("gem", Setting(reincarnate > 0 ? "map_ReincarnateCost" : "map_CreateCost"));
			if (coin && (reincarnate == 0 || Setting("map_ReincarnateCoinGaugeLink") == 1)) CountMapCreate();
			foreach (var itemId in items) {
				var owned = Rows(Player["items"], "itemId", itemId).First();
				owned["count"] = Num((int)owned["count"] - 1);
			}

			var id = NextMapId();
			var map = new JsonObject {
				["id"] = id, ["playerId"] = Copy(Player["id"]), ["playCount"] = 0, ["originalId"] = 0,
				["mapName"] = (string)Player["name"] + " " + id, ["mapRank"] = 1,
				["mapPattern"] = baseMap == null ? 1 : (int)baseMap["map"]["mapPattern"],
				["reincarnate"] = reincarnate,
				["tilesetId"] = 1, ["iconId"] = 1, ["mapSeed"] = (int)id, ["creator"] = Copy(Player["id"]), ["patternGrowth"] = 0,
				["patternTreasures"] = "", ["patternAddTreasures"] = "", ["patternRareTreasures"] = "",
				["mapLevel"] = 1, ["mapLevelMax"] = 5, ["mapExp"] = 0, ["enemyLevel"] = 1, ["treasureLevel"] = 1, ["trapLevel"] = 1,
				["highScore"] = 0, ["highScoreUpdatedAt"] = Now(),
			};
			var units = Data("master/bunits").AsArray().Select(u => (int)u["id"]);
			var param = new JsonObject {
				["creator"] = Copy(Player["name"]),
				["treasures"] = new JsonArray(items.Where(i => !itemRows.Any(r => (int)r["id"] == i && (int)r["itype"] == 6)).Select(i => (JsonNode)i).ToArray()),
				["enemies"] = new JsonArray(units.Select(u => (JsonNode)u).ToArray()),
				["traders"] = new JsonArray(), ["rankers"] = new JsonArray(),
			};
			var created = Plain(new JsonObject { ["map"] = map, ["param"] = param });
			if (baseMap != null) {
				PlayerMaps.Remove(baseMap);
				foreach (var state in Rows(Player["questStates"], "mapId", baseId).ToArray()) Player["questStates"].AsArray().Remove(state);
			}
			PlayerMaps.Add(created);
			return new JsonObject {
				["result"] = new JsonObject { ["create"] = Copy(created), ["ranks"] = new JsonArray(Copy(map["mapRank"])), ["growths"] = new JsonArray() },
				["gem"] = Copy(Player["gem"]), ["coin"] = Copy(Player["coin"]),
			};
		}

		/// <summary>One more map made on the gauge (up to map_CreateGaugeLimit), at this time.</summary>
		void CountMapCreate()
		{
			var achievements = Player["achievements"].AsArray();
			var row = Rows(achievements, "achievementId", 4).FirstOrDefault();
			if (row == null) achievements.Add(row = Plain(new JsonObject { ["playerId"] = Copy(Player["id"]), ["achievementId"] = 4, ["achievementCount"] = 0 }));
			row["achievementCount"] = Num(Math.Min((int)row["achievementCount"] + 1, Setting("map_CreateGaugeLimit")));
			row["achievementAt"] = Now();
		}

		/// <summary>A map of anyone, by id.</summary>
		[Api("map/get")]
		JsonObject MapGet(JsonObject fields)
		{
			return new JsonObject { ["playerMap"] = Copy(FindMap(Long(fields, "mid"), true)) };
		}

		/// <summary>Deletes a map of the player's and the quest states on it.</summary>
		[Api("map/delete")]
		JsonObject MapDelete(JsonObject fields)
		{
			var mapId = Long(fields, "mid");
			PlayerMaps.Remove(FindMap(mapId, false));
			foreach (var state in Rows(Player["questStates"], "mapId", mapId).ToArray()) Player["questStates"].AsArray().Remove(state);
			return new JsonObject();
		}

		/// <summary>Copies another player's original map into the player's maps for map_CopyCost gems; the copy
		/// keeps the original's id as originalId and comes with map_SupplyPlayCount plays.</summary>
		[Api("map/copy")]
		JsonObject MapCopy(JsonObject fields)
		{
			var source = FindMap(Long(fields, "mid"), true);
			if ((long)source["map"]["playerId"] == (long)Player["id"] || (long)source["map"]["originalId"] != 0) throw new ServerError(BadParameter);
			if (PlayerMaps.Count >= Setting("map_CreateLimit")) throw new ServerError(BadParameter);
			MapPay("gem", Setting("map_CopyCost"));
			var copy = (JsonObject)Copy(source);
			copy["map"]["originalId"] = Copy(source["map"]["id"]);
			copy["map"]["id"] = Num(NextMapId());
			copy["map"]["playerId"] = Copy(Player["id"]);
			copy["map"]["playCount"] = Num(Setting("map_SupplyPlayCount"));
			PlayerMaps.Add(copy);
			return new JsonObject { ["result"] = Copy(copy) };
		}

		/// <summary>Adds map_SupplyPlayCount plays to a map of the player's for map_SupplyCost gems.</summary>
		[Api("map/supply")]
		JsonObject MapSupply(JsonObject fields)
		{
			var map = FindMap(Long(fields, "mid"), false);
			MapPay("gem", Setting("map_SupplyCost"));
			map["map"]["playCount"] = Num((int)map["map"]["playCount"] + Setting("map_SupplyPlayCount"));
			return new JsonObject();
		}

		/// <summary>The player's friends who lend maps, with the plays of their maps left today.</summary>
		[Api("map/flist")]
		JsonObject MapFriendList(JsonObject fields)
		{
			if (Long(fields, "uid") != (long)Player["id"]) throw new ServerError(PlayerNotFound);
			var friends = new JsonArray();
			foreach (var p in Data("friends").AsArray().OfType<JsonObject>().Where(p => (bool?)p["friend"] == true)) {
				var row = new JsonObject();
				foreach (var key in new[] { "playerId", "playerName", "playerLevel", "leaderId", "leaderLevel", "leaderFusion", "emblemId", "isLockEmblem", "lastLogin", "isMark" }) {
					row[key] = Copy(p[key]);
				}
				row["countRemain"] = MapCountRemain(p);
				friends.Add(row);
			}
			return new JsonObject { ["friends"] = friends };
		}

		/// <summary>A player's original maps, with the plays of them left today.</summary>
		[Api("map/fmap")]
		JsonObject MapFriendMaps(JsonObject fields)
		{
			var owner = MapOwner(Long(fields, "fid"));
			var maps = new JsonArray(owner["maps"].AsArray().OfType<JsonObject>().Where(m => (long)m["map"]["originalId"] == 0).Select(Copy).ToArray());
			return new JsonObject { ["maps"] = maps, ["countRemain"] = MapCountRemain(owner) };
		}

		/// <summary>Starts a map's sector with a deck: the quest state is kept on the player; it takes the stamina of
		/// the sector's costliest floor, a grown play costs map_GrowCost gems, a copy loses a play (and goes at none),
		/// another player's map one of its plays today.</summary>
		[Api("map/start")]
		JsonObject MapStart(JsonObject fields)
		{
			var deckId = Int(fields, "did");
			var sector = Int(fields, "sector");
			var entry = FindMap(Long(fields, "mid"), true);
			var map = entry["map"].AsObject();
			if (!Rows(Player["decks"], "deckId", deckId).Any() || Rows(Player["questStates"], "deckId", deckId).Any()) throw new ServerError(BadParameter);
			var floors = MapSectorFloors(map, sector);
			if (floors.Length == 0) throw new ServerError(BadParameter);
			var mine = (long)map["playerId"] == (long)Player["id"];
			var owner = mine ? null : MapOwner((long)map["playerId"]);
			if (owner != null && MapCountRemain(owner) <= 0) throw new ServerError(BadParameter);
			TakeStamina(floors.Max(f => (int)f["stamina"]));
			if (Long(fields, "grow") == 1) MapPay("gem", Setting("map_GrowCost"));
			if (owner != null) owner["mapCountRemain"] = Num(MapCountRemain(owner) - 1);
			if (mine && (long)map["originalId"] != 0) {
				map["playCount"] = Num((int)map["playCount"] - 1);
				if ((int)map["playCount"] <= 0) PlayerMaps.Remove(entry);
			}
			var state = Plain(new JsonObject {
				["id"] = Player["questStates"].AsArray().OfType<JsonObject>().Select(s => (int)s["id"]).DefaultIfEmpty(0).Max() + 1,
				["deckId"] = deckId, ["mapId"] = Copy(map["id"]), ["techquestId"] = 0, ["sectorId"] = sector,
				["startTime"] = Now(), ["continuedCnt"] = 0,
			});
			Player["questStates"].AsArray().Add(state);
			return MapStartReply(entry, state, floors);
		}

		/// <summary>Restarts the map quest of a deck from its kept quest state.</summary>
		[Api("map/restart")]
		JsonObject MapRestart(JsonObject fields)
		{
			var state = Rows(Player["questStates"], "deckId", Int(fields, "did")).FirstOrDefault(s => (long)s["mapId"] != 0)
				?? throw new ServerError(BadParameter);
			var entry = FindMap((long)state["mapId"], true);
			return MapStartReply(entry, state, MapSectorFloors(entry["map"].AsObject(), (int)state["sectorId"]));
		}

		/// <summary>Skips a map's sector: the start's costs, the skip item used, the player's coins, gems, exp and
		/// items after it, and the map.</summary>
		[Api("map/skip")]
		JsonObject MapSkip(JsonObject fields)
		{
			var skipItemId = Int(fields, "skipItemId");
			var skipItem = skipItemId == 0 ? null : Rows(Player["items"], "itemId", skipItemId).FirstOrDefault();
			if (skipItemId != 0 && (skipItem == null || (int)skipItem["count"] < 1)) throw new ServerError(BadParameter);
			var mapId = Long(fields, "mid");
			MapStart(fields);
			var states = Player["questStates"].AsArray();
			states.Remove(states.OfType<JsonObject>().Last());
			if (skipItem != null) skipItem["count"] = Num((int)skipItem["count"] - 1);
			var after = PlayerMaps.OfType<JsonObject>().FirstOrDefault(m => (long)m["map"]["id"] == mapId) ?? FindMap(mapId, true);
			return new JsonObject {
				["commonResult"] = new JsonObject {
					["cleared"] = true, ["skiped"] = true, ["afterExp"] = Copy(Player["exp"]), ["earnedUnits"] = new JsonArray(),
					["afterPlayerItems"] = Copy(Player["items"]), ["playerMap"] = Copy(after), ["infoDialogs"] = new JsonArray(),
				},
				["clearResult"] = new JsonObject {
					["afterCoin"] = Copy(Player["coin"]), ["units"] = new JsonArray(), ["items"] = new JsonArray(), ["afterGem"] = Copy(Player["gem"]),
					["hasMapGrowth"] = false, ["growth"] = new JsonArray(), ["mapCopied"] = 0, ["canRequest"] = false,
				},
				["scoreResult"] = new JsonObject { ["clearScore"] = 0, ["highScore"] = Copy(after["map"]["highScore"]), ["highScorePlayerName"] = Copy(after["param"]["creator"]) },
			};
		}

		/// <summary>The mapFloors rows of the map's floor version and the sector that its level opens.</summary>
		JsonObject[] MapSectorFloors(JsonObject map, int sector)
		{
			var pattern = Rows(Data("master/mapPatternConstants"), "patternId", (int)map["mapPattern"]).FirstOrDefault();
			var version = pattern == null ? 1 : (int)pattern["mapFloorVer"];
			return Rows(Data("master/mapFloors"), "version", version)
				.Where(f => (int)f["sectorId"] == sector && (int)f["publishLevel"] <= (int)map["mapLevel"])
				.OrderBy(f => (int)f["floor"]).ToArray();
		}

		/// <summary>The MapStartResult of a map's sector, built plainly from the map: each floor of the sector has
		/// rooms of the map pattern's concepts (as many as the floor's roomSize), the map's enemies sharing the
		/// floor's enemyCount (the first kinds one more each while some are left over), the map's treasures on
		/// treasure floors, and seeds from the map's seed.</summary>
		JsonObject MapStartReply(JsonObject entry, JsonObject state, JsonObject[] floors)
		{
			var map = entry["map"];
			var param = entry["param"];
			var concepts = Rows(Data("master/mapConcepts"), "patternId", (int)map["mapPattern"]).Select(c => (int)c["id"]).ToArray();
			if (concepts.Length == 0) throw new ServerError(BadParameter);
			var enemies = param["enemies"].AsArray().Select(e => (int)e).ToArray();
			var fs = new JsonArray();
			foreach (var floor in floors) {
				var f = (int)floor["floor"];
				var rooms = Enumerable.Range(0, (int)floor["roomSize"])
					.Select(i => (JsonNode)new JsonObject { ["cid"] = concepts[i % concepts.Length], ["es"] = new JsonArray() }).ToArray();
				int count = (int)floor["enemyCount"];
				var es = enemies.Select((u, i) => (u, pop: count / enemies.Length + (i < count % enemies.Length ? 1 : 0))).Where(e => e.pop > 0)
					.Select(e => (JsonNode)new JsonObject { ["uid"] = e.u, ["ds"] = new JsonArray(), ["pop"] = e.pop, ["fc"] = 0, ["lb"] = 0 }).ToArray();
				var its = (int)floor["isTreasure"] == 1
					? param["treasures"].AsArray().Select(t => (JsonNode)new JsonObject { ["iid"] = (int)t, ["c"] = 1 }).ToArray()
					: new JsonNode[0];
				fs.Add(new JsonObject {
					["f"] = f, ["lv"] = Copy(floor["level"]), ["rs"] = new JsonArray(rooms), ["es"] = new JsonArray(es), ["ces"] = new JsonArray(),
					["its"] = new JsonArray(its), ["parts"] = new JsonArray(), ["fseed"] = (int)map["mapSeed"] * 100 + f,
					["pseed"] = (int)map["mapSeed"] * 100 + 50 + f, ["floorId"] = 0, ["specialItems"] = new JsonArray(),
				});
			}
			var questState = (JsonObject)Copy(state);
			questState["currentFloor"] = 0;
			questState["playingWaveNum"] = 1;
			var traders = param["traders"].AsArray();
			return new JsonObject {
				["playerQuestState"] = questState, ["blockId"] = 0, ["sectorId"] = Copy(state["sectorId"]),
				["sector"] = new JsonObject {
					["lim"] = fs.Count, ["fs"] = fs, ["ts"] = new JsonArray(), ["tc"] = 0, ["tr"] = traders.Count > 0 ? (int)traders[0] : 0,
				},
				["mapName"] = Copy(map["mapName"]), ["tilesetId"] = Copy(map["tilesetId"]), ["isRescue"] = false, ["isContinue"] = false,
				["isTechquest"] = false, ["floorVersion"] = floors.Length > 0 ? (int)floors[0]["version"] : 1, ["textViewMessage"] = "",
			};
		}
	}
}
