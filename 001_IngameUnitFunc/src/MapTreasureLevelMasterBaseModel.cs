/// <summary>
/// Pairs a version and level with a count and five rank fields, rankE through rankA, all ints
/// defaulting to zero; ImportFromBase passes both objects to ObjectHelper.ShallowCopyFields.
/// </summary>
public class MapTreasureLevelMasterBaseModel {
	public int version ;
	public int level ;
	public int count ;
	public int rankE ;
	public int rankD ;
	public int rankC ;
	public int rankB ;
	public int rankA ;


	public MapTreasureLevelMasterBaseModel() {
	}

	public MapTreasureLevelMasterBaseModel (MapTreasureLevelMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(MapTreasureLevelMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
