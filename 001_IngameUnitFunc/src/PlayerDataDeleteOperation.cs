/*
 * Calls playerDelete through SetupObject with null parameters and keeps the reply as a WWWModel;
 * isNeedSaveRequest is left at the base class value, and the retry dialog is YesNoOrAny.
 */
using LitJson;
using UnityEngine;

/// <summary>
/// Represents information of user data delete request.
/// </summary>
public class PlayerDataDeleteOperation : WWWOperation
{
	private WWWModel result;

	#region implement WWWOperation
	public void Setup()
	{
		retryDialogType = Types.RetryDialogType.YesNoOrAny;
		SetupObject(urlGenerator("playerDelete"), null);
	}
	
	public override object GetResult()
	{
		return result;
	}
	
	public override WWWModel ParseResult(string json)
	{
		result = JsonMapper.ToObject<WWWModel>(json);
		return result;
	}
	#endregion // implement WWWOperation
}
