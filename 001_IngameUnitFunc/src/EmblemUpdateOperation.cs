/*
 * Sends an emblem id and an isLockEmblem byte to player/emblem/update as a keyed object, and keeps
 * the reply parsed as a plain WWWModel, which GetResult returns once ParseResult has run and null
 * before that.
 */
using LitJson;
using UnityEngine;

public class EmblemUpdateOperation : WWWOperation
{
	private WWWModel result;

	public void Setup(int emblemId, byte isLockEmblem)
	{
		isNeedSaveRequest = false;
		retryDialogType = Types.RetryDialogType.YesNoOrTitle;

		var param = CreateSerializableObject();
		param.Add("emblemId", emblemId);
		param.Add("isLockEmblem", isLockEmblem);
		SetupObject(urlGenerator("player/emblem/update"), param);
	}

	#region implement abstract method
	public override object GetResult()
	{
		return result;
	}

	public override WWWModel ParseResult(string json)
	{
		result = JsonMapper.ToObject<WWWModel>(json);
		return result;
	}
	#endregion // implement abstract method
}
