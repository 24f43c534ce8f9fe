/*
 * A message entry with the item and amount attached to it.
 */
using UnityEngine;


namespace HomeOperation{
	public class MessageModel{
		public int		id;
		public string	message;
		public long		messageAt;
		public int		itemId;
		public int		itemNum;
		
		
		public MessageModel()
		{
		}
	}
}
