/*
 * Holds a ranking's id, title, unitName and keyName strings, viewLimit, dataType, periodType,
 * score item and unit fields, and an int-typed needToggle; copies go through ImportFromBase.
 */
using System;

public class RankingMasterBaseModel {
	public int id ;
	public string title ;
	public string unitName ;
	public string keyName ;
	public int viewLimit ;
	public int dataType ;
	public int periodType ;
	/// <summary>
	/// Nullable, so borderTime may be null instead of a date.
	/// </summary>
	public DateTime? borderTime ;
	public int scoreItem ;
	public int scoreUnit ;
	public int scoreUnitEmblem ;
	public int needToggle ;


	public RankingMasterBaseModel() {
	}

	public RankingMasterBaseModel (RankingMasterBaseModel model) {
		ImportFromBase(model);
	}

	public virtual void ImportFromBase(RankingMasterBaseModel model){
		ObjectHelper.ShallowCopyFields(this,model);
	}
}
