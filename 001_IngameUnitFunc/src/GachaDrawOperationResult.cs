/*
 * Server reply to a gacha draw: the units drawn, the stock and the gems left.
 */
using UnityEngine;

public class GachaDrawOperationResult : WWWModel
{
	public PlayerUnitBaseModel[]	units;
	public int						inStock;
	public int						afterGem;

	public GachaDrawOperationResult()
	{
	}
}
