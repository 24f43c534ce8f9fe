// Stands in for the game server: the friend APIs. Other players are the rows of data/friends.json:
// `friend: true` marks a friend of the player, `request` a friend request between them ("received":
// the row's player asked the player, "sent": the player asked them), `displayId` the id a search
// finds them by, `rescue` (if any) their call for rescue. data/rescueLogs.json holds the rescue logs
// ({playerId, logAt, blockId} rows, joined with friends.json).
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Server
	{
		// RequestResult.result: 1 sent, 2 over the friend limit, 3 already a friend, 4 they asked the player, 5 already sent.
		const int RequestOk = 1, RequestOver = 2, RequestFriend = 3, RequestConsent = 4, RequestOverlap = 5;

		JsonArray OtherPlayers { get { return Data("friends").AsArray(); } }

		/// <summary>The other player by id; a friend API's uid must be the player's own.</summary>
		JsonObject OtherPlayer(JsonObject fields, string name)
		{
			if (Long(fields, "uid") != (long)Player["id"]) throw new ServerError(PlayerNotFound);
			return Rows(OtherPlayers, "playerId", Long(fields, name)).FirstOrDefault() ?? throw new ServerError(PlayerNotFound);
		}

		static bool IsFriend(JsonObject other) { return other["friend"] != null && (bool)other["friend"]; }

		static string RequestState(JsonObject other) { return (string)other["request"]; }

		int PlayerFriendCount { get { return OtherPlayers.OfType<JsonObject>().Count(IsFriend); } }

		/// <summary>A row in the shape of FriendOperation.FriendModel.</summary>
		static JsonObject FriendRow(JsonObject other)
		{
			var model = new JsonObject();
			foreach (var key in new[] { "playerId", "playerName", "playerLevel", "leaderId", "leaderLevel", "leaderFusion", "emblemId", "isLockEmblem", "lastLogin", "isMark" }) {
				model[key] = Copy(other[key]);
			}
			return model;
		}

		[Api("friend/list")]
		JsonObject FriendList(JsonObject fields)
		{
			if (Long(fields, "uid") != (long)Player["id"]) throw new ServerError(PlayerNotFound);
			var others = OtherPlayers.OfType<JsonObject>().ToList();
			var rescues = new JsonArray();
			foreach (var other in others.Where(o => IsFriend(o) && o["rescue"] is JsonObject)) {
				var rescue = (JsonObject)Copy(other["rescue"]);
				foreach (var key in new[] { "playerId", "playerName", "playerLevel", "leaderId" }) rescue[key] = Copy(other[key]);
				rescues.Add(rescue);
			}
			return new JsonObject {
				["friendCount"] = PlayerFriendCount, ["friendMax"] = Setting("root_FriendLimit"),
				["friends"] = new JsonArray(others.Where(IsFriend).Select(o => (JsonNode)FriendRow(o)).ToArray()),
				["requests"] = new JsonArray(others.Where(o => RequestState(o) == "received").Select(o => (JsonNode)FriendRow(o)).ToArray()),
				["rescues"] = rescues,
			};
		}

		/// <summary>Finds a player by the display id typed in.</summary>
		[Api("friend/search")]
		JsonObject FriendSearch(JsonObject fields)
		{
			if (Long(fields, "uid") != (long)Player["id"]) throw new ServerError(PlayerNotFound);
			var typed = Long(fields, "target").ToString();
			var other = OtherPlayers.OfType<JsonObject>().FirstOrDefault(o => (string)o["displayId"] == typed);
			if (other == null) return new JsonObject { ["result"] = 2 };
			bool canRequest = !IsFriend(other) && RequestState(other) == null && PlayerFriendCount < Setting("root_FriendLimit");
			return new JsonObject { ["result"] = 1, ["target"] = FriendRow(other), ["canRequest"] = canRequest ? 1 : 0 };
		}

		[Api("friend/request")]
		JsonObject FriendRequest(JsonObject fields)
		{
			var other = OtherPlayer(fields, "target");
			int result = IsFriend(other) ? RequestFriend : RequestState(other) == "received" ? RequestConsent : RequestState(other) == "sent" ? RequestOverlap
				: PlayerFriendCount >= Setting("root_FriendLimit") ? RequestOver : RequestOk;
			if (result == RequestOk) other["request"] = "sent";
			return new JsonObject { ["result"] = result };
		}

		/// <summary>Accepts the other player's request: 1, or 2 when the player's friends are at the limit.</summary>
		[Api("friend/consent")]
		JsonObject FriendConsent(JsonObject fields)
		{
			var other = OtherPlayer(fields, "target");
			if (RequestState(other) != "received") throw new ServerError(BadParameter);
			if (PlayerFriendCount >= Setting("root_FriendLimit")) return new JsonObject { ["result"] = 2 };
			other.Remove("request");
			other["friend"] = true;
			return new JsonObject { ["result"] = 1 };
		}

		/// <summary>Declines the other player's request.</summary>
		[Api("friend/cancel")]
		JsonObject FriendCancel(JsonObject fields)
		{
			var other = OtherPlayer(fields, "target");
			if (RequestState(other) != "received") throw new ServerError(BadParameter);
			other.Remove("request");
			return new JsonObject();
		}

		[Api("friend/remove")]
		JsonObject FriendRemove(JsonObject fields)
		{
			var other = OtherPlayer(fields, "target");
			if (!IsFriend(other)) throw new ServerError(BadParameter);
			other["friend"] = false;
			other["isMark"] = Num(0);
			return new JsonObject();
		}

		/// <summary>Marks a friend, or takes the mark off.</summary>
		[Api("friend/mark")]
		JsonObject FriendMark(JsonObject fields)
		{
			var other = OtherPlayer(fields, "target");
			if (!IsFriend(other)) throw new ServerError(BadParameter);
			other["isMark"] = Num((int)other["isMark"] == 0 ? 1 : 0);
			return new JsonObject();
		}

		/// <summary>The rescues the player made (rescueLogs) and those made for the player (wasRescueLogs).</summary>
		[Api("friend/log")]
		JsonObject FriendLog(JsonObject fields)
		{
			if (Long(fields, "uid") != (long)Player["id"]) throw new ServerError(PlayerNotFound);
			var reply = new JsonObject();
			foreach (var list in new[] { "rescueLogs", "wasRescueLogs" }) {
				var logs = new JsonArray();
				foreach (var log in Data("rescueLogs")[list].AsArray().OfType<JsonObject>()) {
					var other = Rows(OtherPlayers, "playerId", (long)log["playerId"]).FirstOrDefault();
					if (other == null) continue;
					logs.Add(new JsonObject {
						["playerId"] = Copy(other["playerId"]), ["playerName"] = Copy(other["playerName"]), ["playerLevel"] = Copy(other["playerLevel"]),
						["leaderId"] = Copy(other["leaderId"]), ["emblemId"] = Copy(other["emblemId"]), ["isLockEmblem"] = Copy(other["isLockEmblem"]),
						["logAt"] = Copy(log["logAt"]), ["isFriend"] = IsFriend(other) ? 1 : 0, ["blockId"] = Copy(log["blockId"]),
					});
				}
				reply[list] = logs;
			}
			return reply;
		}
	}
}
