/// <summary>
/// Groups the integer ids used by unit functions: function types and their subtypes, dress
/// durations, move function ids, target find conditions, gain relations, damage shapes, attack
/// spread types and action types. Only DamageShape and AtkRangeSpreadType are enums; the rest are
/// plain int constants, so ids from different groups can share a value. The two dress matchers
/// classify subtype ids by range, and IsSoloTarget checks find condition types against a fixed
/// list.
/// </summary>
public class UnitFuncConst
{
	#region FuncType
	public static class FuncType
	{
		/// <summary>
		/// These ids are not contiguous: 5, 11 to 14 and 17 to 20 have no name here.
		/// </summary>
		public const int None	= 0;
		public const int Damage = 1;
		public const int Heal	= 2;
		public const int Dress	= 3;
		public const int Death	= 4;
		public const int Undress	= 6;
		public const int Revival	= 7;
		public const int Drain	= 8;
		public const int Suicide = 9;
		public const int KnockBack	= 10;
		public const int TurnCntUp	= 15;
		public const int TurnCntDown	= 16;
		public const int Warp = 21;
		public const int Alerm = 22;
		public const int ApHeal	= 23;
		public const int ApDamage	= 24;
		public const int AddUnitOverSelf = 25;
		public const int PositionSwap = 26;
		public const int ShowMimic = 27;
		public const int SummonUnit = 28;
		public const int SetTrap = 29;
		public const int RandomRepeatDamage = 30;
		public const int ReverseKnockBack = 31;

		// The same ids under the names BaseUnitFunc uses.
		public const int HP_HEAL = Heal;
		public const int AVOID_UP = Dress;
		public const int DEATH_SHOT = Death;
		public const int REVIVE = Revival;
		/// <summary>
		/// DIE_AFTER and DIE_AFTER_SELECTABLE both equal Suicide (9), so the two cannot be told
		/// apart by value.
		/// </summary>
		public const int DIE_AFTER = Suicide;
		public const int DIE_AFTER_SELECTABLE = Suicide;
		public const int AP_GAIN = ApHeal;
		public const int RAND = RandomRepeatDamage;
	}
	#endregion FuncType



	#region FuncSubTypes
	public static class FuncSubType
	{
		/// <summary>
		/// Subtype ids repeat across function types: HealNormal and UndressAll are both 0, and the
		/// undress ids for poison, sleep and palsy equal the matching dress ids. A subtype only has
		/// meaning together with its function type.
		/// </summary>
		public const int HealNormal = 0;
		public const int HealOver	= 1;

		/// <summary>
		/// The thousands digit groups dress subtypes, and the matchers below test it by rounding an
		/// id down to a multiple of 1000.
		/// </summary>
		public const int DressAtkUp	= 1001;
		public const int DressDfsUp	= 1002;
		public const int DressHitProbUp	= 1003;
		public const int DressAvoidProbUp	= 1004;
		public const int DressInturnActCntUp	= 1005;
		public const int DressAngry	= 1006;
		public const int DressHpLimitUp	= 1007;
		public const int DressApLimitUp	= 1008;
		public const int DressHpAndApLimitUp	= 1009;
		public const int DressInturnMoveCntUp	= 1010;
		public const int DressRepeatTimeUp	= 1011;
		public const int DressParamUpByDecreaseHp = 1012;
		public const int DressParamUpByDecreaseAp = 1013;
		public const int DressPowerUpByKill = 1014;

		/// <summary>
		/// Each 00 and 99 pair bounds a range of ids, for example 1100 to 1199, rather than naming
		/// a single effect.
		/// </summary>
		public const int DressDamageRevUp00	= 1100;
		public const int DressDamageRevUp99	= 1199;

		public const int DressElemRevUp00	= 1200;
		public const int DressElemRevUp99	= 1299;

		public const int DressAtkDown	= 2001;
		public const int DressDfsDown	= 2002;
		public const int DressHitProbDown	= 2003;
		public const int DressAvoidProbDown	= 2004;
		public const int DressInturnActCntDown	= 2005;
		public const int DressRepeatTimeDown	= 2011;
		public const int DressParamDownByDecreaseHp	= 2012;
		public const int DressParamDownByDecreaseAp = 2013;

