/*
 * A rescue request from another player's deck, open until limit. IsLimit and LimitTimeSpan both
 * compare limit with NowJst.
 */
using System;

using UnityEngine;


namespace FriendOperation{
	public class RescueModel
	{
		public int			playerId;
		public int			deckId;
		public string		playerName;
		public int			playerLevel;
		public int			leaderId;
		public int			blockId;
		public DateTime		limit;
	
		public RescueModel()
		{
		}
	
		/// <summary>
		/// Becomes true at the moment now equals limit, not only after it.
		/// </summary>
		public bool IsLimit
		{
			get {
				var now = DateTimeManager.Instance.NowJst;
				if(now >= limit){
					return true;
				}
				return false;
			}
		}
		
		/// <summary>
		/// limit minus NowJst; it turns negative once IsLimit is true.
		/// </summary>
		public TimeSpan LimitTimeSpan
		{
			get
			{
				var ret = limit - DateTimeManager.Instance.NowJst;
				return ret;
			}
		}
	}
}
