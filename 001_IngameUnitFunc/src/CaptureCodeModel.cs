/*
 * Maps a sector id to a fixed capture code string through a lookup table that is built on each
 * call.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// バグキャプチャコード
/// </summary>
public class CaptureCodeModel
{
	public const int CODE_OTHER = 0;
	public CaptureCodeModel()
	{
	}

	/// <summary>
	/// ステージIDから指定したバグキャプチャコード取得
	/// </summary>
	/// <returns>The code from sectore identifier.</returns>
	/// <param name="sectoreId">Sectore identifier.</param>
	public static string getCodeFromSectoreId(int sectoreId){
		// The table is rebuilt on every call; adding a key that is already present would make Add
		// throw.
		Dictionary<int, string>  dict = new Dictionary<int, string>();
		dict.Add(0, "<CAPTURE_CODE_0>");
		dict.Add(1001, "<CAPTURE_CODE_1001>");
		dict.Add(2001, "<CAPTURE_CODE_2001>");
		dict.Add(3001, "<CAPTURE_CODE_3001>");
		dict.Add(4001, "<CAPTURE_CODE_4001>");
		dict.Add(5001, "<CAPTURE_CODE_5001>");
		dict.Add(6001, "<CAPTURE_CODE_6001>");
		dict.Add(7001, "<CAPTURE_CODE_7001>");
		dict.Add(8001, "<CAPTURE_CODE_8001>");
		dict.Add(9001, "<CAPTURE_CODE_9001>");
		dict.Add(10001, "<CAPTURE_CODE_10001>");
		dict.Add(11001, "<CAPTURE_CODE_11001>");
		dict.Add(12001, "<CAPTURE_CODE_12001>");

		dict.Add(1002, "<CAPTURE_CODE_1002>");
		dict.Add(2002, "<CAPTURE_CODE_2002>");
		dict.Add(3002, "<CAPTURE_CODE_3002>");
		dict.Add(4002, "<CAPTURE_CODE_4002>");

		// Ids missing from the table return null instead of throwing; id 0, the value of
		// CODE_OTHER, has its own entry.
		if(!dict.ContainsKey(sectoreId)){
			return null;
		}
		return dict[sectoreId];
	}
}
