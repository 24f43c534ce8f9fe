/*
 * Posts the uid from WWWHelper.GetUid as the only form field to quest/list. It parses the reply
 * into QuestList.ListOperationResult through the fully qualified LitJson.JsonMapper, since only
 * UnityEngine is imported.
 */
using UnityEngine;

/// <summary>
/// Represents information of QuestList request.
/// </summary>
public class QuestListOperation : WWWOperation
{
	private QuestList.ListOperationResult result;

	#region implement WWWOperation
	public void Setup()
	{
		isNeedSaveRequest = false;
		retryDialogType = Types.RetryDialogType.YesNoOrTitle;

		var param = new UnityEngine.WWWForm();
		param.AddField("uid", WWWHelper.GetUid());
		SetupPost(urlGenerator("quest/list"), param);
	}

	public override object GetResult()
	{
		return result;
	}

	public override WWWModel ParseResult(string json)
	{
		result = LitJson.JsonMapper.ToObject<QuestList.ListOperationResult>(json);
		return result;
	}
	#endregion // implement WWWOperation
}