		public const int DressDamageRevDown00	= 2100;
		public const int DressDamageRevDown99	= 2199;

		public const int DressElemRevDown00	= 2200;
		public const int DressElemRevDown99	= 2299;

		public const int DressRegen	= 3001;
		public const int DressFly	= 3003;
		public const int DressIgnoreAll	= 3004;
		public const int DressShowTrap	= 3005;
		public const int DressCounterFunc	= 3006;
		public const int DressDrain	= 3007;

		public const int DressPoison	= 4001;
		public const int DressBanSAct	= 4002;
		public const int DressBanMove	= 4003;
		public const int DressSleep	= 4004;
		public const int DressPalsy	= 4005;
		public const int DressConfusion	= 4006;
		public const int DressDarkness	= 4009;
		public const int DressApDamageEveryTurn	= 4012;
		public const int DressNeedApPlus	= 4013;
		public const int DressChangeElem	= 4014;
		public const int DressApZero	= 5001;

		public const int DressChangeAtkRange	= 5002;

		/// <summary>
		/// These ranges have five digits, so dividing by 1000 gives 10 to 29, and neither matcher
		/// below accepts them.
		/// </summary>
		public const int DressDressAvoidProbUp00 = 10000;
		public const int DressDressAvoidProbUp99 = 19999;

		public const int DressDressAvoidProbDown00 = 20000;
		public const int DressDressAvoidProbDown99 = 29999;

		public const int UndressAll	= 0;
		public const int UndressPoison	= 4001;
		public const int UndressSleep	= 4004;
		public const int UndressPalsy	= 4005;

		public const int UndressGroup00	= 9000;
		public const int UndressNegariveGroup1	= 9001;
		public const int UndressPositiveGroup1	= 9002;
		public const int UndressGroup99	= 9999;
	}

	/// <summary>
	/// Heal subtypes under the names BaseUnitFunc uses.
	/// </summary>
	public static class HealSubType
	{
		public const int HP = FuncSubType.HealNormal;
		public const int HP_LIMIT_OVER = FuncSubType.HealOver;
	}

	/// <summary>
	/// Keys of UnitDressAvoidProvMap: a dress type, or COMMON for avoiding every dress (the
	/// avoid-up id 10000 maps back to 0).
	/// </summary>
	public static class AvoidProvSubType
	{
		public const int COMMON = FuncSubType.DressDressAvoidProbUp00 - 10000;
	}

	public static bool DressMatcherNegativeGroup1(int dressType)
	{
		// dressType / 1000 * 1000 drops the last three digits, so 4001 to 4999 match: 4006 gives
		// 4000 and is true, and 5001 gives 5000 and is false.
		return (dressType / 1000 * 1000) == (FuncSubType.DressPoison / 1000 * 1000);
	}

	public static bool DressMatcherPositiveGroup1(int dressType)
	{
		// Accepts 1000 to 1999 and 3000 to 3999, including the DressDamageRevUp and DressElemRevUp
		// ranges, while 2001 and 10000 are rejected.
		if ((dressType / 1000 * 1000) == (FuncSubType.DressAtkUp / 1000 * 1000)) {
			return true;
		}

		if ((dressType / 1000 * 1000) == (FuncSubType.DressRegen / 1000 * 1000)) {
			return true;
		}

		return false;
	}
	#endregion FuncSubTypes



	#region DressDurationType
	public static class DressDurationType
	{
		public const int None = 0;
		public const int Infinity = 1;
		public const int AnyActCnt = 11;
		public const int StandActCnt = 12;
		public const int FireCnt = 13;
		public const int InRoom = 21;
		public const int InFloor = 22;
		public const int InSector = 23;
		public const int InPanel = 24;
	}
	#endregion DressDurationType

	public static class UnitFuncIds
	{
		public const int Default = 0;
		/// <summary>
		/// MoveFuncMin and MoveFuncMax bound 1000 to 1999, a range that also contains
		/// ResetCountDown and the StartCountDown ids 1101 to 1199.
		/// </summary>
		public const int MoveFuncMin = 1000;
		public const int MoveFuncMax = 1999;
		public const int Stop = 1001;
		public const int Walk1 = 1002;
		public const int Walk2 = 1003;
		public const int Walk3 = 1004;
		public const int WalkTraceRepeat2 = 1005;
		public const int WalkTraceRepeat3 = 1006;
		public const int WalkRunAwayRepeat2 = 1007;
		public const int WalkRunAwayRepeat3 = 1008;
		public const int WalkRandomRepeat2 = 1009;
		public const int WalkRandomRepeat3 = 1010;
		public const int WalkToOtherRoom = 1011;
		public const int WalkCrossTypee = 1012;
		public const int EscapeDungeon = 1013;

