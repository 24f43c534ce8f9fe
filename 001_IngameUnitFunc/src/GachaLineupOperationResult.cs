/*
 * Server reply listing the gacha lineup, grouped by rarity.
 */
using UnityEngine;

public class GachaLineupOperationResult : WWWModel
{
	/// <summary>
	/// Holds one rarity's percent and the unit ids that can be drawn at that rarity.
	/// </summary>
	public class RarityLineup{
		public int		rarity;
		public int		percent;
		public int[]	units;
		
		
		public RarityLineup()
		{
		}
	}
	
	public RarityLineup[]		lineups;

	
	public GachaLineupOperationResult()
	{
	}
}
