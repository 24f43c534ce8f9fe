/*
 * Server reply listing friends, pending requests and rescue requests, along with the friend count
 * and the limit.
 */
using UnityEngine;


namespace FriendOperation{
	public class ListResult : WWWModel
	{
		public int				friendCount;
		public int				friendMax;
		public FriendModel[]	friends;
		public FriendModel[]	requests;
		public RescueModel[]	rescues;

		public ListResult()
		{
		}
	}
}
