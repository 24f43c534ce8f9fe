/*
 * Keeps a count of input locks and, whenever the count changes, sets the tk2d UI manager's
 * InputEnabled so that input is on only while the count is zero or below. LockInputBySec adds one
 * lock together with a countdown. Update lowers that countdown by frame time and releases that one
 * lock when it runs out. Update also shows a tap effect outside the Ingame and ResourceLoad
 * scenes. On Android, while input is enabled, it emits back-key releases, which BackKeyUpStream
 * passes on only when no dialog, fade or loading overlay is active. A nested helper saves the
 * raycast masks of all UI cameras, overrides them, and restores them later.
 */
using System;
using System.Collections.Generic;
using UniRx;

public class InputManager : SingletonMonoBehaviour<InputManager>
{
	public class CameraRaycastLayerMaskHacker
	{
		private List<KeyValuePair<tk2dUICamera, int>>	cameraAndMasks = new List<KeyValuePair<tk2dUICamera, int>>();

		/// <summary>
		/// Only the first call after an Unhack has any effect; while masks are saved, later calls
		/// return early, so the saved originals are never replaced by a value this helper assigned.
		/// </summary>
		public void Hack(int layerMask)
		{
			if(0 < cameraAndMasks.Count)
			{
				return;
			}

			// Each camera's current mask is stored before the new one is assigned, which is what
			// lets Unhack restore it.
			var cameras = FindObjectsOfType<tk2dUICamera>();
			foreach(var i in cameras)
			{
				var keyValue = new KeyValuePair<tk2dUICamera, int>(i, (int)i.FilteredMask);
				cameraAndMasks.Add(keyValue);

				i.AssignRaycastLayerMask((UnityEngine.LayerMask)layerMask);
			}
		}
		public void Unhack()
		{
			foreach(var i in cameraAndMasks)
			{
				var camera = i.Key;
				// Cameras destroyed since Hack compare equal to null in Unity and are skipped;
				// clearing the list afterwards lets the next Hack save fresh masks.
				if(camera != null)
				{
					camera.AssignRaycastLayerMask((UnityEngine.LayerMask)i.Value);
				}
			}

			cameraAndMasks.Clear();
		}
	}

	private int							inputLockCount		= 0;

	private CameraRaycastLayerMaskHacker	cameraRaycastLayerMaskHacker;

	private Subject<Unit>				onBackKeyUp;//デバイスの戻るボタンが押された

	private float						unlockTimer			= 0;

	protected override void Awake()
	{
		base.Awake();

		inputLockCount				= 0;

		cameraRaycastLayerMaskHacker	= new CameraRaycastLayerMaskHacker();

		onBackKeyUp				= new Subject<Unit>();
	}
	protected override void OnDestroy()
	{
		cameraRaycastLayerMaskHacker	= null;

		onBackKeyUp				= null;

		base.OnDestroy();
	}

	//指定秒間、操作ロック
	public void LockInputBySec(float sec)
	{
		if(sec <= 0)
		{
			return;
		}

		// Example: with the timer at 0, sec 2 adds one lock; a second call with sec 0.5 replaces
		// the remaining time with 0.5 and adds no lock, so the single UnlockInput at expiry
		// balances the count.
		var isFirstLocked	= unlockTimer <= 0;
		unlockTimer	= sec;

		if(isFirstLocked)
		{
			LockInput();
		}
	}
	//指定秒間ロック解除
	public void UnlockInputBySec()
	{
		// Releases only the lock the timer added; with no timer running it changes nothing.
		if(unlockTimer <= 0)
		{
			return;
		}

		unlockTimer	= 0;
		UnlockInput();
	}
	//強制解除
	public void ResetInputCount()
	{
		// Drops every lock at once, including one held by a running timer; that timer's later
		// UnlockInput is then ignored because the count is already zero.
		InputLockCount	= 0;
	}

	//操作ロック
	public void LockInput()
	{
		InputLockCount	+= 1;
	}
	//操作ロック解除
	public void UnlockInput()
	{
		if(0 < InputLockCount)
		{
			InputLockCount	-= 1;
		}
	}

	//発生しているロック数
	public int InputLockCount
	{
		get { return inputLockCount; }

		private set
		{
			var beforeValue	= inputLockCount;

			inputLockCount	= value;

			// InputEnabled is recomputed on every set, even when the value has not changed, and
			// only while a UI manager instance exists.
			var uiManager	= tk2dUIManager.Instance__NoCreate;
			if(uiManager != null)
			{
				uiManager.InputEnabled	= IsInputEnable;
			}
		}
	}

	//操作が許可されているか
	public bool IsInputEnable
	{
		get { return inputLockCount <= 0; }
	}

	//カメラを弄る(green zone対策)
	public void HackCamera(int layerMask)
	{
		cameraRaycastLayerMaskHacker.Hack(layerMask);
	}
	//カメラを弄り戻す
	public void UnhackCamera()
	{
		cameraRaycastLayerMaskHacker.Unhack();
	}

	//毎フレーム更新
	private void	Update()
	{
		var sceneMan		= SceneManager.Instance;
		var overlayMan		= OverlayManager.Instance;
		var isShowTapEffect	= (sceneMan.CurrentScene != Constants.Scene.Ingame) && (sceneMan.CurrentScene != Constants.Scene.ResourceLoad);
		if(UnityEngine.Input.GetMouseButtonDown(0))
		{
			if(isShowTapEffect)
			{
				var position = UnityEngine.Input.mousePosition;
				overlayMan.ShowTapEffect(position);
			}
		}

		//操作ロック解除処理
		if(0 < unlockTimer)
		{
			unlockTimer	-= UnityEngine.Time.deltaTime;
			if(unlockTimer <= 0)
			{
				unlockTimer	= 0;
				UnlockInput();
			}
		}

		//デバイスの戻るボタン
		if(BuildFlags.UNITY_ANDROID && IsInputEnable && UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.Escape))
		{
			onBackKeyUp.OnNext(Unit.Default);
		}
	}

	//デバッグメニュー描画
	public Action DrawDebugMenu()
	{
		var sb	= new System.Text.StringBuilder();
		// The StringBuilder is shared by every call of the returned closure and is emptied before
		// each redraw.
		return ()=>
		{
			if(UnityEngine.GUILayout.Button("UnlockInput", new UnityEngine.GUILayoutOption[]{}))
			{
				UnlockInput();
			}

			if(UnityEngine.GUILayout.Button("ResetInputCount", new UnityEngine.GUILayoutOption[]{}))
			{
				ResetInputCount();
			}

			sb.Remove(0, sb.Length);
			sb.AppendLine("lockCount: " + InputLockCount);
			sb.AppendLine("unlockTimer: " + unlockTimer);

			UnityEngine.GUILayout.Label(sb.ToString(), new UnityEngine.GUILayoutOption[]{});
		};
	}

	#region Game Scene
	//シーン遷移開始時：入力ロックが残っていたら開放
	public void	UnlockInputBySceneChange()
	{
		UnlockInputBySec();
	}
	#endregion

	public IObservable<Unit> BackKeyUpStream()
	{
		// The condition is checked each time a key event fires, not when the stream is subscribed.
		return onBackKeyUp.Where(_ =>
		{
			return !DialogManager.Instance.IsActive
				&& !FadeManager	 .Instance.IsActive
				&& !OverlayManager.Instance.IsActiveLoading;
		});
	}
}
