/// <summary>
/// Holds playerId, deckId, rescue and four long slots unit0 to unit3, typed long like
/// PlayerUnitBaseModel.id; copying runs through virtual ImportFromBase.
/// </summary>
public class PlayerDeckBaseModel {
	public int playerId ;
	public int deckId ;
	public int rescue ;
	public long unit0 ;
	public long unit1 ;
	public long unit2 ;
	public long unit3 ;


	public PlayerDeckBaseModel() {
	}

	public PlayerDeckBaseModel (PlayerDeckBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(PlayerDeckBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
