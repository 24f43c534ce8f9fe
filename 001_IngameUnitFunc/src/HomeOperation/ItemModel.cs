/*
 * An item id with its total count.
 */
using UnityEngine;


namespace HomeOperation{
	public class ItemModel{
		public int		itemId;
		public int		getTotal;


		public ItemModel()
		{
		}
	}
}
