/*
 * Holds the state of a quest run: ids for deck, techquest and sector, a startTime DateTime and
 * continuedCnt.
 */
using System;

public class PlayerQuestStateBaseModel {
	public int id ;
	public int deckId ;
	/// <summary>
	/// mapId is long here, matching the long PlayerMapBaseModel.id, while the other ids are int.
	/// </summary>
	public long mapId ;
	public int techquestId ;
	public int sectorId ;
	public DateTime startTime ;
	public int continuedCnt ;


	public PlayerQuestStateBaseModel() {
	}

	public PlayerQuestStateBaseModel (PlayerQuestStateBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(PlayerQuestStateBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
