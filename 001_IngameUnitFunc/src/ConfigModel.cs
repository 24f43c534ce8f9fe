/*
 * Holds tunable input, timing, visibility and debug settings as public serializable fields. Reset
 * writes a default into every field. Until Reset runs or the fields are deserialized, they keep
 * the C# zero and false defaults. SqrDragStartDistance is derived from dragStartDistance.
 */
using System;
using UnityEngine;

[Serializable]
public class ConfigModel : SubInstanceOf<GameRuleManager, ConfigModel>
{
	/// <summary>
	/// Exclusive upper bound for controlVersion. Reset picks ControlVersionMax - 1, which is 3, the
	/// highest value below this bound.
	/// </summary>
	public const int ControlVersionMax = 4;

	public int enemyCountPerRoom;

	public float dragStartDistance;
	public float unitViewPointDistance;
	public float inputSwitchTouchSec;
	public float unitViewPointOffsetY;
	public float dirInputThreshold;

	public int controlVersion;

	public float unitFocusDelaySec;
	public float unitPreForwardDelaySec;
	public float unitPostForwardDelaySec;
	public float unitPreAttackDelaySec;
	public float unitPostAttackDelaySec;
	public float unitPostFuncDelaySec;
	public float unitPreBackwardDelaySec;
	public float unitPostBackwardDelaySec;

	public bool isUnitActionSequential;
	public bool isEnableAutoCurve;

	public bool isMoveAndAttack;
	public bool isTapAttack;

	public bool isTrapVisible;
	public bool isEnemyEggVisibleInMinimap;

	public float damageEffectSec;

	public int debugUnitDropId;
	public int isEnableTimeoutEmulation;
	public int nextTimeout;

	public bool isSkipFinishRequest;

	public float oneMoveInterval;

	public float swipeLevelLimit;

	//******************************
	public void Reset()
	{
		enemyCountPerRoom = 30;

		dragStartDistance = 64.0f;
		unitViewPointDistance = 0.0f;
		inputSwitchTouchSec = 0.5f;
		unitViewPointOffsetY = 0.0f;
		dirInputThreshold = 0.3f;

		controlVersion = ControlVersionMax-1;


		unitFocusDelaySec = 0.1f;
		unitPreForwardDelaySec = 0.0f;
		unitPostForwardDelaySec = 0.0f;
		unitPreAttackDelaySec = 0.1f;
		unitPostAttackDelaySec = 0.0f;
		unitPostFuncDelaySec = 0.0f;
		unitPreBackwardDelaySec = 0.0f;
		unitPostBackwardDelaySec = 0.0f;
		isUnitActionSequential = false;
		isEnableAutoCurve = true;
		isMoveAndAttack = false;
		isTapAttack = false;

		isTrapVisible = false;
		isEnemyEggVisibleInMinimap = false;

		damageEffectSec = 0.5f;

		debugUnitDropId = 0;
		isEnableTimeoutEmulation = 0;
		nextTimeout = 0;

		isSkipFinishRequest = false;

		oneMoveInterval = 1.0f;

		swipeLevelLimit = 200f;
	}

	/// <summary>
	/// Squared drag threshold, 64 * 64 = 4096 with the defaults, so it can be compared with a
	/// squared length without taking a square root.
	/// </summary>
	public float SqrDragStartDistance{ get{ return dragStartDistance * dragStartDistance; } }
}
