/*
 * Holds a missionId and int state per playerId with a startAt DateTime; copying goes through
 * virtual ImportFromBase to ObjectHelper.ShallowCopyFields.
 */
using System;

public class PlayerMissionBaseModel {
	public int playerId ;
	public int missionId ;
	public int state ;
	public DateTime startAt ;


	public PlayerMissionBaseModel() {
	}

	public PlayerMissionBaseModel (PlayerMissionBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(PlayerMissionBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
