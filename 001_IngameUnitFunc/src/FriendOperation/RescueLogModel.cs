/*
 * One entry of a rescue log.
 */
using System;

using UnityEngine;


namespace FriendOperation{
	public class RescueLogModel
	{
		public int			playerId;
		public string		playerName;
		public int			playerLevel;
		public int			leaderId;
		public int			emblemId;
		public byte			isLockEmblem;
		public DateTime		logAt;
		public byte			isFriend;
		public int			blockId;
		
		public RescueLogModel()
		{
		}

		/// <summary>
		/// Despite its name, it measures from logAt, the log time, to NowJst, not from a login.
		/// </summary>
		public TimeSpan LoginTimeSpan
		{
			get {
				var ret = DateTimeManager.Instance.NowJst - logAt;
				return ret;
			}
		}
	}
}
