/*
 * Holds an id and blockId with a playCountRemain int and a playedAt DateTime; the copy constructor
 * defers to virtual ImportFromBase and ObjectHelper.ShallowCopyFields.
 */
using System;

public class PlayerQuestBlockBaseModel {
	public int id ;
	public int blockId ;
	public int playCountRemain ;
	public DateTime playedAt ;


	public PlayerQuestBlockBaseModel() {
	}

	public PlayerQuestBlockBaseModel (PlayerQuestBlockBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(PlayerQuestBlockBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
