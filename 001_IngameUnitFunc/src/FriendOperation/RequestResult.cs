/*
 * Server reply to a friend request; result holds one of the five codes 1–5 declared here.
 */
using UnityEngine;


namespace FriendOperation{
	public class RequestResult : WWWModel
	{
		public const int	RequestOk		= 1;
		public const int	RequestOver		= 2;
		public const int	RequestFriend	= 3;
		public const int	RequestConsent	= 4;
		public const int	RequestOverlap	= 5;

		public int			result;

		public RequestResult()
		{
		}
	}
}
