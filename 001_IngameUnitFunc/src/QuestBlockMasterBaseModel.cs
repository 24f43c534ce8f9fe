/*
 * Holds a quest block's id, areaId, sectorId and name, an openWeek string, int-typed isRescue and
 * isContinue, playCount, resetDaily and supportId.
 */
using System;

public class QuestBlockMasterBaseModel {
	public int id ;
	public int areaId ;
	public int sectorId ;
	public string name ;
	/// <summary>
	/// Both bounds are nullable, so either can be null rather than a date.
	/// </summary>
	public DateTime? startAt ;
	public DateTime? endAt ;
	public string openWeek ;
	public int isRescue ;
	public int isContinue ;
	public int playCount ;
	public int resetDaily ;
	public int supportId ;


	public QuestBlockMasterBaseModel() {
	}

	public QuestBlockMasterBaseModel (QuestBlockMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(QuestBlockMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
