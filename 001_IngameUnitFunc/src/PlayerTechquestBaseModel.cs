/*
 * Tracks one techquestId per playerId: playCount, the last score and floor with their DateTime,
 * and separate high score and high floor values, each with its own DateTime; copying goes through
 * ImportFromBase.
 */
using System;

public class PlayerTechquestBaseModel {
	public int playerId ;
	public int techquestId ;
	public int playCount ;
	public int lastScore ;
	public int lastFloor ;
	public DateTime lastResultUpdatedAt ;
	public int highScore ;
	public DateTime highScoreUpdatedAt ;
	public int highFloor ;
	public DateTime highFloorUpdatedAt ;


	public PlayerTechquestBaseModel() {
	}

	public PlayerTechquestBaseModel (PlayerTechquestBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(PlayerTechquestBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
