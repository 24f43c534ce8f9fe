/*
 * Carries a ResponseCode alongside the usual message and inner exception, and turns any exception
 * into that form. Get passes an existing AppException through unchanged and wraps anything else as
 * FatalError. That way GetResponseCode returns a code for every non-null input.
 */
using System;
using UnityEngine;

namespace Exceptions
{
	/// <summary>
	/// アプリケーションで発生する独自例外のベースとなる例外
	/// APIレスポンスコード＋独自拡張コードを使って該当の例外を表現する。
	/// </summary>
	public class AppException : Exception
	{
		public readonly Types.ResponseCode code;

		public AppException(Types.ResponseCode _code, string _message, Exception _innerEx) : base(_message, _innerEx)
		{
			code = _code;
		}
		public AppException(Types.ResponseCode _code, string _message) : this(_code, _message, null)
		{
		}
		public AppException(Types.ResponseCode _code, Exception _innerEx) : this(_code, null, _innerEx)
		{
		}
		public AppException(Types.ResponseCode _code) : this(_code, null, null)
		{
		}
		/// <summary>
		/// 例外を元にコード付き例外を生成する
		/// </summary>
		public static AppException Get(Exception baseEx)
		{
			// Subclasses match here too, so a CancelException keeps its own code instead of
			// becoming FatalError.
			if (baseEx is AppException exAppEx)
			{
				return exAppEx;
			}
			return new AppException(Types.ResponseCode.FatalError, baseEx);
		}

		/// <summary>
		/// 例外を元に、コード付き例外を生成し、その上で、エラーコードを取得する。
		/// </summary>
		public static Types.ResponseCode GetResponseCode(Exception baseEx)
		{
			return Get(baseEx).code;
		}

		public override string ToString()
		{
			return $"[AppException: code={code}, Message={Message}, InnerException={InnerException}]";
		}
	}
}
