/*
 * Treats spawn trigger values as two runs of the enum, PlayerDistance0 to PlayerDistance5 and
 * TurnLag0 to TurnLag4. A trigger's distance or turn count is read as its offset from the first
 * value of its run.
 */
using UnityEngine;

/// <summary>
/// スポーントリガー種類のユーティリティ
/// </summary>
public static class UnitSpawnTriggerTypeExt
{
	/// <summary>
	/// IDの取得
	/// </summary>
	public static int Id(this UnitSpawnTriggerType self)
	{
		return (int)self;
	}

	/// <summary>
	/// 移動力による出現か判定
	/// </summary>
	public static bool IsPlayerDistance(this UnitSpawnTriggerType self)
	{
		return Id(self).IsInRange(Id(UnitSpawnTriggerType.PlayerDistance0), Id(UnitSpawnTriggerType.PlayerDistance5));
	}

	/// <summary>
	/// 移動力の取得
	/// </summary>
	public static int GetPlayerDistance(this UnitSpawnTriggerType self)
	{
		// No range check here, so call IsPlayerDistance first; any other trigger also yields an
		// offset.
		return Id(self) - Id(UnitSpawnTriggerType.PlayerDistance0);

	}

	/// <summary>
	/// ターン数による出現か判定
	/// </summary>
	public static bool IsTurnLag(this UnitSpawnTriggerType self)
	{
		return Id(self).IsInRange(Id(UnitSpawnTriggerType.TurnLag0), Id(UnitSpawnTriggerType.TurnLag4));
	}

	/// <summary>
	/// ターン数の取得
	/// </summary>
	public static int GetTurnInterval(this UnitSpawnTriggerType self)
	{
		return Id(self) - Id(UnitSpawnTriggerType.TurnLag0);
	}
}
