/*
 * Draws the on-screen touch indicator on every physics step. Awake builds eight direction arrows
 * by cloning one serialized arrow, and adds a SwipeArrow component to the swipe arrow object.
 * While the wrapped touch screen reports a press, FixedUpdate places the anchor at the touch start
 * position. It turns the anchor toward a smoothed drag direction and shows arrows and the swipe
 * arrow according to the current power index. A face sprite steps one frame toward a power-based
 * target every fourth tick. SwipeArrow caches its speed and power indices, so repeated calls with
 * unchanged values do nothing.
 */
using UnityEngine;

public class IngameInputControllerC : MonoBehaviour
{
	// constants

	private readonly string[] spriteNames =
	{
		"cont_05_face_01",
		"cont_05_face_02",
		"cont_05_face_03",
		"cont_05_face_03",
	};

	// variables

	#region

	[SerializeField]
	private GameObject
		anchorObj;

	[SerializeField]
	private GameObject
		rotationAnchorObj;

	[SerializeField]
	private GameObject
		faceObj;

	private tk2dSprite
		faceSprite;

	[SerializeField]
	private IngameTouchScreenWrapper
		ingameTouch;

	[SerializeField]
	private GameObject
		firstArrowObj;

	private AroundAllow[]
		aroundArrows;

	[SerializeField]
	private GameObject
		swipeArrowObj;

	private SwipeArrow
		swipeArrow;

	private bool
		isPressed;

	private int
		spriteIndex;

	/// <summary>
	/// Physics tick counter used to limit face changes to every fourth tick.
	/// </summary>
	private int
		fc;

	/// <summary>
	/// Smoothed drag direction; it starts pointing up.
	/// </summary>
	private Vector2
		curDir;

	#endregion

	// Monobehavior functions
	
	private void Awake()
	{
		isPressed = false;
		fc = 0;
		curDir = Vector2.up;

		// The anchor starts hidden to match isPressed being false; FixedUpdate toggles it only
		// when the press state changes.
		anchorObj.SetActive(false);

		faceSprite = faceObj.GetComponentWithAssert<tk2dSprite>();

		// 方向指示矢印のセットアップ
		aroundArrows = new AroundAllow[8];

		for(int i = 0; i < aroundArrows.Length; i++)
		{
			GameObject newObj = null;

			// Arrow 0 reuses the serialized object and arrows 1..7 are clones under the same
			// parent, so exactly eight arrows share one pivot.
			if(i == 0)
			{
				newObj = firstArrowObj;
			}
			else
			{
				newObj = firstArrowObj.Instantiate();
				newObj.transform.parent = firstArrowObj.transform.parent;
			}

			newObj.name = "arrow_" + i;
			newObj.transform.localPosition = Vector3.zero;
			// Each arrow is turned a further 45 degrees clockwise; for example, i = 2 gives a Z
			// rotation of -90.
			newObj.transform.localRotation = Quaternion.Euler(0, 0, i * -45);
			newObj.transform.localScale = Vector3.one;

			var component = newObj.AddComponent<AroundAllow>();

			// Ids run 1..8 (i + 1), matching the ids that IngameDir8.GetIdBy returns in
			// FixedUpdate.
			component.id = i + 1;
			component.vec = IngameDir8.GetXY_By(component.id);

			aroundArrows[i] = component;
		}
		
		// スワイプ矢印のセットアップ

		swipeArrow = swipeArrowObj.AddComponent<SwipeArrow>();
		swipeArrow.Setup();
	}
	
