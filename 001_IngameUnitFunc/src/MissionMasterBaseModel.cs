/// <summary>
/// Holds a mission id with questType, questSectorId, repeatType and repeatValue, a missionTypeId,
/// cond1 and cond2, and a reward item id with its count; copying runs through virtual
/// ImportFromBase.
/// </summary>
public class MissionMasterBaseModel {
	public int id ;
	public int questType ;
	public int questSectorId ;
	public int repeatType ;
	public int repeatValue ;
	public int missionTypeId ;
	public int cond1 ;
	public int cond2 ;
	public int rewardItemId ;
	public int rewardItemNum ;


	public MissionMasterBaseModel() {
	}

	public MissionMasterBaseModel (MissionMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(MissionMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
