/*
 * Runs a table-driven check of DateTimeHelper.FloorByBorderHour once on Start. Each case is
 * logged, and the whole report is logged again as an error if any case fails.
 */
using UnityEngine;
using System;
using System.Text;

/// <summary>
/// DateTimeHelperTest.
/// </summary>
public class DateTimeHelperTest : MonoBehaviour {
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start () {
		Test();
	}

	/// <summary>
	/// Test this instance.
	/// </summary>
	void Test () {
		// Flat triples of input time, border hour and expected result, e.g. 2015-12-02 04:59 with
		// hour 5 expects 2015-12-01 05:00 and 05:00 itself stays on the same day.
		FloorByBorderHourTest (new object[]{
			"2015-12-02 04:59", 5, "2015-12-01 05:00",
			"2015-12-02 05:00", 5, "2015-12-02 05:00",
			"2015-12-03 04:59", 5, "2015-12-02 05:00",
			"2015-12-03 05:00", 5, "2015-12-03 05:00",
			"0001-01-01 00:00", 5, "0001-01-01 05:00",
		});
	}

	/// <summary>
	/// FloorByBorderHourTest.
	/// </summary>
	void FloorByBorderHourTest (object[] args) {
		var sb = new StringBuilder();
		sb.AppendLine("---- FloorByBorderHourTest");
		var errCnt = 0;
		// Steps by three, so the array length must be a multiple of three or the indexing throws.
		for (var i = 0; i < args.Length; i+=3) {
			var s = (string)args[i+0]; var hour = (int)args[i+1]; var expect = (string)args[i+2];
			var result = DateTimeHelper.FloorByBorderHour(Parse(s), hour);
			// Exact DateTime equality, so seconds and ticks must match too.
			var ok = result == Parse(expect);
			sb.AppendLine(string.Format("FloorByBorderHour({0}, {1}) => {2} == {3} {4}", s, hour, Format(result), expect, ok ? "OK" : "NG"));
			if (!ok) errCnt++;
		}
		sb.AppendLine("errCnt: " + errCnt);
		Debug.Log (sb.ToString());
		if (0 < errCnt) Debug.LogError(sb.ToString());
	}

	/// <summary>
	/// Parse the specified str.
	/// </summary>
	DateTime Parse (string str) {
		return DateTime.Parse (str);
	}

	/// <summary>
	/// Format the specified dt.
	/// </summary>
	string Format (DateTime dt) {
		return dt.ToString ("yyyy-MM-dd HH:mm:ss");
	}
}
