/*
 * Calls gacha/draw with gid and gnum, built in a plain Dictionary rather than through
 * CreateSerializableObject, and parses the reply into GachaDrawOperationResult. It sets
 * isNeedSaveRequest and uses the YesNoOrTitleOrAny retry dialog.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// ガチャ抽選WWWOperation.
/// </summary>
public class GachaDrawOperation : WWWOperation
{
	private GachaDrawOperationResult result;

	#region implement WWWOperation
	public void Setup(int gid ,int gnum )
	{
		isNeedSaveRequest = true;
		retryDialogType = Types.RetryDialogType.YesNoOrTitleOrAny;

		var param = new Dictionary<string,object>();
		param.Add("gid", gid);
		param.Add("gnum", gnum);
		SetupObject( urlGenerator("gacha/draw"), param);
	}
	
	public override object GetResult()
	{
		return result;
	}
	
	public override WWWModel ParseResult(string json)
	{
		result = JsonMapper.ToObject<GachaDrawOperationResult>(json);
		return result;
	}
	#endregion // implement WWWOperation
}
