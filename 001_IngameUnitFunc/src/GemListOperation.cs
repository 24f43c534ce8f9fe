using LitJson;
using UnityEngine;

/// <summary>
/// Represents information of GemList request.
/// </summary>
public class GemListOperation : WWWOperation
{
	/// <summary>
	/// Response object of this operation.
	/// </summary>
	private GemListResult result;

	#region implement WWWOperation
	public void Setup()
	{
		// No form is passed, and neither isNeedSaveRequest nor retryDialogType is set, so both
		// keep the WWWOperation defaults.
		SetupPost(urlGenerator("purchase/list"), null);
	}
	
	public override object GetResult()
	{
		return result;
	}
	
	public override WWWModel ParseResult(string json)
	{
		result = JsonMapper.ToObject<GemListResult>(json);
		return result;
	}
	#endregion // implement WWWOperation
}
