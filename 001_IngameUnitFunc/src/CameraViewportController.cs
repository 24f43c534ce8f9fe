using UnityEngine;

/// <summary>
/// Awake also runs in the editor.
/// </summary>
[ExecuteInEditMode]
public class CameraViewportController : MonoBehaviour {
	public GameObject cameraObj;
	private tk2dCamera cam;

	public Vector2 center;
	public Vector2 size;

	private Rect viewport;
	private Rect prevViewport;

	void Awake() {
		//Getting the tk2D Camera to change the viewport
		cam = GameObjectHelper.GetComponent<tk2dCamera> (cameraObj);
	}

	void SetViewport() {
		if (cam) {
			Vector2 screenSize = SingletonMonoBehaviour<ScreenManager>.Instance.screenSizeDefault;
			Vector2 screenPixels = SingletonMonoBehaviour<ScreenManager>.Instance.ScreenPixels;

			//Determining the scale on the X and Y axis
			float scaleX = size.x / screenPixels.x;
			float scaleY = size.y / screenPixels.y;
			
			//Used to determine where the anchor point of our rectangle is
			float anchorX = (center.x + screenSize.x / 2) / screenSize.x - scaleX / 2;
			float anchorY = (center.y + screenSize.y / 2) / screenSize.y - scaleY / 2;
			
			//Finally creating our rectangle
			viewport = new Rect(anchorX, anchorY, scaleX, scaleY);
			if (viewport != prevViewport) {
				prevViewport = viewport;
			}
			//Setting the tk2D Cameras viewport to our rectangle
			cam.CameraSettings.rect = viewport;
		}
	}
}
