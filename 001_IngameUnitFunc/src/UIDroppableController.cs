using System;
using UnityEngine;

/// <summary>
/// A drop target. StartSubscribe watches one drag; when that drag ends with the finger over this
/// object's collider (seen through the camera given to Setup), OnDrop is raised with it.
/// </summary>
public class UIDroppableController : MonoBehaviour
{
	public event Action<UIDragController> OnDrop;

	private Camera viewCamera;

	public void Setup(Camera camera)
	{
		viewCamera = camera;
	}

	public void StartSubscribe(UIDragController drag)
	{
		Action onFinished = null;
		onFinished = () =>
		{
			drag.OnFinished -= onFinished;
			if (this == null || !gameObject.activeInHierarchy)
			{
				return;
			}
			if (Contains(drag.TouchPosition) && OnDrop != null)
			{
				OnDrop(drag);
			}
		};
		drag.OnFinished += onFinished;
	}

	private bool Contains(Vector2 screenPos)
	{
		var collider = GetComponent<Collider>();
		if (collider == null || !collider.enabled)
		{
			return false;
		}
		var camera = viewCamera != null ? viewCamera : Camera.main;
		Vector3 point = camera != null
			? camera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y, camera.nearClipPlane))
			: new Vector3(screenPos.x, screenPos.y, 0f);
		var bounds = collider.bounds;
		point.z = bounds.center.z;
		return bounds.Contains(point);
	}
}
