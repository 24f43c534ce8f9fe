/// <summary>
/// Holds an id, itemId, count and weight as ints; the copy constructor delegates through virtual
/// ImportFromBase to ObjectHelper.ShallowCopyFields.
/// </summary>
public class TechquestTreasureMasterBaseModel {
	public int id ;
	public int itemId ;
	public int count ;
	public int weight ;


	public TechquestTreasureMasterBaseModel() {
	}

	public TechquestTreasureMasterBaseModel (TechquestTreasureMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(TechquestTreasureMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
