/*
 * Holds a supportId per playerId with a callAt DateTime that reads DateTime.MinValue until set;
 * copying delegates through virtual ImportFromBase to ObjectHelper.ShallowCopyFields.
 */
using System;

public class PlayerSupportCooltimeBaseModel {
	public int playerId ;
	public int supportId ;
	public DateTime callAt ;


	public PlayerSupportCooltimeBaseModel() {
	}

	public PlayerSupportCooltimeBaseModel (PlayerSupportCooltimeBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(PlayerSupportCooltimeBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
