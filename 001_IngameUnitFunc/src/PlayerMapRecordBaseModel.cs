/*
 * Holds a long map id with play counts, a stateId and three ranking slots; each slot repeats the
 * same layout of player id, score and update DateTime, so changes to one slot usually apply to all
 * three.
 */
using System;

public class PlayerMapRecordBaseModel {
	public long id ;
	public int playCount ;
	public int playTotal ;
	public int stateId ;
	public int rank1PlayerId ;
	public int rank1Score ;
	public DateTime rank1UpdatedAt ;
	public int rank2PlayerId ;
	public int rank2Score ;
	public DateTime rank2UpdatedAt ;
	public int rank3PlayerId ;
	public int rank3Score ;
	public DateTime rank3UpdatedAt ;


	public PlayerMapRecordBaseModel() {
	}

	public PlayerMapRecordBaseModel (PlayerMapRecordBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(PlayerMapRecordBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
