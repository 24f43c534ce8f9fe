/*
 * AI judge-flow chip record; both constructors only pass through to the base.
 */
using UnityEngine;

public class UnitAiJudgeFlowChipMasterModel : UnitAiJudgeFlowChipMasterBaseModel
{
	public UnitAiJudgeFlowChipMasterModel()
		: base()
	{
	}
	
	public UnitAiJudgeFlowChipMasterModel( UnitAiJudgeFlowChipMasterBaseModel baseModel )
		: base( baseModel )
	{
	}
}
