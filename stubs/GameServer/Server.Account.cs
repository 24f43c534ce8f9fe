// Stands in for the game server: the title's APIs (login, master data, the player, name, invite code,
// tutorial steps).
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
	public sealed partial class Server
	{
		JsonObject master;

		/// <summary>Any uuid logs in as the one player of the state.</summary>
		[Api("login")]
		JsonObject Login(JsonObject fields)
		{
			if (Text(fields, "uuid") == "") throw new ServerError(BadParameter);
			var player = Player;
			return new JsonObject {
				["player"] = new JsonObject {
					["id"] = Copy(player["id"]), ["stateId"] = Copy(player["stateId"]), ["name"] = Copy(player["name"]),
					["inviteCode"] = Copy(player["inviteCode"]), ["displayId"] = Copy(player["displayId"]),
				},
				["abVersion"] = Copy(player["abVersion"]),
			};
		}

		/// <summary>Every table of data/master/, one file a table.</summary>
		[Api("master")]
		JsonObject Master(JsonObject fields)
		{
			if (master == null) {
				master = new JsonObject();
				foreach (var file in Directory.GetFiles(Path.Combine(dataFolder, "master"), "*.json").OrderBy(f => f)) {
					master[Path.GetFileNameWithoutExtension(file)] = Data("master/" + Path.GetFileNameWithoutExtension(file)).DeepClone();
				}
			}
			return (JsonObject)master.DeepClone();
		}

		[Api("player")]
		JsonObject PlayerLoad(JsonObject fields)
		{
			return new JsonObject { ["player"] = Copy(Player) };
		}

		[Api("playerName")]
		JsonObject PlayerName(JsonObject fields)
		{
			var name = Text(fields, "name");
			if (name.Trim() == "") throw new ServerError(BadParameter);
			Player["name"] = name;
			return new JsonObject { ["name"] = name };
		}

		/// <summary>The code of another player: recorded once for the player.</summary>
		[Api("invite_code")]
		JsonObject InviteCode(JsonObject fields)
		{
			var code = Text(fields, "inviteCode");
			var inviter = Data("friends").AsArray().OfType<JsonObject>().FirstOrDefault(p => (string)p["inviteCode"] == code);
			if (inviter == null || Player["invitedBy"] != null) throw new ServerError(BadParameter);
			Player["invitedBy"] = Copy(inviter["playerId"]);
			return new JsonObject();
		}

		[Api("tutorial")]
		JsonObject Tutorial(JsonObject fields)
		{
			Player["tutorialId"] = Int(fields, "id");
			return new JsonObject();
		}
	}
}
