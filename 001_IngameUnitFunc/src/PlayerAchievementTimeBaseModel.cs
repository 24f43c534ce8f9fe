/*
 * Holds an achievementId and achievementCount per playerId with an achievementAt DateTime, which
 * reads DateTime.MinValue until set; copying goes through virtual ImportFromBase.
 */
using System;

public class PlayerAchievementTimeBaseModel {
	public int playerId ;
	public int achievementId ;
	public int achievementCount ;
	public DateTime achievementAt ;


	public PlayerAchievementTimeBaseModel() {
	}

	public PlayerAchievementTimeBaseModel (PlayerAchievementTimeBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(PlayerAchievementTimeBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
