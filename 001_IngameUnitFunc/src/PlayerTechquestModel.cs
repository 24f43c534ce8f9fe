/*
 * Player techquest row that only forwards construction to its base.
 */
using UnityEngine;

public class PlayerTechquestModel :
    PlayerTechquestBaseModel
{
	public PlayerTechquestModel() 
	{
    }
	
	public PlayerTechquestModel(PlayerTechquestBaseModel baseModel) : base(baseModel)
	{
	}
}
