/*
 * Server reply to a friend consent call; result is compared with ConsentOk or ConsentOver.
 */
using UnityEngine;


namespace FriendOperation{
	public class ConsentResult : WWWModel
	{
		public const int	ConsentOk		= 1;
		public const int	ConsentOver		= 2;

		public int			result;

		public ConsentResult()
		{
		}
	}
}
