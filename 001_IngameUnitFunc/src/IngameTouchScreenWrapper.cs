using UnityEngine;

/// <summary>
/// The in-game touch surface. Step reads the pointer once per fixed frame and keeps the state the
/// scene states read: press edges, where the touch started and is now (screen pixels in
/// touchScreen, UI camera units in forUI), how long it has been held, how far it has been swiped
/// and the swipe power level from the settings' distance table.
/// </summary>
public class IngameTouchScreenWrapper : MonoBehaviour
{
	/// <summary>
	/// The touch in screen pixels.
	/// </summary>
	public class TouchScreen
	{
		public bool isPressed;
		public bool isPressStart;
		public bool isPressEnd;
		public Vector3 startPos;
		public Vector3 endPos;
		/// <summary>
		/// Seconds since the touch started; kept after release until the next press.
		/// </summary>
		public float touchStartElapsedTime;

		/// <summary>
		/// The swipe so far, from the start to the current point.
		/// </summary>
		public Vector2 DeltaPos
		{
			get { return new Vector2(endPos.x - startPos.x, endPos.y - startPos.y); }
		}
	}

	/// <summary>
	/// The same touch in the UI camera's units (screen pixels scaled to a 640 wide screen).
	/// </summary>
	public class TouchForUI
	{
		public Vector3 StartPos;
		public Vector3 EndPos;

		public Vector2 DeltaPos
		{
			get { return new Vector2(EndPos.x - StartPos.x, EndPos.y - StartPos.y); }
		}
	}

	const float UIScreenWidth = 640f;

	public TouchScreen touchScreen = new TouchScreen();
	public TouchForUI forUI = new TouchForUI();

	[SerializeField]
	public IngameRotateInputController rotateController;

	/// <summary>
	/// Whether touches drive the view (walk by touch); the scene states switch it.
	/// </summary>
	public bool IsTouchViewActive { get; set; }

	/// <summary>
	/// The view the touch drives, a Defs.ViewMode value.
	/// </summary>
	public int ViewIndex { get; set; }

	/// <summary>
	/// Length in screen pixels of the current swipe.
	/// </summary>
	public float SwipeDistance
	{
		get { return touchScreen.isPressed || touchScreen.isPressEnd ? touchScreen.DeltaPos.magnitude : 0f; }
	}

	/// <summary>
	/// 0 for a touch that has not moved past the first distance of ingame_SwipeDistanceTable, then
	/// one more for every distance of the table it has passed.
	/// </summary>
	public int powerIndex
	{
		get
		{
			var table = SettingManager.Instance.Settings.ingame_SwipeDistanceTable;
			if (table == null) { return 0; }
			var distance = SwipeDistance;
			var index = 0;
			while (index < table.Length && table[index] <= distance)
			{
				index++;
			}
			return index;
		}
	}

	void Awake()
	{
		if (rotateController == null)
		{
			rotateController = GetComponentInChildren<IngameRotateInputController>();
		}
	}

	/// <summary>
	/// Reads the pointer for this frame.
	/// </summary>
	public void Step()
	{
		var ts = touchScreen;
		var isDown = Input.GetMouseButton(0);
		var pos = Input.mousePosition;

		ts.isPressStart = isDown && !ts.isPressed;
		ts.isPressEnd = !isDown && ts.isPressed;

		if (ts.isPressStart)
		{
			ts.startPos = pos;
			ts.touchStartElapsedTime = 0f;
		}
		else if (isDown)
		{
			ts.touchStartElapsedTime += Time.fixedDeltaTime;
		}

		if (isDown || ts.isPressEnd)
		{
			ts.endPos = isDown ? pos : ts.endPos;
		}
		ts.isPressed = isDown;

		var scale = Screen.width > 0 ? UIScreenWidth / Screen.width : 1f;
		forUI.StartPos = ts.startPos * scale;
		forUI.EndPos = ts.endPos * scale;
	}

	public void DrawDebugMenu()
	{
		GUILayout.Label("pressed: " + touchScreen.isPressed + " start: " + touchScreen.isPressStart + " end: " + touchScreen.isPressEnd);
		GUILayout.Label("elapsed: " + touchScreen.touchStartElapsedTime.ToString("0.00"));
		GUILayout.Label("swipe: " + SwipeDistance.ToString("0.0") + " power: " + powerIndex);
		GUILayout.Label("touchView: " + IsTouchViewActive + " view: " + ViewIndex);
	}
}
