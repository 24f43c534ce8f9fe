/*
 * Fetches all master data with a GET to master and no query, parsing the reply into
 * MasterAllResult.
 */
using LitJson;
using UnityEngine;

/// <summary>
/// Represents information of master database acquisition request.
/// </summary>
public class MasterAllOperation : WWWOperation
{
	private MasterAllResult result;

	#region implement WWWOperation
	public void Setup()
	{
		// A 90-second timeout with connectRetryCnt 0, against 30 seconds in MasterOperation.
		connectTimeoutSec = 90;
		connectRetryCnt = 0;
		isNeedSaveRequest = false;
		retryDialogType = Types.RetryDialogType.YesNoOrAny;
		SetupGet(urlGenerator("master"), string.Empty);
	}

	public override object GetResult()
	{
		return result;
	}

	public override WWWModel ParseResult(string json)
	{
		result = JsonMapper.ToObject<MasterAllResult>(json);
		return result;
	}
	#endregion // implement WWWOperation
}
