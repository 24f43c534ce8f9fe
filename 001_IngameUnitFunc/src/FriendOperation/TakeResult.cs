using UnityEngine;


namespace FriendOperation{
	/// <summary>
	/// Server reply to taking a rescue; result is TakeOk or one of three refusal codes.
	/// </summary>
	public class TakeResult : WWWModel
	{
		public const int	TakeOk			= 1;
		public const int	TakeOverMap		= 2;
		public const int	TakeOverCount	= 3;
		public const int	TakeOverlap		= 4;
		
		public int			result;

		public TakeResult()
		{
		}
	}
}
