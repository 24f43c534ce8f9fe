/*
 * A gacha stock entry: its id, a short count and a first flag.
 */
using UnityEngine;

public class GachaDrawStockModel{
	public int		id;
	public short	num;
	public bool		first;

	public GachaDrawStockModel()
	{
	}
}
