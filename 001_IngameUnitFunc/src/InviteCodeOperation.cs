using LitJson;
using UnityEngine;

/// <summary>
/// Represents an invitation code process.
/// </summary>
public class InviteCodeOperation : WWWOperation
{
	/// <summary>
	/// Invitation code.
	/// </summary>
	private string inviteCode;

	/// <summary>
	/// Response object of this operation.
	/// </summary>
	private WWWModel result;

	#region implement WWWOperation
	public void Setup(string _inviteCode, Types.RetryDialogType _retryDialogType)
	{
		isNeedSaveRequest = false;

		// The caller chooses the retry dialog here, instead of the fixed type the other operations
		// use.
		retryDialogType = _retryDialogType;

		inviteCode = _inviteCode;
		// A null code is sent as an empty string.
		if (inviteCode == null)
			inviteCode = string.Empty;

		var param = new WWWForm();
		param.AddField("inviteCode", inviteCode);
		SetupPost(urlGenerator("invite_code"), param);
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
