/*
 * Schedule master record for a technical quest; IsInRange checks a time against its startAt and
 * endAt through DateTimeHelper.
 */
using System;

/// <summary>
/// TechquestScheduleMasterクラス(読み込み元定義: quest/techquest_schedule_BZ3Y9Bzr_master.json)
/// </summary>
public class TechquestScheduleMasterModel : TechquestScheduleMasterBaseModel
{
	#region Constructor
	public TechquestScheduleMasterModel()
		: base()
	{
	}

	public TechquestScheduleMasterModel(TechquestScheduleMasterBaseModel baseModel)
		: base(baseModel)
	{
	}

	public bool IsInRange(DateTime time)
	{
		return DateTimeHelper.IsInRange(time, this.startAt, this.endAt);
	}
	#endregion
}
