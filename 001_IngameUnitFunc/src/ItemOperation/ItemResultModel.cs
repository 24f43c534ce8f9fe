/*
 * Server reply carrying item id and count pairs.
 */
using UnityEngine;


namespace ItemOperation{
	public class ItemResultModel : WWWModel{
		public ItemCount[]	items;

		public ItemResultModel()
		{
		}
	}
}
