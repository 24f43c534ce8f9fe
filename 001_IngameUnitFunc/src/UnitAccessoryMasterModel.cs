/*
 * Accessory master record; both constructors only pass through to the base.
 */
using UnityEngine;

public class UnitAccessoryMasterModel : UnitAccessoryMasterBaseModel
{
	public UnitAccessoryMasterModel()
		: base()
	{
	}
	
	public UnitAccessoryMasterModel( UnitAccessoryMasterBaseModel baseModel )
		: base( baseModel )
	{
	}
}
