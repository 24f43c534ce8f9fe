/*
 * Game-side damage shake master record with parsed damage weights.
 */
using UnityEngine;

public class IngameDamageShakeMasterModel : IngameDamageShakeMasterBaseModel 
{
	public int[] DamageWeights;

	public IngameDamageShakeMasterModel()
	{
	}

	public IngameDamageShakeMasterModel(IngameDamageShakeMasterBaseModel baseModel)
		: base(baseModel)
	{
		// Parses damageWeights, falling back to { 1 } when parsing fails. The parameterless
		// constructor leaves DamageWeights null.
		DamageWeights = baseModel.damageWeights.GetIntArrayOr(new int[] { 1 });
	}
}
