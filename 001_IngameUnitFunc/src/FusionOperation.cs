/*
 * Calls the fusion endpoint with baseUid, materialUid and slot as a keyed object, and parses the
 * reply into UnitFusionResultModel, which GetResult hands back after ParseResult. Setup keeps
 * copies of the three arguments in fields and, like EvolveOperation, sets isNeedSaveRequest.
 */
using LitJson;
using UnityEngine;

public class FusionOperation : WWWOperation
{
	private long baseUid;
	private long materialUid;
	private int slot;
	private UnitFusionResultModel result;
	
	#region implement WWWOperation
	public void Setup(long _baseUid, long _materialUid, int _slot)
	{
		isNeedSaveRequest = true;
		retryDialogType = Types.RetryDialogType.YesNoOrTitle;

		baseUid = _baseUid;
		materialUid = _materialUid;
		slot = _slot;

		var param = CreateSerializableObject();
		param["baseUid"] = baseUid;
		param["materialUid"] = materialUid;
		param["slot"] = slot;
		SetupObject(urlGenerator("fusion"), param);
	}

	public override object GetResult()
	{
		return result;
	}

	public override WWWModel ParseResult(string json)
	{
		result = JsonMapper.ToObject<UnitFusionResultModel>(json);
		return result;
	}
	#endregion // implement WWWOperation
}
