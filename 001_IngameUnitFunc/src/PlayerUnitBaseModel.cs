/// <summary>
/// Holds a long id with playerId, unitId, level and exp, int-typed isInstock and isFavorite, and
/// eight numbered fusion slots; the copy constructor defers to virtual ImportFromBase and
/// ObjectHelper.ShallowCopyFields.
/// </summary>
public class PlayerUnitBaseModel {
	public long id ;
	public int playerId ;
	public int unitId ;
	public int level ;
	public int exp ;
	public int isInstock ;
	public int fusionSlot1 ;
	public int fusionSlot2 ;
	public int fusionSlot3 ;
	public int fusionSlot4 ;
	public int fusionSlot5 ;
	public int fusionSlot6 ;
	public int fusionSlot7 ;
	public int fusionSlot8 ;
	public int isFavorite ;


	public PlayerUnitBaseModel() {
	}

	public PlayerUnitBaseModel (PlayerUnitBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(PlayerUnitBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
