// Stand-in for 2D Toolkit's tk2dUIManager: the one UI input manager. It keeps the input switch, finds
// the camera that serves a control, and raises OnInputUpdate once a frame while input is enabled.
using System;
using UnityEngine;

public class tk2dUIManager : MonoBehaviour
{
	static tk2dUIManager instance;

	/// The manager, created on a new GameObject if none exists.
	public static tk2dUIManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<tk2dUIManager>();
				if (instance == null) instance = new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
			}
			return instance;
		}
	}

	/// The manager if one exists, else null.
	public static tk2dUIManager Instance__NoCreate
	{
		get
		{
			if (instance == null) instance = FindObjectOfType<tk2dUIManager>();
			return instance;
		}
	}

	public bool InputEnabled = true;

	public event Action OnInputUpdate;

	void Awake()
	{
		if (instance == null) instance = this;
	}

	void OnDestroy()
	{
		if (instance == this) instance = null;
	}

	void Update()
	{
		if (InputEnabled && OnInputUpdate != null) OnInputUpdate();
	}

	/// The Camera of the tk2dUICamera whose mask takes the control's layer; else Camera.main.
	public Camera GetUICameraForControl(GameObject go)
	{
		int layerBit = 1 << go.layer;
		foreach (var uiCamera in FindObjectsOfType<tk2dUICamera>())
		{
			if ((uiCamera.FilteredMask & layerBit) != 0)
			{
				var cam = uiCamera.GetComponent<Camera>();
				if (cam != null) return cam;
			}
		}
		return Camera.main;
	}

	internal static bool AcceptsInput
	{
		get { return instance == null || instance.InputEnabled; }
	}
}
