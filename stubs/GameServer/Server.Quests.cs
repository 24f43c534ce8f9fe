// Stands in for the game server: quests (quest/*) and tech quests (techquest/*). A start takes the
// deck, the supporter and the stamina, records the deck's quest state and answers with floors made
// plainly from the master rows (random seeds, rooms, enemies from the boss units, treasures from the
// items); a result adds what the request says was earned; the fail, continue, rescue, reset, skip
// and restart calls change the deck's quest state as they name. A friend's call for rescue is the
// `rescue` of their row in data/friends.json; data/quests.json holds each sector's high score.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Server
	{
		// The start reply of each deck's quest, answered again by the restarts.
		readonly Dictionary<int, JsonObject> questRuns = new Dictionary<int, JsonObject>();

		JsonArray MasterRows(string table) { return Data("master/" + table).AsArray(); }

		static DateTime Date(JsonNode node)
		{
			return node != null && DateTime.TryParse(node.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out var date) ? date : DateTime.MinValue;
		}

		JsonObject PlayerDeck(int deckId)
		{
			return Rows(Player["decks"], "deckId", deckId).FirstOrDefault() ?? throw new ServerError(BadParameter);
		}

		JsonObject DeckQuestState(int deckId)
		{
			return Rows(Player["questStates"], "deckId", deckId).FirstOrDefault() ?? throw new ServerError(BadParameter);
		}

		void EndQuest(int deckId)
		{
			var states = Player["questStates"].AsArray();
			foreach (var state in Rows(states, "deckId", deckId).ToList()) states.Remove(state);
			PlayerDeck(deckId)["rescue"] = Num(0);
			questRuns.Remove(deckId);
		}

		/// <summary>The stamina now, as the game counts it: one point back each stamina_RecoverTime minutes, up to the level's maximum.</summary>
		int CurrentStamina()
		{
			var level = (int)Player["level"];
			var max = MasterRows("playerLevels").OfType<JsonObject>().Where(r => (int)r["level"] <= level).Select(r => (int)r["stamina"]).LastOrDefault();
			var minutes = (int)(NowJst - Date(Player["staminaUpdateAt"])).TotalMinutes;
			return Math.Min((int)Player["stamina"] + minutes / Math.Max(1, Setting("stamina_RecoverTime")), max);
		}

		void TakeStamina(int cost)
		{
			var current = CurrentStamina();
			if (current < cost) throw new ServerError(BadParameter);
			Player["stamina"] = Num(current - cost);
			Player["staminaUpdateAt"] = Jst(NowJst);
		}

		/// <summary>The supporter the start names: a player of data/friends.json, a support NPC, or the tutorial's guide (id 1).</summary>
		JsonObject Supporter(int friendId)
		{
			var friend = Data("friends").AsArray().OfType<JsonObject>().FirstOrDefault(f => (int)f["playerId"] == friendId);
			if (friend != null) return friend;
			if (Rows(MasterRows("supportNpcs"), "id", friendId).Any() || ((int)Player["tutorialId"] < 9999 && friendId == 1)) return new JsonObject { ["friend"] = false };
			throw new ServerError(PlayerNotFound);
		}

		JsonObject NewQuestState(int deckId, int sectorId, int techquestId)
		{
			var states = Player["questStates"].AsArray();
			var state = Plain(new JsonObject {
				["id"] = states.OfType<JsonObject>().Select(s => (int)s["id"]).DefaultIfEmpty(0).Max() + 1, ["deckId"] = deckId, ["mapId"] = 0,
				["techquestId"] = techquestId, ["sectorId"] = sectorId, ["startTime"] = Jst(NowJst), ["continuedCnt"] = 0,
				["currentFloor"] = 0, ["playingWaveNum"] = 1, ["fid"] = 0,
			});
			states.Add(state);
			return state;
		}

		void RaiseSectorState(int sectorId, int state)
		{
			var sectors = Player["sectors"].AsArray();
			var row = Rows(sectors, "sectorId", sectorId).FirstOrDefault();
			if (row == null) {
				sectors.Add(Plain(new JsonObject { ["id"] = sectors.Count + 1, ["mapId"] = 0, ["sectorId"] = sectorId, ["state"] = state }));
			} else if ((int)row["state"] < state) {
				row["state"] = Num(state);
			}
		}

		static int Seed() { return Random.Shared.Next(1, int.MaxValue); }

		/// <summary>One floor: route and branch rooms of the sector's size, enemies of the boss units and treasures of the items spread over them.</summary>
		JsonObject Floor(int routeCount, int branchCount, int level, int levelWidth, int dropLevel, int enemies, int treasures)
		{
			var rooms = Enumerable.Range(0, Math.Max(1, routeCount) + Math.Max(0, branchCount)).Select(i => new JsonObject {
				["normals"] = new JsonObject { ["enemies"] = new JsonArray(), ["items"] = new JsonArray(), ["traps"] = new JsonArray(), ["obss"] = new JsonArray() },
				["specials"] = new JsonObject { ["enemies"] = new JsonArray(), ["items"] = new JsonArray(), ["traps"] = new JsonArray(), ["obss"] = new JsonArray() },
				["popType"] = 0, ["roomSize"] = 0, ["isClosable"] = 0, ["startP"] = i == 0 ? 9 : 1, ["exitP"] = i == 1 ? 9 : 1, ["rescueP"] = 0,
				["roomFunc"] = 0, ["openFunc"] = 0, ["roomLog"] = 0, ["openLog"] = 0, ["setupId"] = 0, ["presetRoom"] = 0, ["traderId"] = 0,
			}).ToList();
			var units = MasterRows("bunits").OfType<JsonObject>().Select(u => (int)u["id"]).ToList();
			var items = MasterRows("items").OfType<JsonObject>().Select(i => (int)i["id"]).Where(id => id >= 101).ToList();
			// Enemies stay out of the start room while there is another.
			var enemyRooms = rooms.Count > 1 ? rooms.Skip(1).ToList() : rooms;
			for (var i = 0; i < enemies && units.Count > 0; i++) {
				enemyRooms[Random.Shared.Next(enemyRooms.Count)]["normals"]["enemies"].AsArray().Add(new JsonObject {
					["unitId"] = units[Random.Shared.Next(units.Count)], ["level"] = level, ["pop"] = 1, ["drops"] = new JsonArray(0, 0, 0, 0), ["focus"] = 0,
				});
			}
			for (var i = 0; i < treasures && items.Count > 0; i++) {
				rooms[Random.Shared.Next(rooms.Count)]["normals"]["items"].AsArray().Add(new JsonObject {
					["itemId"] = items[Random.Shared.Next(items.Count)], ["itemNum"] = 1, ["pop"] = 1,
				});
			}
			return new JsonObject {
				["fseed"] = Seed(), ["pseed"] = Seed(), ["rooms"] = new JsonArray(rooms.ToArray<JsonNode>()), ["routeCount"] = Math.Max(1, routeCount),
				["branchCount"] = branchCount, ["enemies"] = new JsonArray(), ["items"] = new JsonArray(), ["floorLevel"] = level,
				["bossFloorIndex"] = 0, ["dropLevel"] = dropLevel, ["floorLevelWidth"] = levelWidth,
			};
		}

		static int Between(int min, int max) { return max <= min ? min : Random.Shared.Next(min, max + 1); }

		/// <summary>The quest start reply: the deck's quest state, the block's flags and each floor of the sector's rows.</summary>
		JsonObject QuestStartReply(JsonObject fields, out JsonObject block, out List<JsonObject> sectorRows)
		{
			var sectorId = Int(fields, "qid");
			var deckId = Int(fields, "did");
			var deck = PlayerDeck(deckId);
			if ((long)deck["unit0"] == 0 || Rows(Player["questStates"], "deckId", deckId).Any()) throw new ServerError(BadParameter);
			sectorRows = Rows(MasterRows("questSectors"), "id", sectorId).ToList();
			if (sectorRows.Count == 0) throw new ServerError(BadParameter);
			var blockId = (int)sectorRows[0]["blockId"];
			block = Rows(MasterRows("questBlocks"), "id", blockId).FirstOrDefault() ?? throw new ServerError(BadParameter);
			Supporter(Int(fields, "fid"));
			JsonObject rescue = null;
			JsonObject rescueItem = null;
			if (fields["rid"] != null && Int(fields, "rid") != 0) {
				var rid = Int(fields, "rid");
				var friend = Data("friends").AsArray().OfType<JsonObject>().FirstOrDefault(f => (int)f["playerId"] == rid) ?? throw new ServerError(PlayerNotFound);
				var request = friend["rescue"] as JsonObject;
				if (request == null || (int)request["deckId"] != Int(fields, "rdid")) throw new ServerError(BadParameter);
				rescue = new JsonObject {
					["playerId"] = rid, ["deckId"] = Copy(request["deckId"]), ["leaderId"] = Copy(friend["leaderId"]), ["playerName"] = Copy(friend["playerName"]),
					["itemId"] = Copy(request["itemId"]), ["itemNum"] = Copy(request["itemNum"]), ["playerLevel"] = Copy(friend["playerLevel"]),
					["emblemId"] = Copy(friend["emblemId"]), ["isLockEmblem"] = Copy(friend["isLockEmblem"]),
				};
				rescueItem = new JsonObject { ["itemId"] = Copy(request["itemId"]), ["getTotal"] = Copy(request["itemNum"]) };
			}
			var floors = new JsonArray();
			foreach (var row in sectorRows) {
				for (var i = 0; i < (int)row["floorCount"]; i++) {
					floors.Add(Floor((int)row["floorSize"], (int)row["branchSize"], (int)row["level"] + i, 0, (int)row["dropEnemyLevel"],
						Between((int)row["enemyMin"], (int)row["enemyMax"]), Between((int)row["treasureMin"], (int)row["treasureMax"])));
				}
			}
			var bonus = BonusEvent(2, b => (int)b["subTarget"] == blockId);
			return new JsonObject {
				["blockId"] = blockId, ["startSector"] = sectorId, ["tilesetId"] = Copy(sectorRows[0]["tilesetId"]), ["mapName"] = Copy(block["name"]),
				["rescue"] = rescue, ["rescueFloor"] = rescue == null ? 0 : (int)sectorRows[0]["floorStart"] + floors.Count - 1, ["floors"] = floors, ["bossFloors"] = new JsonArray(),
				["bonus"] = Copy(bonus), ["isRescue"] = (int)sectorRows[0]["isRescue"] == 1 && (int)block["isRescue"] == 1,
				["isContinue"] = (int)block["isContinue"] == 1, ["rItem"] = rescueItem, ["traderId"] = 0,
				["totalEnemyCount"] = floors.Sum(f => f["rooms"].AsArray().Sum(r => r["normals"]["enemies"].AsArray().Count)), ["textViewMessage"] = "",
			};
		}

		/// <summary>A block with a play count takes one play; none left is refused.</summary>
		void TakeBlockPlay(JsonObject block)
		{
			if ((int)block["playCount"] == 0) return;
			var blocks = Player["questBlocks"].AsArray();
			var row = Rows(blocks, "blockId", (int)block["id"]).FirstOrDefault();
			if (row == null) {
				row = Plain(new JsonObject { ["id"] = Copy(Player["id"]), ["blockId"] = Copy(block["id"]), ["playCountRemain"] = Copy(block["playCount"]) });
				blocks.Add(row);
			}
			if ((int)row["playCountRemain"] <= 0) throw new ServerError(BadParameter);
			row["playCountRemain"] = Num((int)row["playCountRemain"] - 1);
			row["playedAt"] = Jst(NowJst);
		}

		[Api("quest/list")]
		JsonObject QuestList(JsonObject fields)
		{
			if (Int(fields, "uid") != (int)Player["id"]) throw new ServerError(PlayerNotFound);
			var friends = new JsonArray();
			foreach (var f in Data("friends").AsArray().OfType<JsonObject>()) {
				friends.Add(new JsonObject {
					["id"] = Copy(f["playerId"]), ["name"] = Copy(f["playerName"]), ["level"] = Copy(f["playerLevel"]), ["leaderId"] = Copy(f["leaderId"]),
					["leaderLevel"] = Copy(f["leaderLevel"]), ["leaderFusion"] = Copy(f["leaderFusion"]), ["emblemId"] = Copy(f["emblemId"]),
					["isLockEmblem"] = Copy(f["isLockEmblem"]), ["friend"] = Copy(f["friend"]), ["supportPoint"] = Setting("ticket_SupportUser"),
					["lastLogin"] = Copy(f["lastLogin"]),
				});
			}
			return new JsonObject { ["friends"] = friends };
		}

		[Api("quest/start")]
		JsonObject QuestStart(JsonObject fields)
		{
			var reply = QuestStartReply(fields, out var block, out var sectorRows);
			TakeStamina((int)sectorRows[0]["stamina"]);
			TakeBlockPlay(block);
			RaiseSectorState(Int(fields, "qid"), 1);
			var state = NewQuestState(Int(fields, "did"), Int(fields, "qid"), 0);
			state["fid"] = Num(Int(fields, "fid"));
			reply["playerQuestState"] = Copy(state);
			questRuns[Int(fields, "did")] = reply;
			return reply;
		}

		[Api("quest/restart")]
		JsonObject QuestRestart(JsonObject fields)
		{
			var deckId = Int(fields, "did");
			var state = DeckQuestState(deckId);
			if (!questRuns.TryGetValue(deckId, out var run) || (int)state["techquestId"] != 0) throw new ServerError(BadParameter);
			var reply = (JsonObject)run.DeepClone();
			reply["playerQuestState"] = Copy(state);
			return reply;
		}

		[Api("quest/reset")]
		JsonObject QuestReset(JsonObject fields)
		{
			EndQuest(Int(fields, "did"));
			return new JsonObject();
		}

		/// <summary>Takes the continue price in gems, which the player sent as they had them.</summary>
		[Api("quest/continue")]
		JsonObject QuestContinue(JsonObject fields)
		{
			var state = DeckQuestState(Int(fields, "did"));
			var price = Setting("ingame_ContinueGem");
			if (Int(fields, "gem") != (int)Player["gem"] || (int)Player["gem"] < price) throw new ServerError(BadParameter);
			Player["gem"] = Num((int)Player["gem"] - price);
			state["continuedCnt"] = Num((int)state["continuedCnt"] + 1);
			return new JsonObject { ["gem"] = Copy(Player["gem"]), ["playerQuestState"] = Copy(state) };
		}

		/// <summary>The deck waits for a rescue; the names are the friends asked.</summary>
		[Api("quest/rescue")]
		JsonObject QuestRescue(JsonObject fields)
		{
			var deckId = Int(fields, "did");
			var state = DeckQuestState(deckId);
			PlayerDeck(deckId)["rescue"] = Num(1);
			var names = new JsonArray(Data("friends").AsArray().OfType<JsonObject>().Where(f => (bool)f["friend"]).Select(f => Copy(f["playerName"])).ToArray());
			return new JsonObject { ["state"] = Copy(state), ["names"] = names };
		}

		/// <summary>What the sector part says was earned: the player's exp, the units' exp, the missions reported done (their rewards).</summary>
		JsonObject ApplySector(JsonObject sector, bool cleared, bool skipped, JsonArray infoDialogs)
		{
			var units = Player["units"].AsArray();
			var earned = new JsonArray();
			foreach (var unit in (sector?["earnedUnits"]?.AsArray() ?? new JsonArray()).OfType<JsonObject>()) {
				if ((long)unit["playerId"] != (int)Player["id"]) continue;
				var own = Rows(units, "id", (long)unit["id"]).FirstOrDefault() ?? throw new ServerError(BadParameter);
				own["exp"] = Num(Math.Max((long)own["exp"], (long)unit["exp"]));
				own["level"] = Num(LevelByExp(UnitMaster((int)own["unitId"]), (int)own["exp"]));
				earned.Add(Copy(own));
			}
			var exp = (long)Player["exp"] + (sector?["playerExp"] == null ? 0 : Int(sector, "playerExp"));
			Player["exp"] = Num(exp);
			Player["level"] = Num(MasterRows("playerLevels").OfType<JsonObject>().Where(r => (long)r["exp"] <= exp).Select(r => (int)r["level"]).DefaultIfEmpty((int)Player["level"]).Max());
			var missions = Player["missions"].AsArray();
			foreach (var reported in (sector?["playerMissions"]?.AsArray() ?? new JsonArray()).OfType<JsonObject>()) {
				var id = (int)reported["missionId"];
				var master = Rows(MasterRows("missions"), "id", id).FirstOrDefault() ?? throw new ServerError(BadParameter);
				var row = Rows(missions, "missionId", id).FirstOrDefault();
				if (row != null && (int)row["state"] == 2) continue;
				if (row == null) {
					row = Plain(new JsonObject { ["playerId"] = Copy(Player["id"]), ["missionId"] = id });
					missions.Add(row);
				}
				row["startAt"] = Jst(Date(reported["startAt"]));
				row["state"] = Num(Math.Min((int)reported["state"], 1));
				if ((int)reported["state"] >= 1) {
					row["state"] = Num(2);
					AddItem((int)master["rewardItemId"], (int)master["rewardItemNum"]);
				}
			}
			return new JsonObject {
				["cleared"] = cleared, ["skiped"] = skipped, ["afterExp"] = exp, ["earnedUnits"] = earned,
				["afterPlayerItems"] = Copy(Player["items"]), ["playerMap"] = null, ["infoDialogs"] = infoDialogs ?? new JsonArray(),
			};
		}

		/// <summary>The score and the sector's high score (data/quests.json, by sector id).</summary>
		JsonObject ScoreResult(int sectorId, int score)
		{
			var scores = Data("quests")["highScores"].AsObject();
			var key = sectorId.ToString(CultureInfo.InvariantCulture);
			var high = Math.Max(score, (int?)scores[key] ?? 0);
			scores[key] = Num(high);
			return new JsonObject { ["clearScore"] = score, ["highScore"] = high, ["highScorePlayerName"] = Copy(Player["name"]) };
		}

		/// <summary>The clear: the coins, the drops (units by the game's id ranges, items otherwise), the rescued friends' items, the supporter's tickets.</summary>
		[Api("quest/result")]
		JsonObject QuestResult(JsonObject fields)
		{
			var deckId = Int(fields, "did");
			var state = DeckQuestState(deckId);
			if ((int)state["techquestId"] != 0 || !(fields["block"] is JsonObject block)) throw new ServerError(BadParameter);
			var sector = fields["sector"] as JsonObject;
			var run = questRuns.GetValueOrDefault(deckId);
			Player["coin"] = Num((int)Player["coin"] + Math.Max(0, Int(block, "coin")));
			var units = new JsonArray();
			var items = new JsonArray();
			foreach (var drop in (block["drops"]?.AsArray() ?? new JsonArray()).OfType<JsonObject>()) {
				var itemId = Int(drop, "itemId");
				var total = Int(drop, "dropTotal");
				if (itemId >= 10000 && itemId < 40000) {
					if (!Rows(MasterRows("units"), "id", itemId).Any()) throw new ServerError(BadParameter);
					for (var i = 0; i < total; i++) units.Add(Copy(NewUnit(itemId, Int(drop, "dropLevel"))));
				} else {
					if (!Rows(MasterRows("items"), "id", itemId).Any()) throw new ServerError(BadParameter);
					AddItem(itemId, total);
					items.Add(new JsonObject { ["itemId"] = itemId, ["getTotal"] = total });
				}
			}
			JsonObject rescueItem = null;
			foreach (var rescuedId in (block["rescueIds"]?.AsArray() ?? new JsonArray()).Select(id => (int)id)) {
				var friend = Data("friends").AsArray().OfType<JsonObject>().FirstOrDefault(f => (int)f["playerId"] == rescuedId && f["rescue"] is JsonObject)
					?? throw new ServerError(PlayerNotFound);
				var request = (JsonObject)friend["rescue"];
				friend.Remove("rescue");
				AddItem((int)request["itemId"], (int)request["itemNum"]);
				rescueItem = new JsonObject { ["itemId"] = Copy(request["itemId"]), ["getTotal"] = Copy(request["itemNum"]) };
			}
			JsonObject supportItem = null;
			var canRequest = false;
			if (((int?)state["fid"] ?? 0) != 0) {
				var supporter = Supporter((int)state["fid"]);
				supportItem = new JsonObject { ["itemId"] = 11, ["getTotal"] = Setting("ticket_SupportUser") };
				AddItem(11, Setting("ticket_SupportUser"));
				canRequest = supporter["playerId"] != null && !(bool)supporter["friend"];
			}
			RaiseSectorState((int)state["sectorId"], 2);
			EndQuest(deckId);
			var common = ApplySector(sector, true, false, null);
			return new JsonObject {
				["commonResult"] = common,
				["clearResult"] = new JsonObject {
					["afterCoin"] = Copy(Player["coin"]), ["units"] = units, ["items"] = items, ["afterGem"] = Copy(Player["gem"]), ["sItem"] = supportItem,
					["rItem"] = rescueItem ?? Copy(run?["rItem"]), ["hasMapGrowth"] = false, ["growth"] = new JsonArray(), ["mapCopied"] = 0, ["canRequest"] = canRequest,
				},
				["scoreResult"] = ScoreResult((int)state["sectorId"], sector?["score"] == null ? 0 : Int(sector, "score")),
			};
		}

		[Api("quest/fail")]
		JsonObject QuestFail(JsonObject fields)
		{
			var deckId = Int(fields, "did");
			var state = DeckQuestState(deckId);
			var sector = fields["request"] as JsonObject;
			EndQuest(deckId);
			var common = ApplySector(sector, false, false, null);
			return new JsonObject {
				["commonResult"] = common,
				["clearResult"] = new JsonObject {
					["afterCoin"] = Copy(Player["coin"]), ["units"] = new JsonArray(), ["items"] = new JsonArray(), ["afterGem"] = Copy(Player["gem"]),
					["hasMapGrowth"] = false, ["growth"] = new JsonArray(), ["mapCopied"] = 0, ["canRequest"] = false,
				},
				["scoreResult"] = ScoreResult((int)state["sectorId"], sector?["score"] == null ? 0 : Int(sector, "score")),
			};
		}

		/// <summary>As a start, then a clear at once: the stamina, the skip item (if named) and the sector cleared; nothing dropped.</summary>
		[Api("quest/skip")]
		JsonObject QuestSkip(JsonObject fields)
		{
			QuestStartReply(fields, out var block, out var sectorRows);
			var skipItemId = fields["skipItemId"] == null ? 0 : Int(fields, "skipItemId");
			if (skipItemId != 0) {
				var item = Rows(Player["items"], "itemId", skipItemId).FirstOrDefault();
				if (item == null || (int)item["count"] <= 0) throw new ServerError(BadParameter);
				item["count"] = (int)item["count"] - 1;
			}
			TakeStamina((int)sectorRows[0]["stamina"]);
			TakeBlockPlay(block);
			RaiseSectorState(Int(fields, "qid"), 2);
			var deck = PlayerDeck(Int(fields, "did"));
			var sector = Plain(new JsonObject { ["earnedUnits"] = new JsonArray(), ["playerExp"] = 0, ["score"] = 0 });
			foreach (var key in new[] { "unit0", "unit1", "unit2", "unit3" }) {
				var unit = Rows(Player["units"], "id", (long)deck[key]).FirstOrDefault();
				if (unit != null) sector["earnedUnits"].AsArray().Add(Copy(unit));
			}
			return new JsonObject {
				["commonResult"] = ApplySector(sector, true, true, null),
				["clearResult"] = new JsonObject {
					["afterCoin"] = Copy(Player["coin"]), ["units"] = new JsonArray(), ["items"] = new JsonArray(), ["afterGem"] = Copy(Player["gem"]),
					["hasMapGrowth"] = false, ["growth"] = new JsonArray(), ["mapCopied"] = 0, ["canRequest"] = false,
				},
				["scoreResult"] = ScoreResult(Int(fields, "qid"), 0),
			};
		}

		// ---- tech quests ----

		/// <summary>One sector (a map start reply) of the tech quest's floors, each room a map concept, enemies of the boss units.</summary>
		JsonObject TechquestStartReply(JsonObject state, JsonObject techquest)
		{
			var concepts = MasterRows("mapConcepts").OfType<JsonObject>().Select(c => (int)c["id"]).ToList();
			var units = MasterRows("bunits").OfType<JsonObject>().Select(u => (int)u["id"]).ToList();
			var items = MasterRows("items").OfType<JsonObject>().Select(i => (int)i["id"]).Where(id => id >= 101).ToList();
			var floors = new JsonArray();
			foreach (var floor in MasterRows("techquestFloors").OfType<JsonObject>().Where(f => (int)f["floor"] <= (int)techquest["questLevel"]).OrderBy(f => (int)f["floor"])) {
				var rooms = new JsonArray();
				for (var i = 0; i < (int)floor["floorSize"] + Math.Max(0, (int)floor["branchCount"]) && concepts.Count > 0; i++) {
					rooms.Add(new JsonObject { ["cid"] = concepts[i % concepts.Count], ["es"] = new JsonArray() });
				}
				var enemies = new JsonArray(units.Take(1).Select(u => new JsonObject {
					["uid"] = u, ["ds"] = new JsonArray(0, 0, 0, 0), ["pop"] = (int)floor["enemyCount"], ["fc"] = 0, ["lb"] = 0,
				}).ToArray<JsonNode>());
				var treasures = new JsonArray(items.Take(1).Select(i => new JsonObject { ["iid"] = i, ["c"] = 1 }).ToArray<JsonNode>());
				floors.Add(new JsonObject {
					["f"] = Copy(floor["floor"]), ["lv"] = Copy(floor["level"]), ["rs"] = rooms, ["es"] = enemies, ["ces"] = new JsonArray(), ["its"] = treasures,
					["parts"] = new JsonArray(), ["fseed"] = Seed(), ["pseed"] = Seed(), ["floorId"] = 0, ["specialItems"] = new JsonArray(),
				});
			}
			if (floors.Count == 0) throw new ServerError(BadParameter);
			return new JsonObject {
				["playerQuestState"] = Copy(state), ["blockId"] = 0, ["sectorId"] = 1,
				["sector"] = new JsonObject { ["lim"] = floors.Count, ["fs"] = floors, ["ts"] = new JsonArray(), ["tc"] = 0, ["tr"] = 0 },
				["mapName"] = Copy(techquest["questName"]), ["tilesetId"] = Copy(techquest["tilesetId"]), ["isRescue"] = false, ["isContinue"] = false,
				["isTechquest"] = true, ["floorVersion"] = 0, ["textViewMessage"] = "",
			};
		}

		[Api("techquest/start")]
		JsonObject TechquestStart(JsonObject fields)
		{
			var deckId = Int(fields, "did");
			var tqid = Int(fields, "tqid");
			var deck = PlayerDeck(deckId);
			if ((long)deck["unit0"] == 0 || Rows(Player["questStates"], "deckId", deckId).Any()) throw new ServerError(BadParameter);
			var techquest = Rows(MasterRows("techquests"), "id", tqid).FirstOrDefault() ?? throw new ServerError(BadParameter);
			var schedule = Rows(MasterRows("techquestSchedules"), "id", tqid).FirstOrDefault() ?? throw new ServerError(BadParameter);
			if ((schedule["startAt"] != null && NowJst < Date(schedule["startAt"])) || (schedule["endAt"] != null && Date(schedule["endAt"]) < NowJst)) throw new ServerError(BadParameter);
			var first = Rows(MasterRows("techquestFloors"), "floor", 1).FirstOrDefault();
			var state = NewQuestState(deckId, 1, tqid);
			JsonObject sector;
			try {
				sector = TechquestStartReply(state, techquest);
				TakeStamina(first == null ? 0 : (int)first["stamina"]);
			} catch (ServerError) {
				Player["questStates"].AsArray().Remove(state);
				throw;
			}
			var reply = new JsonObject { ["sectors"] = new JsonArray(sector), ["textViewMessage"] = "" };
			questRuns[deckId] = reply;
			return reply;
		}

		[Api("techquest/restart")]
		JsonObject TechquestRestart(JsonObject fields)
		{
			var deckId = Int(fields, "did");
			var state = DeckQuestState(deckId);
			if (!questRuns.TryGetValue(deckId, out var run) || (int)state["techquestId"] == 0) throw new ServerError(BadParameter);
			var reply = (JsonObject)run.DeepClone();
			foreach (var sector in reply["sectors"].AsArray()) sector["playerQuestState"] = Copy(state);
			return reply;
		}

		/// <summary>The score and the floor reached: the tech quest's state (last, high score, high floor) and the floor's first-reach reward.</summary>
		[Api("techquest/result")]
		JsonObject TechquestResult(JsonObject fields)
		{
			var deckId = Int(fields, "did");
			var quest = DeckQuestState(deckId);
			var tqid = (int)quest["techquestId"];
			if (tqid == 0 || !(fields["req"] is JsonObject req)) throw new ServerError(BadParameter);
			var score = Int(req, "score");
			var floor = Int(req, "floor");
			var now = Jst(NowJst);
			var states = Player["techquestStates"].AsArray();
			var state = Rows(states, "techquestId", tqid).FirstOrDefault();
			if (state == null) {
				state = Plain(new JsonObject {
					["playerId"] = Copy(Player["id"]), ["techquestId"] = tqid, ["playCount"] = 0, ["lastScore"] = 0, ["lastFloor"] = 0, ["lastResultUpdatedAt"] = now,
					["highScore"] = 0, ["highScoreUpdatedAt"] = now, ["highFloor"] = 0, ["highFloorUpdatedAt"] = now,
				});
				states.Add(state);
			}
			var beforeHighFloor = (int)state["highFloor"];
			state["playCount"] = Num((int)state["playCount"] + 1);
			state["lastScore"] = Num(score);
			state["lastFloor"] = Num(floor);
			state["lastResultUpdatedAt"] = now;
			if (score > (int)state["highScore"]) { state["highScore"] = Num(score); state["highScoreUpdatedAt"] = now; }
			if (floor > beforeHighFloor) { state["highFloor"] = Num(floor); state["highFloorUpdatedAt"] = now; }
			JsonObject firstReward = null;
			foreach (var reward in MasterRows("techquestFirstRewards").OfType<JsonObject>().Where(r => (int)r["floor"] > beforeHighFloor && (int)r["floor"] <= floor)) {
				AddItem((int)reward["itemId"], (int)reward["itemCnt"]);
				firstReward = new JsonObject { ["itemId"] = Copy(reward["itemId"]), ["lv"] = Copy(reward["floor"]), ["cnt"] = Copy(reward["itemCnt"]) };
			}
			ApplySector(new JsonObject { ["playerMissions"] = Copy(req["playerMissions"]) }, req["cleared"]?.ToString() == "true", false, null);
			EndQuest(deckId);
			return new JsonObject {
				["commonResult"] = new JsonObject {
					["scoreResult"] = new JsonObject { ["clearScore"] = score, ["highScore"] = Copy(state["highScore"]), ["highScorePlayerName"] = Copy(Player["name"]) },
					["techquestState"] = Copy(state), ["floor"] = floor, ["floorFirstRewardItem"] = firstReward, ["floorSecondRewardItem"] = null,
					["afterPlayerItems"] = Copy(Player["items"]), ["infoDialogs"] = new JsonArray(),
				},
			};
		}
	}
}
