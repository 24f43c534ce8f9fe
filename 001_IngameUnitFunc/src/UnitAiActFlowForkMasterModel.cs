/// <summary>
/// Group of action-flow chips sharing one sortOrder. GetByRandom picks one chip by weight and falls
/// back to the first chip when the random pick returns null.
/// </summary>
public class UnitAiActFlowForkMasterModel
{
	public UnitAiActFlowChipMasterModel[] flowChips;
	public UnitAiActFlowForkMasterModel() : base()
	{
	}
	
	public UnitAiActFlowChipMasterModel First
	{
		get
		{
			return this.flowChips[0];
		}
	}
	public UnitAiActFlowChipMasterModel GetByRandom(RandomWrapper rnd)
	{
		var flowChip = rnd.GetRandomItem(this.flowChips,
		                               UnitAiActFlowChipMasterModel.WaitGetter );

		//行動先がNULLにならないように
		if( flowChip == null )
		{
			return this.First;
		}

		return flowChip;
	}
}
