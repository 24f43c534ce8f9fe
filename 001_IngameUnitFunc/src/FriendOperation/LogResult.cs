/*
 * Server reply holding two rescue logs: rescueLogs and wasRescueLogs.
 */
using UnityEngine;


namespace FriendOperation{
	public class LogResult : WWWModel
	{
		public RescueLogModel[]	rescueLogs;
		public RescueLogModel[]	wasRescueLogs;

		public LogResult()
		{
		}
	}
}
