/*
 * Header fields shared by the response classes that extend it; ResponseCode casts the raw code to
 * the enum, and ErrorMessage maps a null message to empty.
 */
using System;

/// <summary>
/// レスポンスヘッダモデル
/// </summary>
public class WWWModel
{
    // 0 で正常
    public int code;

    // 実行日時
    public DateTime? time;

    // エラーメッセージ
    public string errMsg;

    // デバッグ用メッセージ
    public string debugMsg;

    public WWWModel()
    {
    }

    public Types.ResponseCode ResponseCode
    {
        get { return (Types.ResponseCode)code; }
    }

    public string ErrorMessage
    {
        get { return errMsg == null ? String.Empty : errMsg; }
    }
}
