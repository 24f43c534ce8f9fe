/*
 * Builds an AI action flow as an ordered list of forks for one actFlowId. Each fork is a run of
 * chips with the same sortOrder, taken from the UnitManager chip masters. A flow with no matching
 * chips gets a one-chip placeholder, so flows from Create or CreateEmpty always have a first fork
 * and chip for First and ActFlowId to read.
 */
using System.Collections.Generic;
using System.Linq;

public class UnitAiActFlowMasterModel
{
	public UnitAiActFlowForkMasterModel[] actFlowForks;
	public UnitAiActFlowMasterModel() : base()
	{
	}
	
	public UnitAiActFlowForkMasterModel First
	{
		get
		{
			return this.actFlowForks[0];
		}
	}
	public int ActFlowId
	{
		get
		{
			// Every chip in a built flow shares the same actFlowId, so the first chip's value
			// stands for the whole flow.
			return this.First.First.actFlowId;
		}
	}


	public static UnitAiActFlowMasterModel CreateEmpty( int flowId )
	{
		var flowModel = new UnitAiActFlowMasterModel();

		flowModel.actFlowForks = new UnitAiActFlowForkMasterModel[]
		{
			new UnitAiActFlowForkMasterModel()
			{
				flowChips = new UnitAiActFlowChipMasterModel[]
				{
					new UnitAiActFlowChipMasterModel()
					{
						actFlowId = flowId,
						sortOrder = 1,
						weight = 1,
						funcId = 0,
					},
				},
			}
		};

		return flowModel;
	}

	public static UnitAiActFlowMasterModel Create( int actFlowId )
	{
		var forkModelList = new List<UnitAiActFlowForkMasterModel>();
		
		var flowChipModelList = new List<UnitAiActFlowChipMasterModel>();
		
		var lastSortOrder = -1;
		
		foreach( var flowChipModel in SingletonMonoBehaviour<UnitManager>.Instance.UnitAiActFlowChipMasters.Values )
		{
			if( flowChipModel.actFlowId != actFlowId )
			{
				continue;
			}

			// Grouping follows the order in which the Values collection yields chips, and -1 means
			// no group has started yet. A new fork starts whenever sortOrder changes: sortOrders
			// 1, 1, 2 give forks [c1, c2] and [c3], while 1, 2, 1 give three forks.
			if( lastSortOrder != flowChipModel.sortOrder )
			{
				if( lastSortOrder != -1 )
				{
					var update = new UnitAiActFlowForkMasterModel();
					update.flowChips = flowChipModelList.ToArray();
					forkModelList.Add( update );
				}
				
				lastSortOrder = flowChipModel.sortOrder;
				// ToArray has already copied the chips, so clearing the list does not touch the
				// stored fork.
				flowChipModelList.Clear();
			}
			
			flowChipModelList.Add( flowChipModel );
		}
		
		if( lastSortOrder != -1 )
		{
			var update = new UnitAiActFlowForkMasterModel();
			update.flowChips = flowChipModelList.ToArray();
			forkModelList.Add( update );
		}
		
		if( forkModelList.IsNullOrEmpty() == true )
		{
			return UnitAiActFlowMasterModel.CreateEmpty( actFlowId );
		}
		
		var model = new UnitAiActFlowMasterModel();
		model.actFlowForks = forkModelList.ToArray();
		
		return model;
	}
}
