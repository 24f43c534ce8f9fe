/*
 * Holds a static table of equipment effect types keyed by id, each row with a sort order, an icon
 * name and a popup text key, filled once by the static constructor. It also offers helpers that
 * turn an effect id, or an IngameUnitFunc.Dress carrying one, into display strings, icon and text
 * keys and effect ids. Much of the logic reads meaning from the id itself: 1000s raise parameters,
 * 2000s lower them, 10000s and 20000s change status avoidance, and the remainder modulo 1000 marks
 * the damage and element resistance rows. The icon and text getters go through GetById and return
 * an empty string when an id has no row, while the name and effect-id helpers work from the id and
 * the Dress's prmValue or prmValue2 alone.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 装備効果マスタ
/// </summary>
public class DressType
{
	/// <summary>IDをキーとするテーブルインスタンスへの辞書参照</summary>
	public static readonly IDictionary<int, DressType> Dict = new SortedDictionary<int, DressType>();


	/// <summary>パラメータ名</summary>
	public static readonly string[] ParameterNames = new[] {
		TextHelper.Get(15023),
		TextHelper.Get(15024),
		TextHelper.Get(15025),
		TextHelper.Get(15026),
		TextHelper.Get(15027),
		TextHelper.Get(15028),
		TextHelper.Get(15029),
		TextHelper.Get(15030),
		TextHelper.Get(15031),
		TextHelper.Get(15032),
	};


	// Dress type ids the battle code names; the values are rows of the table below.
	public const int UnitMoveCntUp = UnitFuncConst.FuncSubType.DressInturnMoveCntUp;
	/// <summary>
	/// These constants take their values from UnitFuncConst.FuncSubType, so any change to a row or
	/// a range check below has to match whatever ids are defined there.
	/// </summary>
	public const int CounterAttack = UnitFuncConst.FuncSubType.DressCounterFunc;
	public const int Drain = UnitFuncConst.FuncSubType.DressDrain;
	public const int UnitSleep = UnitFuncConst.FuncSubType.DressSleep;
	public const int UnitChangeElem = UnitFuncConst.FuncSubType.DressChangeElem;
	public const int PominousSign = UnitFuncConst.FuncSubType.DressApZero;
	public const int UnitChangeAttackRange = UnitFuncConst.FuncSubType.DressChangeAtkRange;

	// Dress types that only the battle code sets and reads: no master row uses them, so they have
	// no row below and show no name or icon.
	public const int AttackUpAtSameRoom = 6001;
	public const int NoMoveAtSameRoom = 6002;
	public const int NoAiRoomMove = 6003;
	public const int UnitSummonLimitCount = 6004;
	public const int UnitSetAttackData = 6005;
	public const int UnitSummonOneTimeUseAllUnitSetAttackData = 6006;

	/// <summary>ID</summary>
	public int id;

	/// <summary>
	/// Display name of the row; the constructor fills it from GetDressTypeName(id), so it is empty
	/// for every id that method does not map.
	/// </summary>
	public string name;

	public int imageId;

	/// <summary>
	/// Equals the id for every row from 1001 through 5002 and is 0 for all the avoidance rows from
	/// 11001 upward.
	/// </summary>
	public int sortOrder;

	/// <summary>
	/// Asset name used by GetDressIconName and HasIcon; rows 1006 through 1009 pass string.Empty,
	/// so they have no icon.
	/// </summary>
	public string iconName;

	/// <summary>
	/// Text key returned by GetDressTextName for most types; many rows pass string.Empty here, and
	/// the HUD then gets an empty key.
	/// </summary>
	public string popupTextName;


	/// <summary>インスタンス化</summary>
	// ReSharper disable once ArrangeModifiersOrder
	private DressType(int _id, string _name, int _sortOrder, string _iconName, string _popupTextName)
	{
		id             = _id;
		// The display name comes from the id through GetDressTypeName; the name argument each row
		// passes is not stored. Parameter ids such as 1001 therefore get an empty name.
		name           = GetDressTypeName(_id);
		sortOrder      = _sortOrder;
		iconName       = _iconName;
		popupTextName = _popupTextName;
	}

	/// <summary>定数代入</summary>
	static DressType()
	{
		// Each row is added to Dict under its own id, so two rows must never share an id. Field
		// initializers run before this constructor body, so Dict and ParameterNames already exist
		// when the rows are built.
		Action<DressType> __ = record => { Dict.AddWithAssertUnique(record.id, record); };
		// Rows 1001 through 1014 raise a parameter; IsParamUp covers them because they lie between
		// 1000 and 1999.
		__(new DressType(1001, "攻撃力アップ",         1001, "dress_icon_atk_up",                 "dress_text_atk_up"));
		__(new DressType(1002, "防御力アップ",         1002, "dress_icon_dfs_up",                 "dress_text_dfs_up"));
		__(new DressType(1003, "命中率アップ",         1003, "dress_icon_dexterity_up",           "dress_text_hit_prob_up"));
		__(new DressType(1004, "回避率アップ",         1004, "dress_icon_avoidprobup",            "dress_text_avoidprobup"));
		__(new DressType(1005, "行動回数アップ",       1005, "dress_icon_inturn_act_cnt_up",      "dress_text_inturnactcntup"));
		__(new DressType(1006, "怒り",                1006, string.Empty,                         string.Empty));
		__(new DressType(1007, "HP上限増加",          1007, string.Empty,                         string.Empty));
		__(new DressType(1008, "AP上限増加",          1008, string.Empty,                         string.Empty));
		__(new DressType(1009, "HPAP上限増加",        1009, string.Empty,                         string.Empty));
		__(new DressType(1010, "移動回数増加",        1010, "dress_icon_any_act_count_up",        "dress_text_speed"));
		__(new DressType(1011, "リピートタイム増加",   1011, "dress_icon_repeat_time_up",          "dress_text_repeattimeup"));
		__(new DressType(1012, "発奮状態",            1012, "dress_icon_atk_up",                  "dress_text_crescendo"));
		__(new DressType(1013, "発奮状態",            1013, "dress_icon_atk_up",                  "dress_text_crescendo"));
		__(new DressType(1014, "テンションアップ",     1014, "dress_icon_atk_up",                  "dress_text_crescendo_02"));

		// The 1100s rows are damage resistance raises. Their remainder modulo 1000 lies between
		// 100 and 199, which makes GetChangeParamName show ParameterNames[7] for them.
		__(new DressType(1100, "ダメージ耐性アップ - すべて",   1100, "dress_icon_damage_rev_up", "dress_text_damagerevup"));
		__(new DressType(1101, "ダメージ耐性アップ - 斬撃",    1101, "dress_icon_damage_rev_up", string.Empty));
		__(new DressType(1102, "ダメージ耐性アップ - 打撃",    1102, "dress_icon_damage_rev_up", string.Empty));
		__(new DressType(1103, "ダメージ耐性アップ - ブレス",  1103, "dress_icon_damage_rev_up", string.Empty));
		__(new DressType(1104, "ダメージ耐性アップ - 魔法",    1104, "dress_icon_damage_rev_up", string.Empty));
		__(new DressType(1105, "ダメージ耐性アップ - 遠距離",  1105, "dress_icon_damage_rev_up", string.Empty));
		__(new DressType(1106, "ダメージ耐性アップ - ボム",    1106, "dress_icon_damage_rev_up", string.Empty));
		__(new DressType(1107, "ダメージ耐性アップ - 毒",      1107, "dress_icon_damage_rev_up", string.Empty));

		// Ids 1201 through 1205 fall in IsElemRevUp's range and have a remainder of 200 or more
		// modulo 1000. GetChangeParamName therefore puts an element prefix in front of their
		// parameter name.
		__(new DressType(1201, "属性耐性ダウン - 火",  1201, "dress_icon_damage_rev_up", string.Empty));
		__(new DressType(1202, "属性耐性ダウン - 水",  1202, "dress_icon_damage_rev_up", string.Empty));
		__(new DressType(1203, "属性耐性ダウン - 土",  1203, "dress_icon_damage_rev_up", string.Empty));
		__(new DressType(1204, "属性耐性ダウン - 木",  1204, "dress_icon_damage_rev_up", string.Empty));
		__(new DressType(1205, "属性耐性ダウン - 無",  1205, "dress_icon_damage_rev_up", string.Empty));

		// Lowering rows mirror the raise rows at id plus 1000 (1001 pairs with 2001).
		// GetChangeParamName and GetOneShotDressEffectId depend on that pairing.
		__(new DressType(2001, "攻撃力ダウン", 2001, "dress_icon_atk_down",           "dress_text_atk_down"));
		__(new DressType(2002, "防御力ダウン", 2002, "dress_icon_dfs_down",           "dress_text_dfs_down"));
		__(new DressType(2003, "命中率ダウン", 2003, "dress_icon_dexterity_down",     string.Empty));
		__(new DressType(2004, "回避率ダウン", 2004, "dress_icon_avoid_prob_down",    "dress_text_avoidprobdown"));
		__(new DressType(2005, "行動回数ダウン", 2005, "dress_icon_inturn_act_cnt_down","dress_text_inturnactcntdown"));
		__(new DressType(2011, "リピートタイム増加", 2011, "dress_icon_repeat_time_down",    "dress_text_repeattimedown"));
		__(new DressType(2012, "脱力状態", 2012, "dress_icon_atk_down", "dress_text_decrescendo"));
		__(new DressType(2013, "脱力状態", 2013, "dress_icon_atk_down", "dress_text_decrescendo"));


		// Mirror of the 1100 block one thousand higher, matched by IsDamageRevDown.
		__(new DressType(2100, "ダメージ耐性ダウン - すべて",   2100, "dress_icon_damage_rev_down", "dress_text_damagerevdown"));
		__(new DressType(2101, "ダメージ耐性ダウン - 斬撃",    2101, "dress_icon_damage_rev_down", string.Empty));
		__(new DressType(2102, "ダメージ耐性ダウン - 打撃",    2102, "dress_icon_damage_rev_down", string.Empty));
		__(new DressType(2103, "ダメージ耐性ダウン - ブレス",  2103, "dress_icon_damage_rev_down", string.Empty));
		__(new DressType(2104, "ダメージ耐性ダウン - 魔法",    2104, "dress_icon_damage_rev_down", string.Empty));
		__(new DressType(2105, "ダメージ耐性ダウン - 遠距離",  2105, "dress_icon_damage_rev_down", string.Empty));
		__(new DressType(2106, "ダメージ耐性ダウン - ボム",    2106, "dress_icon_damage_rev_down", string.Empty));
		__(new DressType(2107, "ダメージ耐性ダウン - 毒",      2107, "dress_icon_damage_rev_down", string.Empty));

		// Mirror of the 1201 block one thousand higher, matched by IsElemRevDown and given an
		// element prefix by GetChangeParamName.
		__(new DressType(2201, "属性耐性ダウン - 火",  2201, "dress_icon_damage_rev_down", string.Empty));
		__(new DressType(2202, "属性耐性ダウン - 水",  2202, "dress_icon_damage_rev_down", string.Empty));
		__(new DressType(2203, "属性耐性ダウン - 土",  2203, "dress_icon_damage_rev_down", string.Empty));
		__(new DressType(2204, "属性耐性ダウン - 木",  2204, "dress_icon_damage_rev_down", string.Empty));
		__(new DressType(2205, "属性耐性ダウン - 無",  2205, "dress_icon_damage_rev_down", string.Empty));

		// The 3000s rows are neither raises nor lowerings. GetDressTypeName,
		// GetOneShotDressEffectId and GetLoopDressEffectId handle several of them case by case.
		__(new DressType(3001, "自然HP回復",    3001, "dress_icon_regen",        "dress_text_regen"));
		__(new DressType(3002, "ステルス",      3002, "dress_icon_stealth",      string.Empty));
		__(new DressType(3003, "飛行",          3003, "dress_icon_fly",          string.Empty));
		__(new DressType(3004, "すべて無効",    3004, "dress_icon_ignore_all",   "dress_text_ignoreall"));
		__(new DressType(3005, "トラップ検知",  3005, "dress_icon_show_trap",    "dress_text_showtrap"));
		__(new DressType(3006, "カウンター",    3006, "dress_icon_counter",      "dress_text_atk_counter"));
		__(new DressType(3007, "ドレイン",      3007, "dress_icon_drain",        "dress_text_drain"));

		// The 4000s rows carry their own one-shot and loop effect ids; only 4001 and 4005 get a
		// nonzero loop effect.
		__(new DressType(4001, "毒",           4001, "dress_icon_poison",       "dress_text_poison"));
		__(new DressType(4002, "スキル封印",   4002, "dress_icon_ban_s_act",    "dress_text_bansact"));
		__(new DressType(4003, "金縛り",       4003, "dress_icon_ban_move",     "dress_text_hold"));
		__(new DressType(4004, "ねむり",       4004, "dress_icon_sleep",        string.Empty));
		__(new DressType(4005, "マヒ",         4005, "dress_icon_palsy",        "dress_text_palsy"));
		__(new DressType(4006, "混乱",         4006, "dress_icon_confusion",    string.Empty));
		__(new DressType(4009, "目潰し",       4009, "dress_icon_phantom",      "dress_text_blind"));
		__(new DressType(4012, "酸",           4012, "dress_icon_need_ap_plus", "dress_text_need_ap_plus_01"));
		__(new DressType(4013, "AP消費量増加", 4013, "dress_icon_need_ap_plus", "dress_text_need_ap_plus_02"));
		__(new DressType(4014, "属性チェンジ", 4014, "dress_icon_change_elem", "dress_text_change_elem"));

		// For 5002, GetDressTextName ignores this row's popup key and picks one from prmValue2.
		__(new DressType(5001, "攻撃力ダウン", 5001, "dress_icon_atk_down", string.Empty));
		__(new DressType(5002, "攻撃範囲変更", 5002, "dress_icon_change_atk_range", "dress_text_change_atk_range"));


		// ^^ ここから回避率系 ^^
		// 状態変化回避率アップ - > 攻撃力アップ
		__(new DressType(11001, "状態変化回避率アップ - > 攻撃力アップ", 0, "dress_icon_avoidprobup",   "dress_text_avoid_abnomalup"));
		// Avoidance-raise rows sit at the target effect's id plus 10000, so
		// GetDressTypeFromDressAvoidProbUp(11002) gives 1002. They all share one icon and one text
		// key.
		__(new DressType(11002, "状態変化回避率アップ - > 防御力アップ", 0, "dress_icon_avoidprobup",   "dress_text_avoid_abnomalup"));
		__(new DressType(11003, "状態変化回避率アップ - > 命中率アップ", 0, "dress_icon_avoidprobup",   "dress_text_avoid_abnomalup"));
		__(new DressType(11004, "状態変化回避率アップ - > 回避率アップ", 0, "dress_icon_avoidprobup",   "dress_text_avoid_abnomalup"));
		__(new DressType(11005, "状態変化回避率アップ - > 行動回数アップ", 0, "dress_icon_avoidprobup", "dress_text_avoid_abnomalup"));
		__(new DressType(11006, "状態変化回避率アップ - > アクション回数アップ", 0, "dress_icon_avoidprobup", "dress_text_avoid_abnomalup"));

		__(new DressType(11100, "状態変化回避率アップ - > ダメージ耐性アップ - すべて", 0, "dress_icon_avoidprobup", "dress_text_avoid_abnomalup"));
		__(new DressType(11101, "状態変化回避率アップ - > ダメージ耐性アップ - 斬撃", 0, "dress_icon_avoidprobup", "dress_text_avoid_abnomalup"));
		__(new DressType(11102, "状態変化回避率アップ - > ダメージ耐性アップ - 打撃", 0, "dress_icon_avoidprobup", "dress_text_avoid_abnomalup"));
		__(new DressType(11103, "状態変化回避率アップ - > ダメージ耐性アップ - ブレス", 0, "dress_icon_avoidprobup", "dress_text_avoid_abnomalup"));
		__(new DressType(11104, "状態変化回避率アップ - > ダメージ耐性アップ - 魔法", 0, "dress_icon_avoidprobup", "dress_text_avoid_abnomalup"));
		__(new DressType(11105, "状態変化回避率アップ - > ダメージ耐性アップ - 遠距離", 0, "dress_icon_avoidprobup", "dress_text_avoid_abnomalup"));
		__(new DressType(11106, "状態変化回避率アップ - > ダメージ耐性アップ - ボム", 0, "dress_icon_avoidprobup", "dress_text_avoid_abnomalup"));
		__(new DressType(11107, "状態変化回避率アップ - > ダメージ耐性アップ - 毒", 0, "dress_icon_avoidprobup", "dress_text_avoid_abnomalup"));

		// 状態変化回避率アップ - > 攻撃力ダウン
		__(new DressType(12001, "状態変化回避率アップ - > 攻撃力ダウン", 0, "dress_icon_avoidprobup",   "dress_text_avoid_abnomalup"));
		__(new DressType(12002, "状態変化回避率アップ - > 防御力ダウン", 0, "dress_icon_avoidprobup",   "dress_text_avoid_abnomalup"));
		__(new DressType(12003, "状態変化回避率アップ - > 命中率ダウン", 0, "dress_icon_avoidprobup",   "dress_text_avoid_abnomalup"));
		__(new DressType(12004, "状態変化回避率アップ - > 回避率ダウン", 0, "dress_icon_avoidprobup",   "dress_text_avoid_abnomalup"));
		__(new DressType(12005, "状態変化回避率アップ - > 行動回数ダウン", 0, "dress_icon_avoidprobup", "dress_text_avoid_abnomalup"));
		__(new DressType(12006, "状態変化回避率アップ - > アクション回数ダウン", 0, "dress_icon_avoidprobup", "dress_text_avoid_abnomalup"));

		__(new DressType(12100, "状態変化回避率アップ - > ダメージ耐性ダウン - すべて", 0, "dress_icon_avoidprobup", "dress_text_avoid_abnomalup"));
		__(new DressType(12101, "状態変化回避率アップ - > ダメージ耐性ダウン - 斬撃", 0, "dress_icon_avoidprobup", "dress_text_avoid_abnomalup"));
		__(new DressType(12102, "状態変化回避率アップ - > ダメージ耐性ダウン - 打撃", 0, "dress_icon_avoidprobup", "dress_text_avoid_abnomalup"));
		__(new DressType(12103, "状態変化回避率アップ - > ダメージ耐性ダウン - ブレス", 0, "dress_icon_avoidprobup", "dress_text_avoid_abnomalup"));
		__(new DressType(12104, "状態変化回避率アップ - > ダメージ耐性ダウン - 魔法", 0, "dress_icon_avoidprobup", "dress_text_avoid_abnomalup"));
		__(new DressType(12105, "状態変化回避率アップ - > ダメージ耐性ダウン - 遠距離", 0, "dress_icon_avoidprobup", "dress_text_avoid_abnomalup"));
		__(new DressType(12106, "状態変化回避率アップ - > ダメージ耐性ダウン - ボム", 0, "dress_icon_avoidprobup", "dress_text_avoid_abnomalup"));
		__(new DressType(12107, "状態変化回避率アップ - > ダメージ耐性ダウン - 毒", 0, "dress_icon_avoidprobup", "dress_text_avoid_abnomalup"));

		// 状態変化回避率アップ - > 三次効果
		__(new DressType(13001, "状態変化回避率アップ - > 自然HP回復", 0, "dress_icon_avoidprobup",   "dress_text_avoid_abnomalup"));
		// 13002 minus 10000 is 3002, so this row refers back to the 3000s block.
		__(new DressType(13002, "状態変化回避率アップ - > ステルス", 0, "dress_icon_avoidprobup",   "dress_text_avoid_abnomalup"));

		// 状態変化回避率アップ - > バッドステータス
		__(new DressType(14001, "状態変化回避率アップ - > 毒", 0, "dress_icon_avoidprobup",   "dress_text_avoid_abnomalup"));
		// The 14000s rows map back to the 4000s block by subtracting 10000; 14003 becomes 4003.
		__(new DressType(14002, "状態変化回避率アップ - > スキル封印", 0, "dress_icon_avoidprobup",   "dress_text_avoid_abnomalup"));
		__(new DressType(14003, "状態変化回避率アップ - > 金縛り", 0, "dress_icon_avoidprobup",   "dress_text_avoid_abnomalup"));
		__(new DressType(14004, "状態変化回避率アップ - > ねむり", 0, "dress_icon_avoidprobup",   "dress_text_avoid_abnomalup"));
		__(new DressType(14005, "状態変化回避率アップ - > マヒ", 0, "dress_icon_avoidprobup",   "dress_text_avoid_abnomalup"));
		__(new DressType(14006, "状態変化回避率アップ - > 混乱", 0, "dress_icon_avoidprobup",   "dress_text_avoid_abnomalup"));
		__(new DressType(14007, "状態変化回避率アップ - > アクション範囲1マス", 0, "dress_icon_avoidprobup",   "dress_text_avoid_abnomalup"));
		__(new DressType(14008, "状態変化回避率アップ - > ボム", 0, "dress_icon_avoidprobup",   "dress_text_avoid_abnomalup"));
		__(new DressType(14009, "状態変化回避率アップ - > 目潰し", 0, "dress_icon_avoidprobup",   "dress_text_avoid_abnomalup"));
		__(new DressType(14010, "状態変化回避率アップ - > 幻覚", 0, "dress_icon_avoidprobup",   "dress_text_avoid_abnomalup"));
		__(new DressType(14011, "状態変化回避率アップ - > トラップ検知", 0, "dress_icon_avoidprobup",   "dress_text_avoid_abnomalup"));

		// 状態変化回避率アップ - > 攻撃範囲
		__(new DressType(15001, "状態変化回避率アップ - > 攻撃力ダウン", 0, "dress_icon_avoidprobup",   "dress_text_avoid_abnomalup"));

		// 状態変化回避率アップ - >
		__(new DressType(19001, "状態変化回避率アップ", 0, "dress_icon_avoidprobup",   "dress_text_avoid_abnomalup"));

		// ^^ ここから回避率系 ^^
		// 状態変化回避率ダウン - > 攻撃力アップ
		__(new DressType(21001, "状態変化回避率ダウン - > 攻撃力アップ", 0, "dress_icon_avoidprobdown",   "dress_text_avoid_abnomaldown"));
		// Avoidance-lowering rows sit at the target effect's id plus 20000, so
		// GetDressTypeFromDressAvoidProbDown(21002) gives 1002.
		__(new DressType(21002, "状態変化回避率ダウン - > 防御力アップ", 0, "dress_icon_avoidprobdown",   "dress_text_avoid_abnomaldown"));
		__(new DressType(21003, "状態変化回避率ダウン - > 命中率アップ", 0, "dress_icon_avoidprobdown",   "dress_text_avoid_abnomaldown"));
		__(new DressType(21004, "状態変化回避率ダウン - > 回避率アップ", 0, "dress_icon_avoidprobdown",   "dress_text_avoid_abnomaldown"));
		__(new DressType(21005, "状態変化回避率ダウン - > 行動回数アップ", 0, "dress_icon_avoidprobdown", "dress_text_avoid_abnomaldown"));
		__(new DressType(21006, "状態変化回避率ダウン - > アクション回数アップ", 0, "dress_icon_avoidprobdown", "dress_text_avoid_abnomaldown"));

		__(new DressType(21100, "状態変化回避率ダウン - > ダメージ耐性アップ - すべて", 0, "dress_icon_avoidprobdown", "dress_text_avoid_abnomaldown"));
		__(new DressType(21101, "状態変化回避率ダウン - > ダメージ耐性アップ - 斬撃", 0, "dress_icon_avoidprobdown", "dress_text_avoid_abnomaldown"));
		__(new DressType(21102, "状態変化回避率ダウン - > ダメージ耐性アップ - 打撃", 0, "dress_icon_avoidprobdown", "dress_text_avoid_abnomaldown"));
		__(new DressType(21103, "状態変化回避率ダウン - > ダメージ耐性アップ - ブレス", 0, "dress_icon_avoidprobdown", "dress_text_avoid_abnomaldown"));
		__(new DressType(21104, "状態変化回避率ダウン - > ダメージ耐性アップ - 魔法", 0, "dress_icon_avoidprobdown", "dress_text_avoid_abnomaldown"));
		__(new DressType(21105, "状態変化回避率ダウン - > ダメージ耐性アップ - 遠距離", 0, "dress_icon_avoidprobdown", "dress_text_avoid_abnomaldown"));
		__(new DressType(21106, "状態変化回避率ダウン - > ダメージ耐性アップ - ボム", 0, "dress_icon_avoidprobdown", "dress_text_avoid_abnomaldown"));
		__(new DressType(21107, "状態変化回避率ダウン - > ダメージ耐性アップ - 毒", 0, "dress_icon_avoidprobdown", "dress_text_avoid_abnomaldown"));

		// 状態変化回避率ダウン - > 攻撃力ダウン
		__(new DressType(22001, "状態変化回避率ダウン - > 攻撃力ダウン", 0, "dress_icon_avoidprobdown",   "dress_text_avoid_abnomaldown"));
		__(new DressType(22002, "状態変化回避率ダウン - > 防御力ダウン", 0, "dress_icon_avoidprobdown",   "dress_text_avoid_abnomaldown"));
		__(new DressType(22003, "状態変化回避率ダウン - > 命中率ダウン", 0, "dress_icon_avoidprobdown",   "dress_text_avoid_abnomaldown"));
		__(new DressType(22004, "状態変化回避率ダウン - > 回避率ダウン", 0, "dress_icon_avoidprobdown",   "dress_text_avoid_abnomaldown"));
		__(new DressType(22005, "状態変化回避率ダウン - > 行動回数ダウン", 0, "dress_icon_avoidprobdown", "dress_text_avoid_abnomaldown"));
		__(new DressType(22006, "状態変化回避率ダウン - > アクション回数ダウン", 0, "dress_icon_avoidprobdown", "dress_text_avoid_abnomaldown"));

		__(new DressType(22100, "状態変化回避率ダウン - > ダメージ耐性ダウン - すべて", 0, "dress_icon_avoidprobdown", "dress_text_avoid_abnomaldown"));
		__(new DressType(22101, "状態変化回避率ダウン - > ダメージ耐性ダウン - 斬撃", 0, "dress_icon_avoidprobdown", "dress_text_avoid_abnomaldown"));
		__(new DressType(22102, "状態変化回避率ダウン - > ダメージ耐性ダウン - 打撃", 0, "dress_icon_avoidprobdown", "dress_text_avoid_abnomaldown"));
		__(new DressType(22103, "状態変化回避率ダウン - > ダメージ耐性ダウン - ブレス", 0, "dress_icon_avoidprobdown", "dress_text_avoid_abnomaldown"));
		__(new DressType(22104, "状態変化回避率ダウン - > ダメージ耐性ダウン - 魔法", 0, "dress_icon_avoidprobdown", "dress_text_avoid_abnomaldown"));
		__(new DressType(22105, "状態変化回避率ダウン - > ダメージ耐性ダウン - 遠距離", 0, "dress_icon_avoidprobdown", "dress_text_avoid_abnomaldown"));
		__(new DressType(22106, "状態変化回避率ダウン - > ダメージ耐性ダウン - ボム", 0, "dress_icon_avoidprobdown", "dress_text_avoid_abnomaldown"));
		__(new DressType(22107, "状態変化回避率ダウン - > ダメージ耐性ダウン - 毒", 0, "dress_icon_avoidprobdown", "dress_text_avoid_abnomaldown"));

		// 状態変化回避率ダウン - > 三次効果
		__(new DressType(23001, "状態変化回避率ダウン - > 自然HP回復", 0, "dress_icon_avoidprobdown",   "dress_text_avoid_abnomaldown"));
		// 23002 minus 20000 is 3002, the same target as 13002 but with the lowering icon and text.
		__(new DressType(23002, "状態変化回避率ダウン - > ステルス", 0, "dress_icon_avoidprobdown",   "dress_text_avoid_abnomaldown"));

		// 状態変化回避率ダウン - > バッドステータス
		__(new DressType(24001, "状態変化回避率ダウン - > 毒", 0, "dress_icon_avoidprobdown",   "dress_text_avoid_abnomaldown"));
		// The 24000s rows map back to the 4000s block by subtracting 20000; 24009 becomes 4009.
		__(new DressType(24002, "状態変化回避率ダウン - > スキル封印", 0, "dress_icon_avoidprobdown",   "dress_text_avoid_abnomaldown"));
		__(new DressType(24003, "状態変化回避率ダウン - > 金縛り", 0, "dress_icon_avoidprobdown",   "dress_text_avoid_abnomaldown"));
		__(new DressType(24004, "状態変化回避率ダウン - > ねむり", 0, "dress_icon_avoidprobdown",   "dress_text_avoid_abnomaldown"));
		__(new DressType(24005, "状態変化回避率ダウン - > マヒ", 0, "dress_icon_avoidprobdown",   "dress_text_avoid_abnomaldown"));
		__(new DressType(24006, "状態変化回避率ダウン - > 混乱", 0, "dress_icon_avoidprobdown",   "dress_text_avoid_abnomaldown"));
		__(new DressType(24007, "状態変化回避率ダウン - > アクション範囲1マス", 0, "dress_icon_avoidprobdown",   "dress_text_avoid_abnomaldown"));
		__(new DressType(24008, "状態変化回避率ダウン - > ボム", 0, "dress_icon_avoidprobdown",   "dress_text_avoid_abnomaldown"));
		__(new DressType(24009, "状態変化回避率ダウン - > 目潰し", 0, "dress_icon_avoidprobdown",   "dress_text_avoid_abnomaldown"));
		__(new DressType(24010, "状態変化回避率ダウン - > 幻覚", 0, "dress_icon_avoidprobdown",   "dress_text_avoid_abnomaldown"));
		__(new DressType(24011, "状態変化回避率ダウン - > トラップ検知", 0, "dress_icon_avoidprobdown",   "dress_text_avoid_abnomaldown"));

		// 状態変化回避率ダウン - > 攻撃範囲
		__(new DressType(25001, "状態変化回避率ダウン - > 攻撃力ダウン", 0, "dress_icon_avoidprobdown",   "dress_text_avoid_abnomaldown"));

		// 状態変化回避率ダウン - >
		__(new DressType(29001, "状態変化回避率ダウン", 0, "dress_icon_avoidprobdown",   "dress_text_avoid_abnomaldown"));}

	/// <summary>
	/// 種類データを装備効果タイプ名に変換
	/// NOTE:マスタテーブルで定義されている名前と、実際にゲーム内アイテムリスト欄や装備などで表示している文章は別物
	/// ですので、これは、一応使わないで下さい。DressUtil.csに専用の処理があります。
	/// </summary>
	/// <param name="dressTypeId">装備効果種類</param>
	public static string GetDressTypeName(int dressTypeId)
	{
		// The result starts empty and stays empty both for the parameter ids listed first and for
		// any id reaching the default branch.
		var dressTypeName = string.Empty;
		switch (dressTypeId)
		{
			// パラメータ
			case 1001:
			case 1002:
			case 1003:
			case 1004:
			case 1005:
			case 1010:
			case 1011:
			case 1012:
			case 1013:
			case 2001:
			case 2002:
			case 2003:
			case 2004:
			case 2005:
			case 2011:
			case 2012:
			case 2013:
				// Parameter raises and lowerings deliberately get no name here; their text comes
				// from GetChangeParamName instead.
				break;

			// AP増減系
			case 1006:
				// Only 1006 among the 1000s gets a name; 1007 through 1009 and the 1100s and 1200s
				// rows reach the default and stay empty.
				dressTypeName = TextHelper.Get(15085);
				break;
			
			// バッドステータス状態
			case 4001:
				dressTypeName = TextHelper.Get(15086);
				break;
			case 4002:
				dressTypeName = TextHelper.Get(15087);
				break;
			case 4003:
				dressTypeName = TextHelper.Get(15088);
				break;
			case 4004:
				dressTypeName = TextHelper.Get(15089);
				break;
			case 4005:
				dressTypeName = TextHelper.Get(15090);
				break;
			case 4009:
				dressTypeName = TextHelper.Get(15095);
				break;
			case 4012:
				dressTypeName = TextHelper.Get(15091);
				break;
			
			// 三次効果系
			case 3001:
				dressTypeName = TextHelper.Get(15094);
				break;
			case 3003:
				dressTypeName = TextHelper.Get(15096);
				break;
			case 3005:
				dressTypeName = TextHelper.Get(15097);
				break;
			case 3004:
				dressTypeName = TextHelper.Get(15099);
				break;
			case 3006:
				dressTypeName = TextHelper.Get(15093);
				break;
			case 3007:
				dressTypeName = TextHelper.Get(15135);
				break;
			
			// 攻撃又は行動の範囲変更
			case 5001:
				dressTypeName = TextHelper.Get(15098);
				break;
			
			// This covers every id without a case of its own, including all the 5000s except 5001
			// and all the avoidance rows.
			default:
				dressTypeName = string.Empty;
				break;
		}
		
		return dressTypeName;
		
	}

	/// <summary>
	/// 増加、減少パラメータ名を取得する
	/// </summary>
	/// <param name="dress">装備効果データ</param>
	public static string GetChangeParamName(IngameUnitFunc.Dress dress)
	{
		// This method builds the parameter label in two stages. The switch picks a ParameterNames
		// index from the type; then the remainder of the type modulo 1000 may replace that label
		// with a resistance label.
		var dressType			 = dress.dressType;
		// Starts at 0, so in the rate-based branch a prmValue outside 1 to 4 leaves the label at
		// ParameterNames[0].
		var dressTypeParamIndex  = 0;
		var dressTypeParamString = string.Empty;
		
		int tmpPrmValue;
		Types.ElementType elemType;
		string elemString;
		
		switch (dressType)
		{
			// A raise and its lowering share one label, because both ids name the same parameter.
			case 1001:
			case 2001:
				dressTypeParamIndex  = 1;
				dressTypeParamString = ParameterNames[dressTypeParamIndex];
				
				break;
			
			case 1002:
			case 2002:
				dressTypeParamIndex  = 2;
				dressTypeParamString = ParameterNames[dressTypeParamIndex];
				
				break;
			
			// 1004 takes index 3 and 1003 takes index 4; the prmValue mapping further down swaps 3
			// and 4 in the same way.
			case 1004:
			case 2004:
				dressTypeParamIndex  = 3;
				dressTypeParamString = ParameterNames[dressTypeParamIndex];
				
				break;
			
			case 1003:
			case 2003:
				dressTypeParamIndex  = 4;
				dressTypeParamString = ParameterNames[dressTypeParamIndex];
				
				break;
			
			case 1005:
			case 2005:
				dressTypeParamIndex  = 5;
				dressTypeParamString = ParameterNames[dressTypeParamIndex];
				
				break;
			
			// Only the raise 1010 maps to index 8; there is no 2010 case, and any other id falls
			// to the default.
			case 1010:
				dressTypeParamIndex  = 8;
				dressTypeParamString = ParameterNames[dressTypeParamIndex];
				
				break;
			
			case 1011:
			case 2011:
				dressTypeParamIndex  = 6;
				dressTypeParamString = ParameterNames[dressTypeParamIndex];
				
				break;
			
			// HPApRateより、変化
			case 1012:
			// These types decide their parameter from the Dress data at run time, not from the id.
			case 1013:
			case 1014:
			case 2012:
			case 2013:
				
				// 1014 is not rate-based, so it reads prmValue; 1012, 1013, 2012 and 2013 read
				// prmValue2 instead.
				tmpPrmValue = dress.prmValue;
				if (IsParamChangeByHpOrApRate(dressType))
				{
					tmpPrmValue = dress.prmValue2;
				}
				
				// Value n gives the same index as type 100n: 1 and 2 map to themselves, 3 goes to
				// 4 and 4 goes to 3. For example, prmValue2 of 3 on a 1012 dress gives
				// ParameterNames[4], the same label as 1003.
				if (1 == tmpPrmValue)
				{
					dressTypeParamIndex = 1;
				}
				else if (2 == tmpPrmValue)
				{
					dressTypeParamIndex = 2;
				}
				else if (3 == tmpPrmValue)
				{
					dressTypeParamIndex = 4;
				}
				else if (4 == tmpPrmValue)
				{
					dressTypeParamIndex = 3;
				}
				
				// If none of the four values matched, this reads ParameterNames[0].
				dressTypeParamString = ParameterNames[dressTypeParamIndex];
				
				break;
			
			default:
				// Index 9 is the fallback label for any type not listed, such as 4001 or 11001.
				dressTypeParamIndex  = 9;
				dressTypeParamString = ParameterNames[dressTypeParamIndex];
				break;
		}
		
		// Runs after the switch and overrides its result. For example, 2203 % 1000 is 203, so the
		// default label from index 9 is replaced by an element name plus ParameterNames[7].
		// Avoidance rows also pass through here: 11101 % 1000 is 101 and takes the branch below.
		if (200 <= dressType % 1000)
		{
			// An element without a case here leaves elemString empty, so the result is just
			// ParameterNames[7].
			elemType   = IngameUnitFunc.Dress.GetElementTypeFromDressType(dressType);
			elemString = string.Empty;
			
			switch (elemType)
			{
				case Types.ElementType.Red:
					elemString = TextHelper.Get(15138);
					break;
				case Types.ElementType.Blue:
					elemString = TextHelper.Get(15139);
					break;
				case Types.ElementType.Purple:
					elemString = TextHelper.Get(15140);
					break;
				case Types.ElementType.Green:
					elemString = TextHelper.Get(15141);
					break;
				case Types.ElementType.Yellow:
					elemString = TextHelper.Get(15142);
					break;
			}
			
			dressTypeParamIndex  = 7;
			dressTypeParamString = string.Format("{0}{1}", elemString, ParameterNames[dressTypeParamIndex]);
		}
		else if (100 <= dressType % 1000)
		{
			// Remainders from 100 to 199 are the damage resistance types, such as 1100 to 1107,
			// 2100 to 2107 and 11100 to 11107. They get ParameterNames[7] without an element
			// prefix.
			dressTypeParamIndex  = 7;
			dressTypeParamString = ParameterNames[dressTypeParamIndex];
		}
		
		// Types whose remainder is below 100 keep the label the switch chose.
		return dressTypeParamString;
	}

	/// <summary>
	/// １回発動する状態変化エフェクトを取得する
	/// </summary>
	/// <param name="dressTypeId">装備効果ID</param>
	public static int GetOneShotDressEffectId(int dressTypeId)
	{
		// パラメータ上下
		if (IsParamUp(dressTypeId))
		{
			// The range check runs before the switch, so every id from 1000 to 1999 returns 47,
			// including 1006 and the 1100s and 1200s.
			return 47;
		}
		
		if (IsParamDown(dressTypeId))
		{
			// Likewise every id from 2000 to 2999 returns 48 and never reaches the switch.
			return 48;
		}
		
		// Only 4002, 4009 and 5002 give values other than 2 here. The cases that return 2 give the
		// same value as the fallback below.
		switch (dressTypeId)
		{
			// スキル封印
			case 4002:
				return 77;
			
			// 金縛り、眠り
			case 4003:
			case 4004:
				return 2;
			
			// 目潰し
			case 4009:
				return 76;
			
			// ドレイン
			case 3007:
				return 2;
				
			// 三次効果に含まれているもの
			case 3001:
			case 3003:
			case 3005:
			case 4012:
			case 4014:
				return 2;
				
			// 攻撃又は行動の範囲変更
			case 5002:
				return 31;
				
			default:
				break;
		}

		// Any other id, including 4001, 4005 and every avoidance row, ends up with 2.
		return 2;
	}
	
	/// <summary>
	/// ループする状態変化エフェクトを取得する
	/// </summary>
	/// <param name="dressTypeId">装備効果ID</param>
	public static int GetLoopDressEffectId(int dressTypeId)
	{
		// The listed ids return 0, the same value as the final fallback, so only 4001 and 4005
		// ever get a nonzero loop effect.
		switch (dressTypeId)
		{
			// 自然回復
			case 3001:

			// 飛行
			case 3003:
			
			// 金縛り、眠り
			case 4003:
			case 4004:
			
			// トラップ検知
			case 3005:
			
			// 酸
			case 4012:

			// ドレイン
			case 3007:
				return 0;
		}

		// 毒
		if (dressTypeId == 4001)
		{
			// Poison, 4001, is the only id that returns 74.
			return 74;
		}
		// 麻痺
		if (dressTypeId == 4005)
		{
			// Paralysis, 4005, is the only id that returns 75.
			return 75;
		}
		
		return 0;
	}

	/// <summary>
	/// HUDに表示する装備効果名を取得する
	/// </summary>
	public static string GetDressTextName(IngameUnitFunc.Dress dress)
	{
		var dressType = dress.dressType;
		// GetById is called with null as the fallback, so an id missing from Dict comes back null
		// and the method returns an empty key below.
		var tmpDressType = GetById(dressType);              // 該当する装備効果取得
		
		if (null == tmpDressType)
		{
			return string.Empty;
		}
		
		// 5002 picks its text key from prmValue2: 0 gives the _03 key, 1 the _01 key, 2 the _02
		// key, and any other value an empty string. The row's own popupTextName is not used for
		// this type.
		if (dressType == 5002)
		{
			switch (dress.prmValue2)
			{
				case 0:
					return "dress_text_change_atk_range_03";
				case 1:
					return "dress_text_change_atk_range_01";
				case 2:
					return "dress_text_change_atk_range_02";
				default:
					return string.Empty;
			}
		}
		
		// Can be string.Empty for rows registered without a popup text key.
		return tmpDressType.popupTextName;
	}
	
	/// <summary>
	/// HUDに表示する装備効果のアイコンを取得する
	/// </summary>
	public static string GetDressIconName(IngameUnitFunc.Dress dress)
	{
		var dressType	 = dress.dressType;
		// As in GetDressTextName, an id not in Dict yields an empty icon name.
		var dressTypeData = GetById(dressType);             // 該当する装備効果取得
		
		if (null == dressTypeData)
		{
			return string.Empty;
		}

		// HP、APRTで割合クレッシェンド
		if (IsParamChangeByHpOrApRate(dressType))
		{
			// For the four rate-based types, raise ids 1012 and 1013 choose a crescendo icon and
			// lowering ids 2012 and 2013 a decrescendo icon. prmValue2 from 1 to 4 picks attack,
			// defence, accuracy or avoidance.
			if (IsParamUp(dressType))
			{
				switch (dress.prmValue2)  // 攻増減を絞る
				{
					case 1: 
						return "dress_icon_atk_crescendo";

					case 2: 
						return "dress_icon_dfs_crescendo";

					case 3: 
						return "dress_icon_dexterity_crescendo";

					case 4:
						return "dress_icon_avoidprobup_crescendo";
				}
			}
			else
			{
				// A prmValue2 outside 1 to 4 leaves this switch without a return. The 1014 check
				// below cannot match a rate-based type, so the row's iconName is used.
				switch (dress.prmValue2)  // 攻増減を絞る
				{
					case 1: 
						return "dress_icon_atk_decrescendo";

					case 2: 
						return "dress_icon_dfs_decrescendo";

					case 3: 
						return "dress_icon_dexterity_decrescendo";

					case 4:
						return "dress_icon_avoidprobup_decrescendo";
				}
			}
		}
		// 最大系リアクティブ
		if (dress.dressType == 1014)
		{
			// 1014 reads prmValue rather than prmValue2 and uses only crescendo icons; a value
			// outside 1 to 4 falls back to the row icon.
			switch (dress.prmValue)  // 攻増減を絞る
			{
				case 1: 
					return "dress_icon_atk_crescendo";

				case 2: 
					return "dress_icon_dfs_crescendo";

				case 3: 
					return "dress_icon_dexterity_crescendo";

				case 4:
					return "dress_icon_avoidprobup_crescendo";
			}
		}

		// Types that take neither special path return the icon from their row, which is empty for
		// 1006 through 1009.
		return dressTypeData.iconName;
	}

	
	/// <summary>
	/// ParamUP系か？
	/// </summary>
	public static bool IsParamUp(int dressType)
	{
		// This range also takes in the damage and element resistance raises (1100s, 1200s) and
		// 1006 to 1014, not just the stat raises.
		return MathHelper.IsInRange(dressType, 1000, 1999);
	}
	
	/// <summary>
	/// ParamDown系か？
	/// </summary>
	public static bool IsParamDown(int dressType)
	{
		// Covers the whole 2000s block, including the 2100s and 2200s resistance lowerings.
		return MathHelper.IsInRange(dressType, 2000, 2999);
	}
		
	/// <summary>
	/// Paramを変化させるか？
	/// </summary>
	public static bool IsParamChange(int dressType)
	{
		// Is true for any type in the 1000s or 2000s.
		return IsParamUp(dressType) || IsParamDown(dressType);
	}

	/// <summary>
	/// 状態変化回避率がアップか？
	/// </summary>
	public static bool IsDressAvoidProbUp(int dressType)
	{
		// Covers every avoidance-raise row from 11001 to 19001.
		return MathHelper.IsInRange(dressType, 10000, 19999);
	}
		
	/// <summary>
	/// 状態変化回避率がダウンか？
	/// </summary>
	public static bool IsDressAvoidProbDown(int dressType)
	{
		// Covers every avoidance-lowering row from 21001 to 29001.
		return MathHelper.IsInRange(dressType, 20000, 29999);
	}
	
	/// <summary>
	/// ダメージ耐性上昇系か？
	/// </summary>
	public static bool IsDamageRevUp(int dressType)
	{
		// A sub-range of IsParamUp, so any id that passes here also passes IsParamUp.
		return MathHelper.IsInRange(dressType, 1100, 1199);
	}
	
	/// <summary>
	/// ダメージ耐性下降系か？
	/// </summary>
	public static bool IsDamageRevDown(int dressType)
	{
		// A sub-range of IsParamDown, matching 2100 to 2107.
		return MathHelper.IsInRange(dressType, 2100, 2199);
	}

	/// <summary>
	/// 属性耐性上昇系か？
	/// </summary>
	public static bool IsElemRevUp(int dressType)
	{
		// A sub-range of IsParamUp; every 1200s row also has a remainder of 200 or more modulo
		// 1000, which triggers the element label in GetChangeParamName.
		return MathHelper.IsInRange(dressType, 1200, 1299);
	}
	
	/// <summary>
	/// 属性耐性下降系か？
	/// </summary>
	public static bool IsElemRevDown(int dressType)
	{
		// A sub-range of IsParamDown, matching 2201 to 2205.
		return MathHelper.IsInRange(dressType, 2200, 2299);
	}

	/// <summary>
	/// HP又はAPの割合でパラメータを変化させるか？
	/// </summary>
	public static bool IsParamChangeByHpOrApRate(int dressType)
	{
		// 1014 is missing from this list, which is why GetChangeParamName and GetDressIconName
		// read prmValue for it instead of prmValue2.
		switch (dressType)
		{
			case 1012:
			case 1013:
			case 2012:
			case 2013:
				return true;
		}

		return false;
	}

	/// <summary>
	/// 装備種類(状態変化回避率増減)表示から、パラメータ増減へ変更の変換
	/// </summary>
	public static int GetDressTypeFromDressAvoidProbUp(int dressType)
	{
		// Plain subtraction with no range check: 14003 gives 4003, 19001 gives 9001, and a type
		// outside the 10000s gives an unrelated number.
		return dressType - 10000;
	}

	/// <summary>
	/// 装備種類(状態変化回避率増減)表示から、パラメータ増減へ変更の変換
	/// </summary>
	public static int GetDressTypeFromDressAvoidProbDown(int dressType)
	{
		// Same mapping for lowering rows: 24009 gives 4009, and the caller must check
		// IsDressAvoidProbDown first.
		return dressType - 20000;
	}


	/// <summary>指定したIDがテーブルに存在している場合にインスタンスを返す</summary>
	public static DressType GetById(int dressTypeId)
	{
		// Both callers in this class compare the result with null before using it.
		return Dict.getOr(dressTypeId, null);
	}


	/// <summary>アイコン画像バンドル内にIDで指定したオブジェクト名のアイコンが存在している場合はtrue</summary>
	public bool HasIcon { get { return !string.IsNullOrEmpty(iconName); } }

}
