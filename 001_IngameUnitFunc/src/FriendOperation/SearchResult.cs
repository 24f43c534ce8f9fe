/*
 * Server reply to a friend search; result is SearchOk or SearchNotFound.
 */
using UnityEngine;


namespace FriendOperation{
	public class SearchResult : WWWModel
	{
		public const int	SearchOk		= 1;
		public const int	SearchNotFound	= 2;

		public int			result;
		
		//result==1の場合は下記情報
		public FriendModel	target;
		public int			canRequest;

		public SearchResult()
		{
		}
	}
}
