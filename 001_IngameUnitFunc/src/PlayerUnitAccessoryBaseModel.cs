/// <summary>
/// Holds an accessory entry: id, playerId, accessoryId, accessoryType, lv, stateValue and
/// accessoryCount; copying runs through virtual ImportFromBase to ObjectHelper.ShallowCopyFields.
/// </summary>
public class PlayerUnitAccessoryBaseModel {
	public int id ;
	public int playerId ;
	public int accessoryId ;
	public int accessoryType ;
	public int lv ;
	public int stateValue ;
	public int accessoryCount ;


	public PlayerUnitAccessoryBaseModel() {
	}

	public PlayerUnitAccessoryBaseModel (PlayerUnitAccessoryBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(PlayerUnitAccessoryBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
