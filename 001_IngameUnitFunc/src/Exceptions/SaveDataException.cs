/*
 * Reports failed save-data work under SaveDataError, keeping the save data's name and the JSON
 * text involved.
 */
using System;

namespace Exceptions
{
	/// <summary>セーブデータ処理失敗時の例外</summary>
	public class SaveDataException : AppException
	{
		public readonly string saveDataName;
		public readonly string jsonStr;

		public SaveDataException(string _saveDataName, string _jsonStr, Exception _innerEx)
			: base(Types.ResponseCode.SaveDataError, _innerEx)
		{
			saveDataName = _saveDataName;
			jsonStr = _jsonStr;
		}
	}
}
