/*
 * Holds one damage event's piece id, prior HP, damage and combo count for scoring. Set leaves
 * comboCount unchanged, while ClearInfo zeroes all four.
 */
using UnityEngine;

public class TakeDamageInfoForScore
{
	public int stagePieceId;
	public int beforeHp;
	public int comboCount;
	public int takeDamage;

	public void Set(int _stagePieceId, int _beforeHp, int _takeDamage)
	{
		stagePieceId = _stagePieceId;
		beforeHp = _beforeHp;
		takeDamage = _takeDamage;
	}

	public void ClearInfo()
	{
		stagePieceId = 0;
		beforeHp = 0;
		comboCount = 0;
		takeDamage = 0;
	}
}
