/*
 * Game-side gacha parameter master record with a schedule check against NowJst.
 */
using System;

using UnityEngine;


public class GachaParamMasterModel : GachaParamMasterBaseModel
{
	public GachaParamMasterModel()
	{
	}

	public GachaParamMasterModel(GachaParamMasterBaseModel baseModel)
		: base(baseModel)
	{
	}


	/// <summary>
	/// With no startAt it is always in schedule, and endAt is ignored. Otherwise startAt &lt;= now
	/// &lt; endAt must hold, and a missing endAt leaves the end open.
	/// </summary>
	public bool InSchedule
	{
		get {
			DateTime now = DateTimeManager.Instance.NowJst;

			if(!startAt.HasValue || (startAt.Value <= now && (!endAt.HasValue || now < endAt.Value))){
				return true;
			}
			return false;
		}
	}
}
