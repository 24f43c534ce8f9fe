/// <summary>
/// A typeId, five rank ints from rankE to rankA and a rareTreasure int, all zero until assigned;
/// copying defers to virtual ImportFromBase and ObjectHelper.ShallowCopyFields.
/// </summary>
public class MapTreasureTypeMasterBaseModel {
	public int typeId ;
	public int rankE ;
	public int rankD ;
	public int rankC ;
	public int rankB ;
	public int rankA ;
	public int rareTreasure ;


	public MapTreasureTypeMasterBaseModel() {
	}

	public MapTreasureTypeMasterBaseModel (MapTreasureTypeMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(MapTreasureTypeMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
