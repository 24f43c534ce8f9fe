/*
 * Holds a storyId with a playedCount and an updatedAt DateTime; the copy constructor delegates
 * through virtual ImportFromBase to ObjectHelper.ShallowCopyFields.
 */
using System;

public class PlayerTheaterStoryBaseModel {
	public int storyId ;
	public int playedCount ;
	public DateTime updatedAt ;


	public PlayerTheaterStoryBaseModel() {
	}

	public PlayerTheaterStoryBaseModel (PlayerTheaterStoryBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(PlayerTheaterStoryBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
