/*
 * Downloads the file at Constants.IniFileUrl with a GET whose query comes from
 * WWWHelper.AddAvoidCacheUrlQuery, bypassing urlGenerator, and parses it into IniFileModel.
 */
using LitJson;

/// <summary>
/// INIファイルアクセス操作
/// </summary>
public class IniFileOperation : WWWOperation
{
	private IniFileModel	result;
	
	#region implement WWWOperation

	public void Setup()
	{
		var apipath = Constants.IniFileUrl;
		
		retryDialogType = Types.RetryDialogType.YesNoOrAny;
		
		SetupGet (apipath, WWWHelper.AddAvoidCacheUrlQuery( string.Empty));
	}
	
	public override object GetResult ()
	{
		return result;
	}
	
	public override WWWModel ParseResult (string json)
	{
		result = JsonMapper.ToObject<IniFileModel>(json);
		// Any code value read from the file is replaced with 0.
		result.code = 0;
		return result;
	}
	#endregion
}
