/*
 * Asks gacha/lineup about one gacha id, sending gid in a plain Dictionary, and keeps the
 * GachaLineupOperationResult from ParseResult for GetResult. Unlike the draw request, it leaves
 * isNeedSaveRequest off.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// ガチャラインナップ情報取得WWWOperation.
/// </summary>
public class GachaLineupOperation : WWWOperation
{
	private GachaLineupOperationResult result;

	#region implement WWWOperation
	public void Setup(int gid)
	{
		isNeedSaveRequest = false;
		retryDialogType = Types.RetryDialogType.YesNoOrTitle;

		var param = new Dictionary<string,object>();
		param.Add("gid", gid);
		SetupObject( urlGenerator("gacha/lineup"), param);
	}

	public override object GetResult()
	{
		return result;
	}
	
	public override WWWModel ParseResult(string json)
	{
		result = JsonMapper.ToObject<GachaLineupOperationResult>(json);
		return result;
	}
	#endregion // implement WWWOperation
}
