/*
 * Drags a tk2d camera anchor with a held touch on this UI item, keeping the anchor inside clip. A
 * press subscribes to tk2dUIManager's input updates and records how far the touch is from the
 * anchor. Each update then moves the anchor to the touch plus that offset. Release or disable
 * unsubscribes.
 */
using UnityEngine;

public class CameraOffsetController : tk2dUIBaseItemControl
{
	public GameObject cameraAnchorObj;
	tk2dCameraAnchor cameraAnchor;

	public Rect clip;

	bool isBtnActive = false;
	Vector2 offset = Vector2.zero;

	void Awake()
	{
		cameraAnchor = GameObjectHelper.GetComponent<tk2dCameraAnchor> (cameraAnchorObj);
	}

	public void SetClip(Rect _clip) {
		clip = _clip;
	}

	void OnEnable()
	{
		if (uiItem)
		{
			uiItem.OnDown += ButtonDown;
			uiItem.OnRelease += ButtonRelease;
		}
	}
		
	void OnDisable()
	{
		if (uiItem)
		{
			uiItem.OnDown -= ButtonDown;
			uiItem.OnRelease -= ButtonRelease;
		}
		// If the object is disabled mid-drag the subscription is removed here. The NoCreate check
		// skips the removal when no UI manager instance exists.
		if (isBtnActive) {
			if (tk2dUIManager.Instance__NoCreate != null)
				tk2dUIManager.Instance.OnInputUpdate -= UpdateBtnPosition;
			isBtnActive = false;
		}
	}
	
	void UpdateBtnPosition()
	{
		Vector2 pos = CalculateNewPos ();
		// The new offset is clamped to clip on each axis separately.
		cameraAnchor.AnchorOffsetPixels = new Vector2 (Mathf.Clamp (pos.x, clip.xMin, clip.xMax), Mathf.Clamp (pos.y, clip.yMin, clip.yMax));
	}

	Vector2 CalculateNewPos()
	{
		Vector2 touchPos = uiItem.Touch.position;
		Camera cam = tk2dUIManager.Instance.GetUICameraForControl(this.gameObject);
		// The z passed in is the distance from the camera to this control, so the touch is
		// projected onto the control's own depth.
		Vector3 touchPos3d = cam.ScreenToWorldPoint(new Vector3(touchPos.x, touchPos.y, transform.position.z - cam.transform.position.z));

		return new Vector2 (touchPos3d.x + offset.x, touchPos3d.y + offset.y);
	}
	
	public void ButtonDown()
	{
		// isBtnActive keeps a second press from subscribing twice.
		if (!isBtnActive)
			tk2dUIManager.Instance.OnInputUpdate += UpdateBtnPosition;
		isBtnActive = true;
		offset = Vector2.zero;
		Vector2 newPos = CalculateNewPos ();
		// offset = anchor - touch, so the anchor does not jump. E.g. anchor (10,0) and touch
		// (100,50) give offset (-90,-50), and moving the touch to (120,50) puts the anchor at
		// (30,0).
		offset = cameraAnchor.AnchorOffsetPixels - newPos;
	}

	public void ButtonRelease()
	{
		if (isBtnActive)
			tk2dUIManager.Instance.OnInputUpdate -= UpdateBtnPosition;
		isBtnActive = false;
	}
}
