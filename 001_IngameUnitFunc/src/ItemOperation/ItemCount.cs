/*
 * An item id with its count, and ItemResult, which holds an array of them.
 */
using UnityEngine;


namespace ItemOperation{
	public class ItemCount{
		public int	id;
		public int	count;
		
		public ItemCount()
		{
		}
	}

	public class ItemResult{
		public ItemCount[]	items;
		
		public ItemResult()
		{
		}
	}
}
