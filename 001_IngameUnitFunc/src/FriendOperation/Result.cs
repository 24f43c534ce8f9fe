namespace FriendOperation
{
	/// <summary>
	/// Outcome of a friend request (RequestResult.result): the same codes as RequestResult's
	/// constants, named by what the player is told.
	/// </summary>
	public enum Result
	{
		RequestSuccess = RequestResult.RequestOk,
		FriendNum = RequestResult.RequestOver,
		Limit = RequestResult.RequestFriend,
		AlreadyUsed = RequestResult.RequestConsent,
		Duplicate = RequestResult.RequestOverlap,
	}
}
