/*
 * Requests one master data type by appending its number to the path, so masterDataType 3 gives
 * master/3. It sends an empty keyed object and parses the reply into the same MasterAllResult as
 * the full fetch.
 */
using LitJson;
using UnityEngine;

/// <summary>
/// マスターDB取得処理.
/// </summary>
public class MasterOperation : WWWOperation
{
	private MasterAllResult result;

	#region implement WWWOperation
	public void Setup(int masterDataType)
	{
		connectTimeoutSec = 30;
		connectRetryCnt = 0;
		isNeedSaveRequest = false;
		retryDialogType = Types.RetryDialogType.YesNoOrAny;
		var param = CreateSerializableObject();
		SetupObject(urlGenerator("master/" + masterDataType), param);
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
