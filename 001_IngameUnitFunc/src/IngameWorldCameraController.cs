/*
 * Moves the world camera toward a target transform and zoom factor a step at a time, and turns
 * grid extents into zoom factors. Each Step call moves positionNode by a fraction (speed) of the
 * remaining ground-plane distance, and moves the tk2d zoom by half that fraction, snapping once
 * close. IsNeedMove reports whether either one still differs exactly. The helpers map screen X,Y
 * to world X,Z.
 */
using System.Text;
using UnityEngine;

public class IngameWorldCameraController : MonoBehaviour
{
	public const float SpeedNormal = 0.25f;
	public const float SpeedFast = SpeedNormal * 2;
	public const float TileSize = 96f;
	public const float ZoomFactorA = 1.5f;		//倍率
	public const float ZoomFactorB = 1f;	//1倍
	public const float ZoomFactorC = 5f/3f;			//ゲーム開始時
	public const float ZoomFactorDefault = ZoomFactorB;
	public const float ZoomFactorForGameStart = ZoomFactorC;
	public const float ZoomFactorForUndress = ZoomFactorA;
	private static float[] cellSizes = new float[] { 80f, 96f, 112f, 128f, 144f, 160f };
	[SerializeField]
	public Camera camera;
	[SerializeField]
	public tk2dCamera tk2dCamera;
	[SerializeField]
	public Transform positionNode;
	public Transform targetNode;
	public float targetZoomFactor;
	public float speed;
	#region UNITY
	void Awake()
	{
		// Starts at ZoomFactorA (1.5), not ZoomFactorDefault.
		targetZoomFactor = ZoomFactorA;
		speed = SpeedNormal;
	}
	#endregion
	#region PROPERTY
	public Rect CameraRect
	{
		get
		{
			return new Rect()
			{
				width = ScreenWidth,
				height = ScreenHeight,
				center = positionNode.position.XYZ_to_XY()
			};
		}
	}
	public float ScreenHeight
	{
		get
		{
			return SingletonMonoBehaviour<ScreenManager>.Instance.screenSizeDefault.y;
		}
	}
	public float ScreenWidth
	{
		get
		{
			return SingletonMonoBehaviour<ScreenManager>.Instance.screenSizeDefault.x;
		}
	}
	#endregion
	#region PUBLIC
	public void Step()
	{
		//目標位置が焦点
		if(targetNode != null)
		{
			Vector3 deltaPos = targetNode.position - positionNode.position;
			// Height is ignored, so only ground-plane distance drives the move.
			deltaPos.y = 0f;
			Vector3 delta;
			// At or beyond 1 unit the camera eases. For example, at speed 0.25 and 8 units away it
			// moves 2 this step. Closer than that it jumps onto the target, so the ease ends and
			// IsNeedMove can become false.
			if (1f <= deltaPos.magnitude)
			{
				delta = deltaPos * speed;
			}
			else
			{
				delta = deltaPos;
			}
			positionNode.position += delta;
		}
		float deltaZoom = targetZoomFactor - tk2dCamera.ZoomFactor;
		float deltaZoomFactor;
		// Zoom eases at half the move speed. From 1.0 toward 1.5 at speed 0.25 it changes by
		// 0.0625. Within 0.01 it snaps exactly.
		if (0.01f <= Mathf.Abs(deltaZoom))
		{
			deltaZoomFactor = deltaZoom * speed * 0.5f;
		}
		else
		{
			deltaZoomFactor = deltaZoom;
		}
		tk2dCamera.ZoomFactor += deltaZoomFactor;
	}

	/// <summary>
	/// Unlike Step, this reads targetNode without a null check, so a target must be assigned. The
	/// exact comparisons rely on Step's snapping.
	/// </summary>
	public bool IsNeedMove()
	{
		//目標位置が焦点
		Vector3 deltaPos = targetNode.position - positionNode.position;
		deltaPos.y = 0f;
		if (deltaPos != Vector3.zero)
		{
			return true;
		}
		float deltaZoom = targetZoomFactor - tk2dCamera.ZoomFactor;
		if (deltaZoom != 0f)
		{
			return true;
		}
		return false;
	}
	#endregion
	#region UTILITY
	public float ScreenToWorldRatio
	{
		get
		{
			// World units per screen pixel: the orthographic view height divided by the pixel
			// height.
			return camera.orthographicSize * 2f / Screen.height;
		}
	}

	public Vector2 WorldToScreen(Vector3 v)
	{
		return new Vector2(v.x, v.z);
	}

	public Vector3 ScreenToWorld(Vector3 v)
	{
		return new Vector3(v.x, 0, v.y);
	}

	public Vector3 ScreenToWorld(Vector2 v)
	{
		return v.XY_to_X0Z();
	}
	#endregion
	
	/// <summary>
	/// Builds a grid size centred on centerRect that still covers targetRect, by doubling the
	/// larger overhang on each axis. For example, center xMin 4, xMax 6, width 2 and target xMin 1,
	/// xMax 8 give overhangs 3 and 2, so 3*2+2 = 8. A target inside the center gives negative
	/// overhangs.
	/// </summary>
	public static float GetSaleFactor(RectI centerRect, RectI targetRect)
	{
		Vector2I size = default(Vector2I);
		
		int aR = centerRect.xMin - targetRect.xMin;
		int bR = targetRect.xMax - centerRect.xMax;
		int aD = centerRect.yMin - targetRect.yMin;
		int bD = targetRect.yMax - centerRect.yMax;
		
		size.x = Mathf.Max(aR, bR);
		size.y = Mathf.Max(aD, bD);
		 
		size.x *= 2;
		size.y *= 2;
		
		size.x += centerRect.width;
		size.y += centerRect.height;
		
		return GridSizeToSaleFactor(size);
	}
	
	public static float GridSizeToSaleFactor(Vector2I gridSize)
	{
		// Largest side, clamped to at least 1, plus two margin cells, converted at 96 px per tile.
		// For example, 8 gives 10*96 = 960 px and a factor of 640/960 ≈ 0.667.
		int largeArm = Mathf.Max(gridSize.x, gridSize.y);
		
		largeArm = Mathf.Max(largeArm, 1);
		largeArm += 2;
		
		return PxToScaleFactor(largeArm * TileSize);
	}
	
	public static float PxToScaleFactor(float px)
	{
		return 640f / px;
	}

	#region DEBUG
	public void DrawDebugMenu()
	{
		float tileSize = TileSize;
		GUILayout.Label("---- CellSize ----");
		for (int i = 0; i < cellSizes.Length; i++)
		{
			float cellSize = cellSizes[i];
			// Zoom factor is cell size over TileSize. For example, 144/96 = 1.5, which marks the
			// button for ZoomFactorA with "> ".
			float nextZoomFactor = cellSize / tileSize;
			StringBuilder sb = new StringBuilder();
			if (nextZoomFactor == targetZoomFactor)
			{
				sb.Append("> ");
			}
			sb.Append("cellSize: ").Append(cellSize.ToString("F0"));
			if (GUILayout.Button(sb.ToString()))
			{
				targetZoomFactor = nextZoomFactor;
			}
		}
	}
	#endregion
}
