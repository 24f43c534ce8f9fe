/// <summary>
/// Holds an id and patternId with an itemId, count, weight, an int-typed isBase and five rank
/// fields rankE to rankA; the copy constructor runs virtual ImportFromBase, which defers to
/// ObjectHelper.ShallowCopyFields.
/// </summary>
public class MapTreasureMasterBaseModel {
	public int id ;
	public int isBase ;
	public int patternId ;
	public int itemId ;
	public int count ;
	public int weight ;
	public int rankE ;
	public int rankD ;
	public int rankC ;
	public int rankB ;
	public int rankA ;


	public MapTreasureMasterBaseModel() {
	}

	public MapTreasureMasterBaseModel (MapTreasureMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(MapTreasureMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
