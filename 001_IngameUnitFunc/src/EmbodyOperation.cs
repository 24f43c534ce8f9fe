/*
 * Posts a long array of uids to the embody endpoint as one form field, built by MkString with a
 * comma separator, and stores the reply as a plain WWWModel for GetResult.
 */
using LitJson;
using UnityEngine;

public class EmbodyOperation : WWWOperation
{
	private WWWModel result;
	
	#region implement WWWOperation
	public void Setup(long[] uids)
	{
		isNeedSaveRequest = false;
		retryDialogType = Types.RetryDialogType.YesNoOrTitle;

		var param = new WWWForm();
		param.AddField("uids", uids.MkString(","));
		SetupPost(urlGenerator("embody"), param);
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
