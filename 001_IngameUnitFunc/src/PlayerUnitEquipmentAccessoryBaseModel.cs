/// <summary>
/// Links a playerUnitId and accessoryId under a playerId with an equipmentCount; the copy
/// constructor passes both objects to ObjectHelper.ShallowCopyFields via virtual ImportFromBase.
/// </summary>
public class PlayerUnitEquipmentAccessoryBaseModel {
	public int playerId ;
	public int playerUnitId ;
	public int accessoryId ;
	public int equipmentCount ;


	public PlayerUnitEquipmentAccessoryBaseModel() {
	}

	public PlayerUnitEquipmentAccessoryBaseModel (PlayerUnitEquipmentAccessoryBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(PlayerUnitEquipmentAccessoryBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