	private void FixedUpdate()
	{
		fc++;

		// The anchor is toggled only on a change, not on every tick.
		if(isPressed != ingameTouch.touchScreen.isPressed)
		{
			isPressed = ingameTouch.touchScreen.isPressed;
			anchorObj.SetActive(isPressed);
		}

		int targetIndex = 0;

		if(isPressed == true)
		{
			Vector3 basePos = ingameTouch.forUI.StartPos;
			Vector3 endPos = ingameTouch.forUI.EndPos;

			// 方向のゆらぎの処理
			// フリック方向（もしくは左右対称方向）の算出

			int id1 = IngameDir8.GetIdBy((Vector2I)ingameTouch.touchScreen.DeltaPos);
			// id2 is the direction id of the negated drag delta, that is, the direction opposite
			// the drag.
			int id2 = IngameDir8.GetIdBy((Vector2I)ingameTouch.touchScreen.DeltaPos * -1);

			Vector2 dir = IngameDir8.GetXY_By(id1).normalized;

			// A zero direction from the lookup would leave the rotation undefined, so it falls
			// back to up.
			if(dir == Vector2.zero)
			{
				dir = Vector2.up;
			}

			// 方向切り替えの処理

			foreach(var aroundArrow in aroundArrows)
			{
				// At power 0 all eight arrows show; at power 1 or more, the arrow pointing
				// opposite the drag (id == id2) is hidden.
				if(ingameTouch.powerIndex < 1)
				{
					aroundArrow.gameObject.SetActive(true);
				}
				else
				{
					aroundArrow.gameObject.SetActive(aroundArrow.id != id2);
				}
			}

			// 方向のゆらぎの処理

			curDir = Vector2.Lerp(curDir, dir, 0.25f);

			// curDir has just moved 25% of the way toward dir. Its XY is laid onto the XZ plane,
			// negated, and turned into a yaw, and that yaw is negated as a Z rotation. For
			// example, curDir (0,1) gives a look vector (0,0,-1), a yaw of 180 and a Z rotation of
			// -180.
			var localRotation = Quaternion.Euler(0, 0, Quaternion.LookRotation(-new Vector3(curDir.x, 0, curDir.y)).eulerAngles.y * -1);

			// 方向切り替えの処理

			anchorObj.transform.localPosition = basePos;
			rotationAnchorObj.transform.localRotation = localRotation;

			// 矢印発動方向の左右の移動量による表情

			targetIndex = ingameTouch.powerIndex;
		}

		// 移動速度レベルと矢印威力レベルによる矢印切り替え処理
		
		swipeArrow.SetMoveSpeed(SingletonMonoBehaviour<SaveManager>.Instance.SaveData.userConfig.speedType);
		// Both calls run on every tick, pressed or not; SwipeArrow ignores values that have not
		// changed.
		swipeArrow.SetPowerIndex(ingameTouch.powerIndex);

		// 表情切り替え処理

		targetIndex = Mathf.Clamp(targetIndex, 0, spriteNames.Length - 1);

		// Every fourth tick the face moves one step toward the target. For example, going from 0
		// to 3 takes three steps, or 12 ticks, and releasing the press walks it back to 0 the same
		// way.
		if((fc & 3) == 0)
		{
			int spriteDelta = targetIndex - spriteIndex;

			if(spriteDelta != 0)
			{
				spriteIndex += (int)Mathf.Sign(spriteDelta);
			}

			faceSprite.SetSprite(spriteNames[spriteIndex]);
		}
	}

	// Classes

	/// <summary>
	/// スワイプ矢印の処理が全部入ってるクラス。
	/// </summary>
	private class SwipeArrow : MonoBehaviour
	{
		/// <summary>
		/// Rows are move-speed levels 1..3 and columns are power levels 1..4. Each Style gives a
		/// body sprite, a head child name (empty for level 1, meaning no head) and the head's local
		/// Y.
		/// </summary>
		private readonly Style[][] LvStyles =
		{
			// 速度Lv.1用

			new Style[]
			{
				new Style("cont_05_arrow_lv_01_01", string.Empty, 60),
				new Style("cont_05_arrow_lv_01_02", string.Empty, 90),
				new Style("cont_05_arrow_lv_01_03", string.Empty, 130),
				new Style("cont_05_arrow_lv_01_04", string.Empty, 180),
			},
			
			// 速度Lv.2用
			
			new Style[]
			{
				new Style("cont_05_arrow_lv_02_01", "cont_05_arrow_lv_02_opt", 60),
				new Style("cont_05_arrow_lv_02_02", "cont_05_arrow_lv_02_opt", 90),
				new Style("cont_05_arrow_lv_02_03", "cont_05_arrow_lv_02_opt", 130),
				new Style("cont_05_arrow_lv_02_04", "cont_05_arrow_lv_02_opt", 180),
			},
			
			// 速度Lv.3用
			
			new Style[]
			{
				new Style("cont_05_arrow_lv_03_01", "cont_05_arrow_lv_03_opt", 60),
				new Style("cont_05_arrow_lv_03_02", "cont_05_arrow_lv_03_opt", 90),
				new Style("cont_05_arrow_lv_03_03", "cont_05_arrow_lv_03_opt", 130),
				new Style("cont_05_arrow_lv_03_04", "cont_05_arrow_lv_03_opt", 180),
			},
		};

