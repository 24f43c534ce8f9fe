// Stand-in for 2D Toolkit's cameras (tk2dCamera with tk2dCameraSettings, tk2dCameraAnchor, tk2dUICamera):
// they keep their settings (viewport rect, zoom, forced resolution, anchor offset, raycast mask) and render nothing.
using UnityEngine;

[System.Serializable]
public class tk2dCameraSettings
{
	public Rect rect = new Rect(0, 0, 1, 1);
}

public class tk2dCamera : MonoBehaviour
{
	tk2dCameraSettings cameraSettings = new tk2dCameraSettings();

	public tk2dCameraSettings CameraSettings { get { return cameraSettings; } }

	public float ZoomFactor = 1.0f;

	/// A resolution the game asks for instead of the screen's; kept only, as nothing is rendered.
	public Vector2 forceResolution = Vector2.zero;
	public bool forceResolutionInEditor;
}

public class tk2dCameraAnchor : MonoBehaviour
{
	public Vector2 AnchorOffsetPixels = Vector2.zero;
}

public class tk2dUICamera : MonoBehaviour
{
	LayerMask raycastLayerMask = -1;

	/// The layers whose UI items this camera hands input to.
	public LayerMask FilteredMask { get { return raycastLayerMask; } }

	public void AssignRaycastLayerMask(LayerMask mask)
	{
		raycastLayerMask = mask;
	}
}
