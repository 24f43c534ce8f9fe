using UnityEngine;

/// <summary>
/// Moving positions between cameras.
/// </summary>
public static class CameraHelper
{
	/// <summary>The world position in toCamera that shows at the same screen point as worldPos does in fromCamera.</summary>
	public static Vector3 ToOtherCameraWorldPoint(Camera fromCamera, Camera toCamera, Vector3 worldPos)
	{
		var screen = fromCamera.WorldToScreenPoint(worldPos);
		return toCamera.ScreenToWorldPoint(screen);
	}
}