		private Style[]
			styles;

		public GameObject
			bodyObj;

		public tk2dSprite
			bodySprite;

		public GameObject
			headsObj;

		public GameObject
			headObj;

		private int
			curMoveSpeedIndex;

		private int
			curPowerIndex;

		// 初期化

		public void Setup()
		{
			// -1 matches no real index, so the first SetMoveSpeed and SetPowerIndex calls always
			// apply.
			curMoveSpeedIndex = -1;
			curPowerIndex = -1;

			bodyObj = transform.FindChild("body").gameObject;
			bodySprite = bodyObj.GetComponentWithAssert<tk2dSprite>();

			// Heads are stored under this inactive container; the selected head is moved out to
			// the container's parent so that only it shows.
			headsObj = transform.FindChild("heads").gameObject;
			headsObj.SetActive(false);
			
			// 移動速度、矢印威力の初期設定を値する。
			
			SetMoveSpeed(SingletonMonoBehaviour<SaveManager>.Instance.SaveData.userConfig.speedType);
		}

		// 外部委託

		/// <summary>
		/// スワイプ矢印のプレハブの内容を、指定の移動速度に合わせる。
		/// </summary>
		public void SetMoveSpeed(int moveSpeed)
		{
			// Speed is clamped to 1..3 and becomes index 0..2; for example, speed 5 becomes 3,
			// which gives index 2.
			moveSpeed = Mathf.Clamp(moveSpeed, 1, 3);

			int selectIndex = Mathf.Clamp(moveSpeed - 1, 0, LvStyles.Length - 1);

			if(curMoveSpeedIndex == selectIndex)
			{
				return;
			}

			curMoveSpeedIndex = selectIndex;

			styles = LvStyles[selectIndex];

			// 値をリセットする。
			curPowerIndex = -1;

			// Because the cached power was reset just above, this call always runs and hides the
			// body and head. The next FixedUpdate then reapplies the touch's power with the new
			// speed's styles.
			SetPowerIndex(0);
		}

		// 内部処理

		private void DeactivateHead()
		{
			// Putting the head back under the inactive heads container hides it, and headObj is
			// cleared so it is not moved twice.
			if(headObj != null)
			{
				headObj.transform.parent = headsObj.transform;
				headObj = null;
			}
		}

		/// <summary>
		/// An empty head name or a missing child leaves no head shown, because the previous head
		/// has already been put away.
		/// </summary>
		private void ActivateHead(Style style)
		{
			DeactivateHead();

			if(string.IsNullOrEmpty(style.headObjName))
			{
				return;
			}

			var transform = headsObj.transform.FindChild(style.headObjName);

			if(transform == null)
			{
				return;
			}

			headObj = transform.gameObject;

			headObj.transform.parent = headsObj.transform.parent;
			headObj.SetActive(true);

			headObj.transform.SetLocalPositionY(style.headY);
		}

		/// <summary>
		/// 矢印の威力レベルを更新する。
		/// </summary>
		public void SetPowerIndex(int powerIndex)
		{
			// An unchanged power leaves the body sprite and head as they are.
			if(curPowerIndex == powerIndex)
			{
				return;
			}

			curPowerIndex = powerIndex;

			if(powerIndex == 0)
			{
				DeactivateHead();

				bodyObj.SetActive(false);
			}
			else
			{
				// Power 1..4 maps to style 0..3 and higher values clamp to 3; for example, power 6
				// uses the fourth style.
				int selectIndex = Mathf.Clamp(powerIndex - 1, 0, styles.Length - 1);

				var style = styles[selectIndex];

				bodyObj.SetActive(true);
				bodySprite.SetSprite(style.spriteName);

				ActivateHead(style);
			}
		}

		// Classes

		/// <summary>
		/// 威力の表現に用いるスタイル。
		/// </summary>
		private class Style
		{
			public readonly string
				spriteName;

			public readonly string
				headObjName;

			public readonly int
				headY;

			public Style(string _spriteName, string _headObjName, int _headY)
			{
				spriteName = _spriteName;
				headObjName = _headObjName;
				headY = _headY;
			}
		}
	}

	/// <summary>
	/// Marker on each direction arrow; FixedUpdate compares its id with the opposite-drag id.
	/// </summary>
	private class AroundAllow : MonoBehaviour
	{
		public int
			id;

		public Vector2I
			vec;
	}
}
