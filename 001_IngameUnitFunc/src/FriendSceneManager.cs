using System.Collections.Generic;
using FriendOperation;

/// <summary>
/// The friend lists of the last friend list request, kept on GameRuleManager for the friend
/// screens, plus the last search result.
/// </summary>
public class FriendSceneManager
{
	public List<FriendModel> friends;
	public List<FriendModel> requests;
	public List<RescueModel> rescues;
	public int friendMax;

	/// <summary>The player found by the last search.</summary>
	public FriendModel serarchResult;
	/// <summary>Nonzero when a friend request may be sent to serarchResult.</summary>
	public int canRequest;

	/// <summary>Empty lists, for a search made before any friend list was loaded.</summary>
	public FriendSceneManager()
	{
		friends = new List<FriendModel>();
		requests = new List<FriendModel>();
		rescues = new List<RescueModel>();
	}

	public FriendSceneManager(ListResult res)
	{
		friends = res.friends == null ? new List<FriendModel>() : new List<FriendModel>(res.friends);
		requests = res.requests == null ? new List<FriendModel>() : new List<FriendModel>(res.requests);
		rescues = res.rescues == null ? new List<RescueModel>() : new List<RescueModel>(res.rescues);
		friendMax = res.friendMax;
	}
}
