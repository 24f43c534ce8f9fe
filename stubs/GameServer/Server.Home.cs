// Stands in for the game server: home (the home data with the day's login bonus, the gift box),
// theater stories, stamina, the account (transfer codes, deletion), rankings, missions (actmissions),
// emblems, serial codes and the review. Gifts (the login bonus, mission rewards, serial codes) go to
// the gift box, data/messages.json; the home's banners are in data/home.json, serial codes in
// data/codes.json, ranking rows in data/rankings.json.
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Server
	{
		JsonArray Messages { get { return Data("messages").AsArray(); } }

		/// <summary>A gift into the gift box: an item id as the game counts them (a unit's id for a unit).</summary>
		void SendGift(string text, int itemId, int itemNum)
		{
			var id = Messages.Select(m => (int)m["id"]).DefaultIfEmpty(0).Max() + 1;
			Messages.Add(new JsonObject {
				["id"] = id, ["message"] = text, ["messageAt"] = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(), ["itemId"] = itemId, ["itemNum"] = itemNum,
			});
		}

		[Api("home/home")]
		JsonObject Home(JsonObject fields)
		{
			var player = Player;
			var home = Data("home");
			var today = NowJst.ToString("yyyy-MM-dd");
			var bonus = new JsonArray();
			if ((string)player["loginBonusDay"] != today) {
				// The day's first visit: the next day of the first login bonus, its reward to the gift box.
				var days = Data("master/loginBonuses").AsArray().OfType<JsonObject>().ToList();
				var type = days.Min(d => (int)d["loginType"]);
				days = days.Where(d => (int)d["loginType"] == type).OrderBy(d => (int)d["count"]).ToList();
				var count = (int?)player["loginBonusCount"] ?? 0;
				count = count >= days.Count ? 1 : count + 1;
				var day = days[count - 1];
				SendGift("Login bonus day " + count, (int)day["itemId"], (int)day["itemCount"]);
				player["loginBonusDay"] = today;
				player["loginBonusCount"] = count;
				bonus.Add(new JsonObject { ["loginType"] = type, ["count"] = count, ["sendBonus"] = 1 });
			}
			var emblems = player["emblems"].AsArray().OfType<JsonObject>();
			var unread = emblems.Count(e => (int)e["stateId"] < 3);
			var friends = Data("friends").AsArray().OfType<JsonObject>();
			var reply = new JsonObject {
				["message"] = Messages.Count,
				["frequest"] = friends.Count(f => (string)f["request"] == "received"),
				["frescue"] = friends.Count(f => f["rescue"] != null),
				["rescuedDecks"] = new JsonArray(Rows(player["decks"], "rescue", 2).Select(d => (JsonNode)(int)d["deckId"]).ToArray()),
				["bonus"] = bonus,
				["achievements"] = Copy(player["achievements"]),
				["banners"] = Copy(home["banners"]),
				["event_banners"] = Copy(home["event_banners"]),
				["stamina"] = Copy(player["stamina"]),
				["staminaUpdateAt"] = Copy(player["staminaUpdateAt"]),
				["receivedEmblemCount"] = unread,
				["playerEmblem"] = Copy(Rows(player["emblems"], "emblemId", (int)player["emblemId"]).FirstOrDefault()),
				["isNeedEmblemNotice"] = unread > 0 ? 1 : 0,
				["homeInfoVer"] = Copy(home["homeInfoVer"]),
				["unreadActmissionCount"] = player["actmissions"].AsArray().Count(m => (int)m["state"] < 5),
			};
			// A request the game did not see answered: the player as it stands now.
			if (fields["incompletedRequestId"] != null) {
				reply["incompletedRequestResult"] = new JsonObject { ["text"] = "", ["player"] = Copy(player) };
			}
			return reply;
		}

		[Api("home/msg_list")]
		JsonObject MsgList(JsonObject fields)
		{
			CheckUid(fields);
			return new JsonObject { ["messages"] = Copy(Messages) };
		}

		/// <summary>One gift into the player's state; the reply fields that the game reads for it.</summary>
		JsonObject Receive(JsonObject message)
		{
			var player = Player;
			int itemId = (int)message["itemId"], num = (int)message["itemNum"];
			Messages.Remove(message);
			if (itemId / 10000 == 1) return new JsonObject { ["unit"] = Copy(NewUnit(itemId, 1)) };
			AddItem(itemId, num);
			if (itemId == 1 || itemId == 10) {
				var key = itemId == 1 ? "gem" : "coin";
				return new JsonObject { [key] = Copy(player[key]) };
			}
			return new JsonObject { ["item"] = new JsonObject { ["itemId"] = itemId, ["getTotal"] = num } };
		}

		[Api("home/msg_receive")]
		JsonObject MsgReceive(JsonObject fields)
		{
			CheckUid(fields);
			var message = Rows(Messages, "id", Long(fields, "mid")).FirstOrDefault() ?? throw new ServerError(BadParameter);
			var reply = Receive(message);
			reply["messages"] = Copy(Messages);
			return reply;
		}

		[Api("home/msg_all")]
		JsonObject MsgAll(JsonObject fields)
		{
			CheckUid(fields);
			JsonArray units = new JsonArray(), items = new JsonArray();
			var reply = new JsonObject();
			foreach (var message in Messages.OfType<JsonObject>().ToList()) {
				var got = Receive(message);
				if (got["unit"] != null) units.Add(Copy(got["unit"]));
				if (got["item"] != null) items.Add(Copy(got["item"]));
				if (got["gem"] != null) reply["gem"] = Copy(got["gem"]);
				if (got["coin"] != null) reply["coin"] = Copy(got["coin"]);
			}
			reply["units"] = units;
			reply["items"] = items;
			reply["messages"] = new JsonArray();
			return reply;
		}

		/// <summary>The FORM APIs name the player by uid: the one player of the state.</summary>
		void CheckUid(JsonObject fields)
		{
			if (Long(fields, "uid") != (int)Player["id"]) throw new ServerError(PlayerNotFound);
		}

		/// <summary>The stories the game played (or met): kept by story id.</summary>
		[Api("theater_story/update")]
		JsonObject TheaterStoryUpdate(JsonObject fields)
		{
			var stories = Player["theaterStories"].AsArray();
			foreach (var story in (fields["playerTheaterStories"] as JsonArray ?? throw new ServerError(BadParameter)).OfType<JsonObject>()) {
				var known = Rows(stories, "storyId", (int)story["storyId"]).FirstOrDefault();
				if (known != null) stories.Remove(known);
				stories.Add(new JsonObject {
					["storyId"] = Copy(story["storyId"]), ["playedCount"] = Copy(story["playedCount"]), ["updatedAt"] = Jst(ClientTime(story["updatedAt"])),
				});
			}
			return new JsonObject();
		}

		/// <summary>A date as LitJson writes it ("MM/dd/yyyy HH:mm:ss").</summary>
		static DateTime ClientTime(JsonNode value)
		{
			return DateTime.TryParseExact(value?.ToString(), "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var time)
				? time : throw new ServerError(BadParameter);
		}

		/// <summary>Full stamina for the level, for stamina_RecoverGem gems or one stamina item (14).</summary>
		[Api("recoverStamina")]
		JsonObject RecoverStamina(JsonObject fields)
		{
			var player = Player;
			var isGem = fields["isGem"]?.GetValue<bool>() ?? throw new ServerError(BadParameter);
			JsonObject counted;
			if (isGem) {
				var cost = Setting("stamina_RecoverGem");
				if ((int)player["gem"] < cost) throw new ServerError(BadParameter);
				player["gem"] = (int)player["gem"] - cost;
				counted = new JsonObject { ["id"] = 1, ["count"] = Copy(player["gem"]) };
			} else {
				var item = Rows(player["items"], "itemId", 14).FirstOrDefault();
				if (item == null || (int)item["count"] <= 0) throw new ServerError(BadParameter);
				item["count"] = (int)item["count"] - 1;
				counted = new JsonObject { ["id"] = 14, ["count"] = Copy(item["count"]) };
			}
			var level = Rows(Data("master/playerLevels"), "level", (int)player["level"]).First();
			player["stamina"] = Copy(level["stamina"]);
			player["staminaUpdateAt"] = Now();
			return new JsonObject { ["items"] = new JsonArray(counted) };
		}

		/// <summary>A new transfer id and code for the player; the last one issued is the one that counts.</summary>
		[Api("inherit/issue")]
		JsonObject InheritIssue(JsonObject fields)
		{
			var inherit = new JsonObject {
				["inheritId"] = (int)Player["id"], ["inheritCode"] = Guid.NewGuid().ToString("N").Substring(0, 8), ["createAt"] = Now(),
			};
			Player["inherit"] = inherit;
			return new JsonObject { ["inherit"] = Copy(inherit) };
		}

		/// <summary>The issued id and code move the player to the device that asks; the code is then used up.</summary>
		[Api("inherit/inherit")]
		JsonObject Inherit(JsonObject fields)
		{
			var inherit = Player["inherit"];
			if (inherit == null || Int(fields, "iid") != (int)inherit["inheritId"] || Text(fields, "icode") != (string)inherit["inheritCode"]) {
				throw new ServerError(PlayerNotFound);
			}
			Player.Remove("inherit");
			return new JsonObject();
		}

		/// <summary>The player's state is dropped: the next login is the data files' new player, at its first run.</summary>
		[Api("playerDelete")]
		JsonObject PlayerDelete(JsonObject fields)
		{
			lock (data) data.Clear();
			return new JsonObject();
		}

		[Api("registerReview")]
		JsonObject RegisterReview(JsonObject fields)
		{
			Player["reviewed"] = 1;
			return new JsonObject();
		}

		/// <summary>A code of data/codes.json, once: its gift goes to the gift box.</summary>
		[Api("serial_code")]
		JsonObject SerialCode(JsonObject fields)
		{
			var code = Data("codes").AsArray().OfType<JsonObject>().FirstOrDefault(c => (string)c["code"] == Text(fields, "serialCode"));
			if (code == null || (bool)code["used"]) throw new ServerError(BadParameter);
			code["used"] = true;
			SendGift("Serial code " + code["code"], (int)code["itemId"], (int)code["itemNum"]);
			return new JsonObject();
		}

		/// <summary>The rows of a ranking of the master (the player's own row alone for isMyRank), over its period.</summary>
		[Api("ranking")]
		JsonObject Ranking(JsonObject fields)
		{
			var id = Int(fields, "rId");
			var master = Rows(Data("master/rankings"), "id", id).FirstOrDefault() ?? throw new ServerError(BadParameter);
			var scores = Data("rankings").AsArray().OfType<JsonObject>()
				.Where(s => (int)s["rankingId"] == id && (fields["rParam"] == null || (int?)s["param"] == null || (int)s["param"] == Int(fields, "rParam")))
				.Where(s => fields["isMyRank"]?.GetValue<bool>() != true || (int)s["player"]["playerId"] == (int)Player["id"])
				.OrderByDescending(s => (int)s["score"])
				.Select(s => { var row = (JsonObject)s.DeepClone(); row.Remove("rankingId"); row.Remove("param"); return (JsonNode)row; });
			var reply = new JsonObject { ["rankingId"] = id, ["scores"] = new JsonArray(scores.ToArray()), ["note"] = Copy(master["title"]) };
			var days = (int)master["periodType"] == 1 ? 1 : (int)master["periodType"] == 2 ? 7 : 0;
			if (days > 0) {
				var start = (fields["rTime"] == null ? NowJst : ClientTime(fields["rTime"])).Date;
				if (days == 7) start = start.AddDays(-(((int)start.DayOfWeek + 6) % 7));
				reply["period"] = new JsonObject { ["startAt"] = Jst(start), ["endAt"] = Jst(start.AddDays(days).AddSeconds(-1)) };
			}
			return reply;
		}

		/// <summary>A mission of the player with its master row, as the list shows it.</summary>
		JsonObject Actmission(JsonObject mission)
		{
			var master = Rows(Data("master/actmissions"), "id", (int)mission["actmissionId"]).First();
			return new JsonObject {
				["playerActmission"] = new JsonObject { ["actmissionId"] = Copy(mission["actmissionId"]), ["state"] = Copy(mission["state"]) },
				["actmission"] = Copy(master),
				["progressValue"] = Copy(mission["progressValue"]),
				["progressMax"] = Copy(mission["progressMax"]),
			};
		}

		[Api("player/actmission/list")]
		JsonObject ActmissionList(JsonObject fields)
		{
			return new JsonObject {
				["playerActmissions"] = new JsonArray(Player["actmissions"].AsArray().OfType<JsonObject>().Select(m => (JsonNode)Actmission(m)).ToArray()),
			};
		}

		/// <summary>A cleared mission (state 4) gives its reward to the gift box and becomes received (5).</summary>
		[Api("player/actmission/receive_reward")]
		JsonObject ActmissionReceiveReward(JsonObject fields)
		{
			var mission = Rows(Player["actmissions"], "actmissionId", Int(fields, "actmissionId")).FirstOrDefault() ?? throw new ServerError(BadParameter);
			if ((int)mission["state"] != 4) throw new ServerError(BadParameter);
			var master = Rows(Data("master/actmissions"), "id", (int)mission["actmissionId"]).First();
			mission["state"] = 5;
			SendGift((string)master["name"], (int)master["itemId"], (int)master["itemCnt"]);
			return new JsonObject {
				["playerActmissions"] = new JsonArray(Actmission(mission)),
				["infoDialogs"] = new JsonArray(new JsonObject { ["title"] = Copy(master["name"]), ["body"] = "The reward is in the gift box." }),
			};
		}

		/// <summary>The player's emblems; once listed they count as seen (state 3).</summary>
		[Api("player/emblem/list")]
		JsonObject EmblemList(JsonObject fields)
		{
			var reply = new JsonObject { ["playerEmblems"] = Copy(Player["emblems"]), ["emblemId"] = Copy(Player["emblemId"]) };
			foreach (var emblem in Player["emblems"].AsArray()) emblem["stateId"] = 3;
			return reply;
		}

		/// <summary>The emblem worn (0: none, else one the player has) and its lock.</summary>
		[Api("player/emblem/update")]
		JsonObject EmblemUpdate(JsonObject fields)
		{
			var emblemId = Int(fields, "emblemId");
			if (emblemId != 0 && !Rows(Player["emblems"], "emblemId", emblemId).Any()) throw new ServerError(BadParameter);
			Player["emblemId"] = emblemId;
			Player["isLockEmblem"] = Int(fields, "isLockEmblem");
			return new JsonObject();
		}
	}
}
