/*
 * Friend entry sent by the server. LoginTimeSpan gives the time since lastLogin.
 */
using System;

using UnityEngine;


namespace FriendOperation{
	public class FriendModel
	{
		public int			playerId;
		public string		playerName;
		public int			playerLevel;
		public int			leaderId;
		public int			leaderLevel;
		public int			leaderFusion;
		public int			emblemId;
		public byte			isLockEmblem;
		public DateTime		lastLogin;
		public byte			isMark;
		
		public FriendModel()
		{
		}

		/// <summary>
		/// NowJst minus lastLogin. For example, a login three hours ago gives 03:00:00; a lastLogin
		/// later than now gives a negative span.
		/// </summary>
		public TimeSpan LoginTimeSpan
		{
			get
			{
				var ret = DateTimeManager.Instance.NowJst - lastLogin;
				return ret;
			}
		}
	}
}
