/*
 * Both operations post one name form field to playerName with the same flags and parse the reply
 * into PlayerNameResultModel.
 */
using LitJson;
using UnityEngine;

/// <summary>
/// プレイヤー名設定APIオペレーション（新規登録用）
/// </summary>
public class PlayerNameSetOperation : WWWOperation
{
	/// <summary>
	/// Filled by ParseResult; GetResult returns null before a reply.
	/// </summary>
	private PlayerNameResultModel result;
	
	#region implement WWWOperation
	public void Setup(string name)
	{
		isNeedSaveRequest = false;
		retryDialogType = Types.RetryDialogType.YesNoOrTitle;
		
		var param = new WWWForm();
		param.AddField("name", name);
		SetupPost(urlGenerator("playerName"), param);
	}
	
	public override object GetResult()
	{
		return result;
	}
	
	public override WWWModel ParseResult(string json)
	{
		result = JsonMapper.ToObject<PlayerNameResultModel>(json);
		return result;
	}
	#endregion // implement WWWOperation
}

/// <summary>
/// プレイヤー名変更APIオペレーション（既存ユーザー変更用）
/// </summary>
public class PlayerNameChangeOperation : WWWOperation
{
	private PlayerNameResultModel result;
	
	#region implement WWWOperation
	/// <summary>
	/// This Setup matches PlayerNameSetOperation's line for line, endpoint included, so a change
	/// and a first-time set send identical requests.
	/// </summary>
	public void Setup(string name)
	{
		isNeedSaveRequest = false;
		retryDialogType = Types.RetryDialogType.YesNoOrTitle;
		
		var param = new WWWForm();
		param.AddField("name", name);
		SetupPost(urlGenerator("playerName"), param);
	}
	
	public override object GetResult()
	{
		return result;
	}
	
	public override WWWModel ParseResult(string json)
	{
		result = JsonMapper.ToObject<PlayerNameResultModel>(json);
		return result;
	}
	#endregion // implement WWWOperation
}
