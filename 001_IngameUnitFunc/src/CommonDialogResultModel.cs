/*
 * Carries the choice a common dialog closed with as an immutable Code value.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 共通ダイアログ結果モデル
/// </summary>
public class CommonDialogResultModel
{
	public readonly Code code;

	public enum Code
	{
		None,
		Yes,
		No
	}

	public CommonDialogResultModel(Code _code)
	{
		code = _code;
	}
}
