/*
 * AI action-flow chip record. WaitGetter hands RandomWrapper each chip's weight, so a fork can
 * pick among its chips by weighted chance.
 */
using UnityEngine;

public class UnitAiActFlowChipMasterModel : UnitAiActFlowChipMasterBaseModel
{
	public static RandomWrapper.GetWeightFromListItem<UnitAiActFlowChipMasterModel> WaitGetter
	= (record, index) => { return record.weight; };
	
	public UnitAiActFlowChipMasterModel()
		: base()
	{
	}
	
	public UnitAiActFlowChipMasterModel( UnitAiActFlowChipMasterBaseModel baseModel )
		: base( baseModel )
	{
	}
}
