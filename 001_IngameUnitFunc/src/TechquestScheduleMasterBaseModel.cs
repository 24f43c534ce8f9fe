/*
 * Holds a schedule id with deckRuleId, supportId and ruleTitle and ruleBody strings; copying goes
 * through ImportFromBase.
 */
using System;

public class TechquestScheduleMasterBaseModel {
	public int id ;
	public int deckRuleId ;
	public int supportId ;
	public string ruleTitle ;
	public string ruleBody ;
	/// <summary>
	/// Both bounds are nullable, so either may be null rather than a date.
	/// </summary>
	public DateTime? startAt ;
	public DateTime? endAt ;


	public TechquestScheduleMasterBaseModel() {
	}

	public TechquestScheduleMasterBaseModel (TechquestScheduleMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(TechquestScheduleMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
