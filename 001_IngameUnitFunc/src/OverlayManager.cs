using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

/// <summary>
/// Overlays drawn above every scene and dialog, one of each type: the fader, the loading mark, the
/// back button and the drag image. Each is a prefab under Prefabs/Overlay/ named after its type,
/// made under ViewRoot when first shown. Without its prefab an overlay shows nothing, and a fade
/// completes at once.
/// </summary>
public class OverlayManager : SingletonMonoBehaviour<OverlayManager>
{
	public enum OverlayType
	{
		Fader,
		Loading,
		BackButton,
		DragModel,
	}

	const string PrefabFolder = "Prefabs/Overlay/";

	[SerializeField]
	private GameObject viewRoot;
	[SerializeField]
	private Camera overlayCamera;

	readonly Dictionary<OverlayType, OverlayController> overlays = new Dictionary<OverlayType, OverlayController>();
	readonly Subject<Unit> onLoadingHide = new Subject<Unit>();

	/// <summary>Parent of the overlay objects.</summary>
	public GameObject ViewRoot { get { return viewRoot; } }
	/// <summary>Camera that draws the overlays.</summary>
	public Camera OverlayCamera { get { return overlayCamera; } }
	/// <summary>Fires each time the loading mark is hidden.</summary>
	public IObservable<Unit> OnLoadingHideStream { get { return onLoadingHide; } }

	protected override void Awake()
	{
		base.Awake();

		// Made here when the init scene does not hold them.
		if (viewRoot == null)
		{
			viewRoot = new GameObject("ViewRoot");
			viewRoot.transform.parent = transform;
		}
		if (overlayCamera == null)
		{
			var cameraObj = new GameObject("OverlayCamera");
			cameraObj.transform.parent = transform;
			overlayCamera = cameraObj.AddComponent<Camera>();
		}
	}

	/// <summary>True while the loading mark is up.</summary>
	public bool IsActiveLoading { get { return Exists(OverlayType.Loading); } }

	public bool Exists(OverlayType type)
	{
		return overlays.ContainsKey(type);
	}

	/// <summary>
	/// The overlay of the type, made when absent; null when it has no prefab.
	/// </summary>
	T ShowOverlay<T>(OverlayType type) where T : OverlayController
	{
		OverlayController overlay;
		if (overlays.TryGetValue(type, out overlay))
		{
			return (T)overlay;
		}
		var prefab = GameObjectHelper.GetPrefab(PrefabFolder + type + "Overlay");
		if (prefab == null)
		{
			return null;
		}
		var obj = GameObjectHelper.Instantiate(prefab);
		obj.transform.parent = viewRoot.transform;
		var controller = GameObjectHelper.GetComponent<T>(obj);
		if (controller == null)
		{
			Destroy(obj);
			return null;
		}
		controller.Id = (int)type;
		overlays[type] = controller;
		controller.OnAppear();
		return controller;
	}

	T GetOverlay<T>(OverlayType type) where T : OverlayController
	{
		OverlayController overlay;
		return overlays.TryGetValue(type, out overlay) ? (T)overlay : null;
	}

	/// <summary>
	/// Removes the overlay whose Id is given; whenEnd runs in any case.
	/// </summary>
	public void HideOverlay(int id, Action whenEnd = null)
	{
		var type = (OverlayType)id;
		OverlayController overlay;
		if (overlays.TryGetValue(type, out overlay))
		{
			overlays.Remove(type);
			overlay.OnDisappear();
			Destroy(overlay.gameObject);
			if (type == OverlayType.Loading)
			{
				onLoadingHide.OnNext(Unit.Default);
			}
		}
		Util.Invoke(whenEnd);
	}

	// ---- fader

	/// <summary>Covers the screen at once.</summary>
	public void ShowFader()
	{
		var fader = ShowOverlay<FaderOverlayController>(OverlayType.Fader);
		if (fader != null)
		{
			fader.JustShow();
		}
	}

	/// <summary>Removes the fader at once.</summary>
	public void HideFader()
	{
		HideOverlay((int)OverlayType.Fader);
	}

	/// <summary>
	/// Fades the screen out (covered by the fader); onComplete runs once it is covered.
	/// </summary>
	public void Fadeout(Action onComplete = null)
	{
		var fader = ShowOverlay<FaderOverlayController>(OverlayType.Fader);
		if (fader == null)
		{
			Util.Invoke(onComplete);
			return;
		}
		fader.Show(onComplete);
	}

	/// <summary>
	/// Fades the screen in; the fader is removed, then onComplete runs.
	/// </summary>
	public void Fadein(Action onComplete = null)
	{
		var fader = GetOverlay<FaderOverlayController>(OverlayType.Fader);
		if (fader == null)
		{
			Util.Invoke(onComplete);
			return;
		}
		fader.Hide(() => HideOverlay((int)OverlayType.Fader, onComplete));
	}

	public IEnumerator Routine_Fadeout()
	{
		bool isWaiting = true;
		Fadeout(() => isWaiting = false);
		while (isWaiting)
		{
			yield return null;
		}
	}

	// ---- loading

	public void ShowLoading()
	{
		ShowOverlay<LoadingOverlayController>(OverlayType.Loading);
	}

	public void HideLoading()
	{
		HideOverlay((int)OverlayType.Loading);
	}

	/// <summary>The loading mark on screen, or null.</summary>
	public LoadingOverlayController GetLoading()
	{
		return GetOverlay<LoadingOverlayController>(OverlayType.Loading);
	}

	// ---- back button

	public void HideBackButton()
	{
		HideOverlay((int)OverlayType.BackButton);
	}

	// ---- tap effect

	GameObject tapEffectPrefab;
	bool isTapEffectLoaded;

	/// <summary>
	/// A tap mark at the screen position (pixels), from the TapEffect prefab.
	/// Without the prefab nothing is shown.
	/// </summary>
	public void ShowTapEffect(Vector3 screenPosition)
	{
		if (!isTapEffectLoaded)
		{
			isTapEffectLoaded = true;
			tapEffectPrefab = GameObjectHelper.GetPrefab(PrefabFolder + "TapEffect");
		}
		if (tapEffectPrefab == null)
		{
			return;
		}
		var obj = GameObjectHelper.Instantiate(tapEffectPrefab);
		obj.transform.parent = viewRoot.transform;
		var position = overlayCamera.ScreenToWorldPoint(screenPosition);
		position.z = viewRoot.transform.position.z;
		obj.transform.position = position;
	}

	// ---- drag

	public DragOverlayController ShowDrag()
	{
		return ShowOverlay<DragOverlayController>(OverlayType.DragModel);
	}

	public void HideDrag()
	{
		HideOverlay((int)OverlayType.DragModel);
	}
}
