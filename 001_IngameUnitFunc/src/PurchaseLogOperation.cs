/*
 * Requests the purchase log with null parameters through SetupObject and parses the reply into
 * PurchaseLogResultModel, which GetResult returns once ParseResult has stored it; before that,
 * GetResult yields null.
 */
using LitJson;
using UnityEngine;

/// <summary>
/// Represents information of purchase log request.
/// </summary>
public class PurchaseLogOperation : WWWOperation
{
	private PurchaseLogResultModel result;

	#region implement WWWOperation
	public void Setup()
	{
		isNeedSaveRequest = false;
		retryDialogType = Types.RetryDialogType.YesNoOrTitle;
		SetupObject(urlGenerator("purchase/log"), null);
	}

	public override object GetResult()
	{
		return result;
	}

	public override WWWModel ParseResult(string json)
	{
		result = JsonMapper.ToObject<PurchaseLogResultModel>(json);
		return result;
	}
	#endregion // implement WWWOperation
}
