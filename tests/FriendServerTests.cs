using System;
using System.Linq;
using System.Text.Json.Nodes;
using FriendOperation;
using UniRx;
using UnityEngine;
using Xunit;

/// <summary>The friend screens against the game server stand-in: list, requests, search and rescue log.</summary>
public class FriendServerTests
{
	static FriendSceneManager Friends { get { return SingletonMonoBehaviour<GameRuleManager>.Instance.friendManager; } }

	static JsonObject Other(GameServer.Server server, int playerId)
	{
		return server.Data("friends").AsArray().OfType<JsonObject>().Single(p => (int)p["playerId"] == playerId);
	}

	/// <summary>What each friend screen does as it opens: the menu's friend list (held or asked for) into a FriendSceneManager.</summary>
	static void OpenFriendScreen(MenuManager menu)
	{
		Assert.Null(GameServerTitleTests.Run(menu.GetFriendResult(),
			res => SingletonMonoBehaviour<GameRuleManager>.Instance.friendManager = new FriendSceneManager(res)));
	}

	/// <summary>Runs one of the friend requests that answer through callbacks; the code it failed with, or Success.</summary>
	static Types.ResponseCode Call<T>(Action<Action<T>, Action<Types.ResponseCode>> request)
	{
		bool done = false;
		var code = Types.ResponseCode.Success;
		request(_ => done = true, c => { code = c; done = true; });
		Assert.True(EngineLoop.RunUntil(() => done, 1200));
		return code;
	}

	[Fact]
	public void TheListShowsTheFriendsAMarkAndARemoval()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			var menu = new MenuManager();
			OpenFriendScreen(menu);
			var friend = Assert.Single(Friends.friends);
			Assert.Equal("Friend", friend.playerName);
			Assert.Equal(new[] { 4001, 5001 }, Friends.requests.Select(r => r.playerId));
			Assert.Equal(30, Friends.friendMax);
			// The list is held: opening another friend screen asks nothing.
			OpenFriendScreen(menu);
			Assert.Single(server.Answered, a => a == "friend/list 0");

			// The detail's mark, then the mark taken off again; the detail toggles its model on success.
			Assert.Equal(Types.ResponseCode.Success, Call<WWWModel>((ok, failed) => WWWHelper.RequestFriendMark(friend.playerId, ok, failed, false)));
			friend.isMark = 1;
			Assert.Equal(1, (int)Other(server, friend.playerId)["isMark"]);
			Assert.Equal(Types.ResponseCode.Success, Call<WWWModel>((ok, failed) => WWWHelper.RequestFriendMark(friend.playerId, ok, failed, false)));
			friend.isMark = 0;
			Assert.Equal(0, (int)Other(server, friend.playerId)["isMark"]);

