/*
 * Links a drag area to a tk2d camera anchor so the view scrolls over content larger than the
 * window. The BoxCollider on this object is the window. SetMargine limits dragging to the part of
 * the content that extends past it, and each drag update moves the anchor offset to the drag
 * position.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class CameraDraggerController : MonoBehaviour
{
	DragAreaController dragArea;

	public GameObject cameraAnchorObj;
	tk2dCameraAnchor cameraAnchor;
	BoxCollider viewWindow;

	public Vector2 contentSize = Vector2.zero;

	Vector2 windowSize
	{
		get
		{
			if (viewWindow == null)
				return Vector2.zero;
			else
				return new Vector2 (viewWindow.bounds.size.x, viewWindow.bounds.size.y);
		}
	}

	void Awake()
	{
		dragArea = GameObjectHelper.GetComponent<DragAreaController> (this.gameObject);
		cameraAnchor = GameObjectHelper.GetComponent<tk2dCameraAnchor> (cameraAnchorObj);
		viewWindow = GameObjectHelper.GetComponent<BoxCollider> (this.gameObject);

		var s = viewWindow.size;
		// The window's height grows by ScreenManager's extra height before any margins are worked
		// out from its bounds.
		s.y += SingletonMonoBehaviour<ScreenManager>.Instance.IncreasedHeight;
		viewWindow.size = s;
	}


	void OnEnable()
	{
		if (dragArea)
		{
			dragArea.OnUpdate += DragUpdate;
			// Subscribing and unsubscribing in OnEnable and OnDisable stays balanced across
			// repeated enables. The margin is recomputed each time the object is enabled.
			SetMargine();
		}
	}

	void OnDisable()
	{
		if (dragArea)
		{
			dragArea.OnUpdate -= DragUpdate;
		}
	}

	public void SetContentSize(Vector2 _contentSize)
	{
		contentSize = _contentSize;
		SetMargine ();
	}

	public void SetPosition(Vector2 pos)
	{
		// The position is negated, so showing content at (100,50) puts the drag area and the
		// anchor at (-100,-50).
		Vector2 v = new Vector2 (-pos.x, -pos.y);
		dragArea.Position = v;
		cameraAnchor.AnchorOffsetPixels = dragArea.Position;
	}

	void DragUpdate(Vector2 pos)
	{
		cameraAnchor.AnchorOffsetPixels = pos;
	}

	void SetMargine()
	{
		if (dragArea == null) {
			return;
		}
		// Content (1000,600) in a window (640,960) gives width 360 and height 0, so the drag rect
		// is (-180,0,360,0): horizontal drag only, centered on 0.
		float width = Mathf.Max (contentSize.x - windowSize.x, 0.0f);
		float height = Mathf.Max (contentSize.y - windowSize.y, 0.0f);
		dragArea.SetMargine (new Rect (-width / 2, -height / 2, width, height));
	}
}
