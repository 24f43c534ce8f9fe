/*
 * Adds schedule checks and display text to a bonus event master row; InSchedule and remainText
 * read the JST clock from the DateTimeManager singleton, which must exist before either is used.
 */
using UnityEngine;
using Types;

public class BonusEventMasterModel : BonusEventMasterBaseModel
{
	//初期値
	public const int UnitBonus_Start = 1;
	public const int UnitBonus_MaterialExp = 1;     // 素材経験値バフ
	public const int UnitBonus_CompoundCost = 2;    // 合成コスト減少
	public const int UnitBonus_FusionCost = 3;      // 交配コスト減少
	public const int UnitBonus_EvolveCost = 4;      // 輪廻コスト減少
	public const int QuestBonus_Start = 11;
	public const int QuestBonus_PlayerExp = 11;		// プレイヤー経験値バフ
	public const int QuestBonus_UnitExp = 12;       // ユニット経験値バフ
	public const int QuestBonus_Coin = 14;			// コインバフ

	/// <summary>Bonus event targets: the unit bonuses above are target 1.</summary>
	public static class BONUS
	{
		public const int STRENGTHEN = 1;
	}

	/// <summary>
	/// 「さらなる饗宴」用のテキストID．
	/// 0は「無効」を表す。
	/// </summary>
	public static readonly int[] QuestSelectBonusEventIds = new int[] {
		16002,	// None
		16003,	// MatExp
		16004,	// UnitExp
		16005,	// Trap
		16006,	// Cost
		16007,	// Coin
		16008,	// ExpStone
		16009,	// Evolve
		16010,	// Fusion
	};

	// コンストラクタ
	public BonusEventMasterModel() { }

	// コンストラクタ
	public BonusEventMasterModel(BonusEventMasterBaseModel baseModel): base(baseModel) { }

	// 開催中か
	public bool InSchedule {
		get {
			bool between = DateTimeHelper.IsInRange (SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst, startAt, endAt);
			// A week of 0 matches every week; any other value must equal BorderWeekInt.
			bool week = this.week == 0 || this.week == SingletonMonoBehaviour<DateTimeManager> .Instance.BorderWeekInt;
			return between && week;
		}
	}

	// テキストを返す
	public string bonusText {
		get {
			// The index is bonusType minus 11: bonusType 12 reads 16003, and bonusMag 150 is
			// formatted as 1.5. A bonusType below 11 or above 19 falls outside the nine entries
			// and throws.
			return string.Format(TextHelper.Get(QuestSelectBonusEventIds[bonusType-QuestBonus_Start]), (float)bonusMag / 100.0f);
		}
	}

	public string remainText
	{
		get
		{
			// Without an end time the text is empty.
			if(endAt == null) return string.Empty;
			var now = SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst;
			// Once endAt has passed, fixed text 10008 replaces the countdown.
			if(now >= endAt.Value) return TextHelper.Get(10008);

			if(week == 0)
			{
				return TextHelper.Get(10009) + DateTimeFormatHelper.ToAutoDHM(endAt.Value - now);
			}
			else
			{
				// Weekly events count down to the next border time instead of to endAt.
				return TextHelper.Get(10009) + DateTimeFormatHelper.ToAutoDHM(SingletonMonoBehaviour<DateTimeManager>.Instance.NextBorderTime - now);
			}
		}
	}
}
