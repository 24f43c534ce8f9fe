using UnityEngine;

/// <summary>
/// The strategy-guide ("攻略情報") pages, by capture code. No guide SDK is part of this build, so the
/// calls are logged and no page is ever available.
/// </summary>
public static class CaptureSdkHelper
{
	static bool isInited;

	public static void Init()
	{
		isInited = true;
		Debug.Log("CaptureSdkHelper.Init");
	}

	/// <summary>Asks for the recommended pages of the codes ("a|b|c").</summary>
	public static void GetRecommendPage(string captureCodes)
	{
		Debug.Log("CaptureSdkHelper.GetRecommendPage: " + captureCodes + (isInited ? string.Empty : " (not inited)"));
	}

	/// <summary>1 when a recommended page for the code can be shown; 0 otherwise (always, without the SDK).</summary>
	public static int CheckRecommendPage(string captureCode)
	{
		return 0;
	}

	public static void ShowRecommendPage(string captureCode)
	{
		Debug.Log("CaptureSdkHelper.ShowRecommendPage: " + captureCode);
	}
}