			// Removal: the friend leaves the list and the held list is dropped.
			Assert.Equal(Types.ResponseCode.Success, Call<WWWModel>((ok, failed) => WWWHelper.RequestFriendRemove(friend.playerId, ok, failed, false)));
			Friends.friends.Remove(friend);
			menu.friendResult.clear();
			OpenFriendScreen(menu);
			Assert.Empty(Friends.friends);
			Assert.False((bool)Other(server, friend.playerId)["friend"]);
		}
	}

	[Fact]
	public void TheConsentScreenAcceptsOneRequestAndDeclinesAnother()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			var menu = new MenuManager();
			OpenFriendScreen(menu);
			var asker = Friends.requests.Single(r => r.playerId == 4001);
			var caller = Friends.requests.Single(r => r.playerId == 5001);

			ConsentResult consent = null;
			Assert.Equal(Types.ResponseCode.Success,
				Call<ConsentResult>((ok, failed) => WWWHelper.RequestFriendConsent(asker.playerId, res => { consent = res; ok(res); }, failed, false)));
			Assert.Equal(1, consent.result);
			Friends.friends.Add(asker);
			Friends.requests.Remove(asker);
			Assert.Equal(Types.ResponseCode.Success, Call<WWWModel>((ok, failed) => WWWHelper.RequestFriendCancel(caller.playerId, ok, failed, false)));
			Friends.requests.Remove(caller);
			menu.friendResult.clear();

			// The list asked again agrees with what the screen did.
			var shown = Friends.friends.Select(f => f.playerId).ToList();
			OpenFriendScreen(menu);
			Assert.Equal(shown, Friends.friends.Select(f => f.playerId));
			Assert.Empty(Friends.requests);
			Assert.True((bool)Other(server, 4001)["friend"]);
			Assert.False((bool)Other(server, 5001)["friend"]);
		}
	}

	[Fact]
	public void ASearchFindsAPlayerByDisplayIdAndTheResultSendsARequest()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			// FriendSearchViewController.TriggerSearch: the typed id; a find is kept for the result view.
			SearchResult found = null;
			Assert.Null(GameServerTitleTests.Run(WWWHelper.RequestFriendSearch(600100100), res => found = res));
			Assert.Equal(SearchResult.SearchOk, found.result);
			SingletonMonoBehaviour<GameRuleManager>.Instance.friendManager = new FriendSceneManager();
			Friends.serarchResult = found.target;
			Friends.canRequest = found.canRequest;
			Assert.Equal("Wanderer", Friends.serarchResult.playerName);
			Assert.Equal(1, Friends.canRequest);

			// FriendSearchResultViewController.TriggerRequest: sent, then sent again.
			RequestResult sent = null;
			Assert.Null(GameServerTitleTests.Run(WWWHelper.RequestFriendRequest(Friends.serarchResult.playerId), res => sent = res));
			Assert.Equal(1, sent.result);
			Assert.Equal("sent", (string)Other(server, 6001)["request"]);
			Assert.Null(GameServerTitleTests.Run(WWWHelper.RequestFriendRequest(Friends.serarchResult.playerId), res => sent = res));
			Assert.Equal(5, sent.result);
			// A player who asked first is answered with their own request.
			Assert.Null(GameServerTitleTests.Run(WWWHelper.RequestFriendRequest(4001), res => sent = res));
			Assert.Equal(4, sent.result);

			// An id that nobody has: not found, and nothing is kept.
			Assert.Null(GameServerTitleTests.Run(WWWHelper.RequestFriendSearch(999999999), res => found = res));
			Assert.Equal(SearchResult.SearchNotFound, found.result);
			Assert.Null(found.target);
			// A request for a player who does not exist: the stand-in's code and the game's error dialog.
			var log = RebootPathTests.CaptureLog(() => {
				WWWHelper.RequestFriendRequest(999999999).Subscribe(_ => Assert.Fail("sent"));
				Assert.True(EngineLoop.RunUntil(() => server.Answered.Contains("friend/request 10002"), 1200));
				EngineLoop.RunUntil(() => false, 30);
			});
			Assert.Contains("Prefabs/Dialog/CommonDialog", log);
		}
	}

	[Fact]
	public void TheRescueLogListsWhoRescuedThePlayerAndARowSendsARequest()
	{
		using (var server = GameServerTitleTests.BootToHome()) {
			// FriendRescueLogViewController.OnActivated: the friend list, then the log.
			OpenFriendScreen(new MenuManager());
			LogResult log = null;
			Assert.Null(GameServerTitleTests.Run(WWWHelper.RequestFriendLog(), res => log = res));
			Assert.Equal(new[] { "Stranger", "Friend" }, log.wasRescueLogs.Select(l => l.playerName));
			Assert.Equal(new byte[] { 0, 1 }, log.wasRescueLogs.Select(l => l.isFriend));
			Assert.Equal(new DateTime(2026, 1, 3, 18, 30, 0), log.wasRescueLogs[0].logAt);
			Assert.Single(log.rescueLogs);

			// Friends are under the limit, so a row's request goes out.
			Assert.True(Friends.friends.Count < Friends.friendMax);
			RequestResult sent = null;
			Assert.Null(GameServerTitleTests.Run(WWWHelper.RequestFriendRequest(log.wasRescueLogs[0].playerId), res => sent = res));
			Assert.Equal(1, sent.result);
			Assert.Equal("sent", (string)Other(server, 3001)["request"]);
		}
	}
}
