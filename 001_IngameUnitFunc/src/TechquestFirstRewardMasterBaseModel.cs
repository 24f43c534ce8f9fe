/// <summary>
/// Holds a floor number with an itemId and itemCnt; copying goes through virtual ImportFromBase to
/// ObjectHelper.ShallowCopyFields.
/// </summary>
public class TechquestFirstRewardMasterBaseModel {
	public int floor ;
	public int itemId ;
	public int itemCnt ;


	public TechquestFirstRewardMasterBaseModel() {
	}

	public TechquestFirstRewardMasterBaseModel (TechquestFirstRewardMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(TechquestFirstRewardMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
