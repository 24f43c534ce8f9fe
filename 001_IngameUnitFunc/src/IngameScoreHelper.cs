/*
 * Computes the score for one attack from each hit target's damage record, and exposes the combo,
 * chain and overkill bonus rates read from the settings singleton. Hit damage is capped at the
 * target's HP before the hit, except for obstacles and pieces with IsCreateByFunc set, which score
 * full damage but earn no combo bonus and no chain count. Combo rates add up per hit, the chain
 * rate is added once per attack, and overkill damage is added with its own rate.
 */
using System.Collections.Generic;
using UnityEngine;

public static class IngameScoreHelper
{
	#region Public
	public static int GetAllScore(List<int> attackedIds, IngamePlayerUnitPieceController player)
	{
		var damageInfoList = new List<TakeDamageInfoForScore>();

		foreach (int id in attackedIds)
			damageInfoList.Add(IngameSceneController.Instance.unitManager.GetPiece(id).TakeDamageInfo);

		// Bonuses are dropped when the player's dresser has dress 5001; the result is floored to
		// an int.
		var allowConvert = !player.Dresser.HasDress(5001);

		var score = GetScore(damageInfoList, allowConvert);
		return Mathf.FloorToInt(score);
	}
	#endregion

	#region Getter
	private static float GetScore(List<TakeDamageInfoForScore> damageInfoList, bool canGetBonus=true)
	{
		var score = 0.0f;
		var bonusRate = 0.0f;
		var chainCount = 0;

		foreach (var info in damageInfoList)
		{
			var target = IngameSceneController.Instance.unitManager.GetPiece(info.stagePieceId);
			var isFixedScore = (target.AsObstacle != null || target.IsCreateByFunc);
			var simpleScore = GetSimpleScore(info, isFixedScore);
			var bonus = GetComboBonusRate(info.comboCount);

			if (isFixedScore)
				bonus = 0.0f;
			else
				chainCount++;

			score += simpleScore;
			bonusRate += bonus;
		}

		bonusRate += GetChainBonusRate(chainCount);

		var overKillDamage = GetScoreByOverkillBonus(damageInfoList);

		// Example: hit scores totalling 100, a summed bonus rate of 0.3 and overkill of 20 give
		// 100 + 20 + 30 = 150; without bonus only 100 remains.
		var convertedScore = (score + overKillDamage) + (score * bonusRate);

		if (!canGetBonus)
			convertedScore = score;

		return convertedScore;
	}

	public static float GetChainBonusRate(int chainCount)
	{
		var settings = SingletonMonoBehaviour<SettingManager>.Instance.Settings;
		var rates = settings.ingame_ScoreChainRates;
		var clampMax = rates.Length;
		// Chains longer than the table use its last entry, e.g. with 3 rates a chain of 5 uses
		// rates[2]; zero chains give 0.
		var count = Mathf.Min(chainCount, clampMax);

		if (count > 0)
		{
			var rate = rates[count-1];
			return rate / 100.0f;
		}

		return 0;
	}

	public static float GetOverkillBonusRate()
	{
		var settings = SingletonMonoBehaviour<SettingManager>.Instance.Settings;
		var rates = settings.ingame_ScoreOverkillRate;
		return rates / 100.0f;
	}

	public static float GetComboBonusRate(int comboCount)
	{
		var settings = SingletonMonoBehaviour<SettingManager>.Instance.Settings;
		var maxRate = settings.ingame_ScoreComboMaxRate/100.0f;
		var levels = settings.ingame_ScoreComboLevels;
		var rates = settings.ingame_ScoreComboRates;
		
		// With mismatched tables the rate is just the first base rate times the count, clamped to
		// maxRate.
		if (levels.Length != rates.Length)
		{
			var debug = GetComboBaseRateByLevel(0);
			return Mathf.Clamp(debug * comboCount, 0.0f, maxRate);
		}

		// レベルによってコンボ数が変化
		var rawNum = 0.0f;
		// Each fully passed level adds its span times its base rate, the current level adds its
		// rate times the count above its start, and the sum is divided by 100. Example: levels
		// {0,5,10}, rates {2,4,6}, combo 7 is level 1: 5*2 + 2*4 = 18, giving 0.18 before the
		// clamp.
		var level = GetComboLevel(comboCount);

		if (level > 0)
		{
			for (int i = 1; i <= level; i++)
			{
				var levelNum = settings.ingame_ScoreComboLevels[i] - settings.ingame_ScoreComboLevels[i-1];
				var rate = GetComboBaseRateByLevel(i - 1);
				var num = levelNum * rate;
				rawNum += num;
			}
		}

		var costBase = settings.ingame_ScoreComboLevels[level];
		var rate2 = GetComboBaseRateByLevel(level) * (comboCount-costBase);
		rawNum += rate2;

		return Mathf.Clamp(rawNum/100.0f, 0, maxRate);
	}

	/// <summary>
	/// Returns the highest index whose threshold the count strictly exceeds, else 0; with levels
	/// {0,5,10}, 5 gives 0 and 6 gives 1.
	/// </summary>
	public static int GetComboLevel(int comboCount)
	{
		var levels = SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingame_ScoreComboLevels;
		var length = levels.Length;

		for (int i = length-1; i >= 0; i--)
		{
			var index = i;

			if (comboCount > levels[i])
				return index;
		}

		return 0;
	}

	public static float GetComboBaseRateByLevel(int level)
	{
		var settings = SingletonMonoBehaviour<SettingManager>.Instance.Settings;
		var rates = settings.ingame_ScoreComboRates;

		if (rates.Length != settings.ingame_ScoreComboLevels.Length)
			level = 0;

		return rates[level];
	}

	private static float GetScoreByOverkillBonus(List<TakeDamageInfoForScore> damageInfoList)
	{
		var score = 0.0f;
		var rates = GetOverkillBonusRate();

		foreach (var info in damageInfoList)
		{
			var target = IngameSceneController.Instance.unitManager.GetPiece(info.stagePieceId);
			
			if (target.AsObstacle != null)
				continue;

			// Only non-obstacle targets that died from more damage than their HP count; e.g. 50
			// damage on 30 HP adds 20, and a 50% rate makes it 30.
			var overKillFlag = ((info.takeDamage > info.beforeHp) && target.IsDead);
			
			if (overKillFlag)
			{
				var overKillDamage = Mathf.Max(info.takeDamage - info.beforeHp, 0);
				score += overKillDamage;
			}
		}

		var convertedScore = score + (score * rates);

		return convertedScore;
	}

	private static int GetSimpleScore(TakeDamageInfoForScore info, bool isFixedScore=false)
	{
		// Fixed-score targets keep full damage; others are capped at HP before the hit, e.g. 50
		// damage on 30 HP scores 30.
		if ((info.beforeHp >= info.takeDamage) || isFixedScore)
			return info.takeDamage;
		else
			return info.beforeHp;
	}
	#endregion //Getter
}
