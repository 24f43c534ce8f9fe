/*
 * Holds two inherit requests: PlayerInheritIssueOperation calls inherit/issue with null parameters
 * and reads PlayerInheritIssueResultModel, and PlayerInheritOperation sends an id and a code as
 * iid and icode to inherit/inherit and reads a plain WWWModel.
 */
using LitJson;
using UnityEngine;

public class PlayerInheritIssueOperation : WWWOperation
{
	private PlayerInheritIssueResultModel result;
	
	#region implement WWWOperation
	public void Setup()
	{
		retryDialogType = Types.RetryDialogType.YesNoOrAny;
		SetupObject(urlGenerator("inherit/issue"), null);
	}
	
	public override object GetResult()
	{
		return result;
	}
	
	public override WWWModel ParseResult(string json)
	{
		result = JsonMapper.ToObject<PlayerInheritIssueResultModel>(json);
		return result;
	}
	#endregion // implement WWWOperation
}

public class PlayerInheritOperation : WWWOperation
{
	private WWWModel result;
	
	#region implement WWWOperation
	public void Setup(int inheritId, string inheritCode)
	{
		// As in the issue request, isNeedSaveRequest is not set here, so it keeps the base class
		// value.
		retryDialogType = Types.RetryDialogType.YesNoOrAny;

		var param = CreateSerializableObject();
		param["iid"] = inheritId;
		param["icode"] = inheritCode;
		SetupObject(urlGenerator("inherit/inherit"), param);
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
