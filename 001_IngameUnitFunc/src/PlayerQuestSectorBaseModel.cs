/// <summary>
/// Four ints, id, mapId, sectorId and state; the copy constructor runs virtual ImportFromBase,
/// which passes both objects to ObjectHelper.ShallowCopyFields.
/// </summary>
public class PlayerQuestSectorBaseModel {
	public int id ;
	public int mapId ;
	public int sectorId ;
	public int state ;


	public PlayerQuestSectorBaseModel() {
	}

	public PlayerQuestSectorBaseModel (PlayerQuestSectorBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(PlayerQuestSectorBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
