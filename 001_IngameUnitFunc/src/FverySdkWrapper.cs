using UnityEngine;

/// <summary>
/// The in-app survey SDK. It is not part of this build: it reports itself disabled and logs calls.
/// </summary>
public static class FverySdkWrapper
{
	public static bool IsEnabled
	{
		get { return false; }
	}

	/// <summary>Shows the survey bound to the trigger name.</summary>
	public static void ShowSurveyTimeTigger(string triggerName)
	{
		Debug.Log("FverySdkWrapper.ShowSurveyTimeTigger: " + triggerName);
	}
}
