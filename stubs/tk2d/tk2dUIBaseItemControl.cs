// Stand-in for 2D Toolkit's tk2dUIBaseItemControl and tk2dUIDragItem: UI controls driven by the
// tk2dUIItem they hold. While its item is pressed, the drag item keeps its transform under the touch
// (the touch's screen position taken through the control's UI camera), as the real one does.
using UnityEngine;

public class tk2dUIBaseItemControl : MonoBehaviour
{
	public tk2dUIItem uiItem;
}

public class tk2dUIDragItem : tk2dUIBaseItemControl
{
	bool isDragging;
	Vector3 offset;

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
		ButtonRelease();
	}

	Vector3 TouchWorldPosition()
	{
		var cam = tk2dUIManager.Instance.GetUICameraForControl(gameObject);
		var touch = uiItem.Touch.position;
		if (cam == null) return new Vector3(touch.x, touch.y, transform.position.z);
		var world = cam.ScreenToWorldPoint(new Vector3(touch.x, touch.y, transform.position.z - cam.transform.position.z));
		world.z = transform.position.z;
		return world;
	}

	void ButtonDown()
	{
		if (!isDragging) tk2dUIManager.Instance.OnInputUpdate += UpdatePosition;
		isDragging = true;
		offset = transform.position - TouchWorldPosition();
	}

	void UpdatePosition()
	{
		if (isDragging && uiItem) transform.position = TouchWorldPosition() + offset;
	}

	/// Ends the drag; the item stays where it is.
	public void ButtonRelease()
	{
		if (isDragging && tk2dUIManager.Instance__NoCreate != null) tk2dUIManager.Instance.OnInputUpdate -= UpdatePosition;
		isDragging = false;
	}
}
