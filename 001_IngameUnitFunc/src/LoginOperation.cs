/*
 * Sends a uuid to the login endpoint as a keyed object and parses the reply into
 * LoginOperationResult. Setup also installs an isSkipErrorFunc whose lambda returns true only for
 * Types.ResponseCode.VersionClient and false for every other code.
 */
using LitJson;
using UnityEngine;

/// <summary>
/// Represents information of Login request.
/// </summary>
public class LoginOperation : WWWOperation
{
	private string uuid;
	private LoginOperationResult result;

	#region implement WWWOperation
	public void Setup(string _uuid)
	{
		isNeedSaveRequest = false;
		retryDialogType = Types.RetryDialogType.YesNoOrAny;
		isSkipErrorFunc = (Types.ResponseCode code) => {
			switch (code)
			{
			// 端末に登録されたクライアントバージョンが古い場合はログインに成功させなければならない
			case Types.ResponseCode.VersionClient: return true;
			default: return false;
			}
		};

		uuid = _uuid;
		var param = CreateSerializableObject();
		param.Add("uuid", uuid);
		SetupObject(urlGenerator("login"), param);
	}

	public override object GetResult()
	{
		return result;
	}

	public override WWWModel ParseResult(string json)
	{
		result = JsonMapper.ToObject<LoginOperationResult>(json);
		return result;
	}
	#endregion // implement WWWOperation
}
