/*
 * Holds an inheritId, an inheritCode string that is null by default and a createAt DateTime;
 * copying delegates through virtual ImportFromBase to ObjectHelper.ShallowCopyFields.
 */
using System;

public class PlayerDataInheritBaseModel {
	public int inheritId ;
	public string inheritCode ;
	public DateTime createAt ;


	public PlayerDataInheritBaseModel() {
	}

	public PlayerDataInheritBaseModel (PlayerDataInheritBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(PlayerDataInheritBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