		public const int ResetCountDown = 1100;
		/// <summary>
		/// StartCountDownMin and StartCountDownMax bound a range of ids, not a single function.
		/// </summary>
		public const int StartCountDownMin = 1101;
		public const int StartCountDownMax = 1199;
	}

	public static class UnitFindCondType
	{
		/// <summary>
		/// Values are grouped by tens: 1 to 6 elements, 11 to 14 HP, 21 to 24 attack, 31 to 34
		/// defense, 41 to 44 AP, 45 and 46 rates, 51 and 52 life state, then 62 and 70 to 72 for
		/// target picking.
		/// </summary>
		public const int None	= 0;
		public const int ElemFire	= 1;
		public const int ElemWood	= 2;
		public const int ElemEarth	= 3;
		public const int ELemThunder	= 4;
		public const int ElemWater	= 5;
		public const int ElemMulti	= 6;
		public const int HpMax	= 11;
		public const int HpMin	= 12;
		public const int HpGteq	= 13;
		public const int HpLteq	= 14;
		public const int AtkMax	= 21;
		public const int AtkMin	= 22;
		public const int AtkGteq	= 23;
		public const int AtkLteq	= 24;
		public const int DfsMax	= 31;
		public const int DfsMin	= 32;
		public const int DfsGteq	= 33;
		public const int DfsLteq	= 34;
		public const int ApMax	= 41;
		public const int ApMin	= 42;
		public const int ApGteq	= 43;
		public const int ApLteq	= 44;
		public const int HpMinRate	= 45;
		public const int ApMinRate	= 46;

		public const int Alive	= 51;
		public const int Dead	= 52;

		public const int RandomOne	= 62;
		public const int ActorOnly	= 70;
		public const int IgnoreActor	= 71;
		public const int LeaderOnly	= 72;

		public static bool IsSoloTarget(int typ)
		{
			// True only for these five types; ApMax, LeaderOnly and every Min, Gteq or Lteq type
			// return false.
			switch (typ) {
			case HpMax:
			case AtkMax:
			case DfsMax:
			case RandomOne:
			case ActorOnly:
				return true;

			default:
				return false;
			}
		}
	}

	public static class GainRelationType
	{
		public const int None = 0;
		//  - {actor}
		public const int AtkFactor = 1;//攻/防/HP/AP
		//  - {target}
		public const int Fixed = 2;//固定値
		public const int TargetXMax = 3;//防無視
		public const int TargetAtk = 4;//攻
		public const int TargetDfs = 5;//防
		public const int TargetAp = 6;//AP
		public const int TargetHpMax = 7;//HP（上限値）
		public const int TargetApMax = 8;//AP（上限値）
		public const int TargetHp = 9;//HP（現在値）
		public const int TargetAddDamage = 10;//ダメージ固定値
		public const int RandomGain = 11;//範囲指定、防御無視有り　{手数}
	}

	public enum DamageShape
	{
		/// <summary>
		/// DamageShapeExt.ToListIndex subtracts 1 from these values, so Slash is settings index 0
		/// and None maps to -1.
		/// </summary>
		None	= 0,
		Slash	= 1,
		Knock	= 2,
		Bleath	= 3,
		Magic	= 4,
		Arrow	= 5,
		Bomb	= 6,
		Poison	= 7,
	}

	public enum AtkRangeSpreadType
	{
		/// <summary>
		/// UnitAtkRangeMasterModel reads a stored None as Rain.
		/// </summary>
		None = 0,
		Rain = 1,
		Arrow = 2,
		Laser = 3,
	}

	public class ActionType
	{
		public const int None = 0;	// 行動なし
		public const int Normal = 1;	// 通常攻撃
		public const int Skill = 2;	// スキル
		public const int Trap = 3;	// トラップ
		public const int Move = 4;	// 移動
	}
}
