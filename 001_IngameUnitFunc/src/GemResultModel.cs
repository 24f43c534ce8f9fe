/*
 * Server reply carrying the player's gem amount.
 */
using UnityEngine;

public class GemResultModel : WWWModel{
	public int		gem;

	
	public GemResultModel()
	{
	}
}
