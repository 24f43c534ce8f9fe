/*
 * Result model for a fusion request, carrying the coin amount.
 */
using UnityEngine;

public class UnitFusionResultModel : WWWModel
{
	public int coin;
}
