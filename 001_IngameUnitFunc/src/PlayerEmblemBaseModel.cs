/*
 * Holds an emblemId and stateId per playerId with a createdAt DateTime; the copy constructor
 * delegates through virtual ImportFromBase to ObjectHelper.ShallowCopyFields.
 */
using System;

public class PlayerEmblemBaseModel {
	public int playerId ;
	public int emblemId ;
	public int stateId ;
	public DateTime createdAt ;


	public PlayerEmblemBaseModel() {
	}

	public PlayerEmblemBaseModel (PlayerEmblemBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(PlayerEmblemBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
