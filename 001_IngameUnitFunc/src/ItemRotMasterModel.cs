/*
 * An item lot record with six item probability weights and their sum.
 */
using UnityEngine;

public class ItemRotMasterModel
{
	public int	rot_id;
	public int	item_1_prob;
	public int	item_2_prob;
	public int	item_3_prob;
	public int	item_4_prob;
	public int	item_5_prob;
	public int	item_6_prob;

	public ItemRotMasterModel()
	{
	}

	/// <summary>
	/// Sums the six weights; for example, 10, 20, 30, 0, 0 and 40 give 100.
	/// </summary>
	public int ItemProbTotal { get{
		return item_1_prob + item_2_prob + item_3_prob + item_4_prob + item_5_prob + item_6_prob;
	} }
}
