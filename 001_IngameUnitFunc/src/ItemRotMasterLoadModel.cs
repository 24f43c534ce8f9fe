/*
 * Loaded container holding the array of item lot records.
 */
using UnityEngine;

public class ItemRotMasterLoadModel
{
	public ItemRotMasterModel[]	rots;

	public ItemRotMasterLoadModel()
	{
	}
}
