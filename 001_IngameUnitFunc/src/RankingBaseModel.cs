/// <summary>
/// Holds an id and subId with rank and point ints and a long targetId; copying goes through virtual
/// ImportFromBase.
/// </summary>
public class RankingBaseModel {
	public int id ;
	public int subId ;
	public int rank ;
	public int point ;
	public long targetId ;


	public RankingBaseModel() {
	}

	public RankingBaseModel (RankingBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(RankingBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
