/*
 * Holds an actionCount for one actionType and playerId, four conditionValue ints and an updateAt
 * DateTime that stays DateTime.MinValue unless assigned; ImportFromBase hands both objects to
 * ObjectHelper.ShallowCopyFields.
 */
using System;

public class PlayerActionCountBaseModel {
	public int playerId ;
	public int actionType ;
	public int actionCount ;
	public int conditionValue1 ;
	public int conditionValue2 ;
	public int conditionValue3 ;
	public int conditionValue4 ;
	public DateTime updateAt ;


	public PlayerActionCountBaseModel() {
	}

	public PlayerActionCountBaseModel (PlayerActionCountBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(PlayerActionCountBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
