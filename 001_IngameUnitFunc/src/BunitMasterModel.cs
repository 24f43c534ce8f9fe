/*
 * Extends a unit master row with lazily built helpers. GetWithLv returns a WithLvModel that works
 * out stats at a level by passing growType, that level and a base value to
 * UnitGrowMasterManager.CalcParam, and that forwards everything else back to this master. The
 * damage correction maps and the equip-ability record are built on first access and kept in
 * private fields that are never reset, so later edits to their sources go unseen.
 */
using UnityEngine;
using System;
using Types;

public class BunitMasterModel : BunitMasterBaseModel 
{
	// 遅延探査キャッシュ

	/// <summary>
	/// レベル付きモデル
	/// </summary>
	private IUnitWithLvModel cachedWithLv;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public BunitMasterModel() { }
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	public BunitMasterModel(BunitMasterBaseModel baseModel): base(baseModel) { }

	// ヘルパーメソッド

	/// <summary>
	/// レベルつきのデータを取得する．
	/// 取得したモデルはキャッシュされている．
	/// </summary>
	public IUnitWithLvModel GetWithLv(int lv)
	{
		// Only one wrapper is cached, keyed by level: calls with 5, then 10, then 5 build three
		// objects. Callers asking for the same level share one instance, and Lv has a public
		// setter, so changing it on one result changes what later lookups match.
		if (cachedWithLv == null || cachedWithLv.Lv != lv) {
			cachedWithLv = new WithLvModel (this, lv);
		}

		return cachedWithLv;
	}

	/// <summary>
	/// レベルはどうでも良いとき
	/// </summary>
	public IUnitWithLvModel GetWithLv()
	{
		return GetWithLv (1);
	}

	// プロパティ

	/// <summary>
	/// マップを取得する
	/// デフォルト値は ≒ 1.0
	/// </summary>
	public UnitDamageRevMap DamageRevMap
	{
		get {
			// キャッシュが存在するときは、それを返す
			if (damageRevMap == null) {
				damageRevMap = new UnitDamageRevMap();
			}
			return damageRevMap;
		}
	}

	/// <summary>
	/// 属性別ダメージ補正マップを取得する．
	/// 発動した特性ではなく，受けた特性を考慮する
	/// </summary>
	public UnitElemDamageRevMap ElemDfsDamageRevMap
	{
		get {
			// キャッシュが存在するときは、それを返す
			if (elemDfsDamageRevMap == null) {
				// Parsed once from the dfsElemLv CSV string; the attack map below does the same
				// with atkElemLv.
				elemDfsDamageRevMap = UnitElemDamageRevMap.FromCsv (dfsElemLv);
			}
			return elemDfsDamageRevMap;
		}
	}

	/// <summary>
	/// 属性別ダメージ補正マップを取得する．
	/// 発動した特性を考慮する．
	/// </summary>
	public UnitElemDamageRevMap ElemAtkDamageRevMap
	{
		get {
			// キャッシュが存在するときは、それを返す
			if (elemAtkDamageRevMap == null) {
				elemAtkDamageRevMap = UnitElemDamageRevMap.FromCsv (atkElemLv);
			}
			return elemAtkDamageRevMap;
		}
	}

	/// <summary>
	/// 攻撃属性の威力補正値
	/// </summary>
	[Obsolete("廃止する")]
	public int AtkElemLv
	{
		// Always 0; the wrapper's AtkElemLv and DfsElemLv forward these two properties, so they
		// are 0 too.
		get {
			return 0; 
		}
	}

	/// <summary>
	/// 防御属性の威力補正値
	/// </summary>
	[Obsolete("廃止する")]
	public int DfsElemLv
	{
		get {
			return 0;
		}
	}

	public UnitActMasterModel[] NActs
	{
		get { return null; }
	}

	public UnitActMasterModel[] SActs {
		get { return null; }
	}

	/// <summary>
	/// ユニットグリッドサイズ
	/// </summary>
	public Vector2I GridSize
	{
		// One gridSize value gives a square footprint, e.g. 2 gives (2, 2).
		get { return new Vector2I (gridSize, gridSize); }
	}

	/// <summary>
	/// 装備スキルマスタの仲介プロパティ
	/// 存在しない場合はNULLオブジェクトを{}代入する
	/// </summary>
	private UnitEquipAbilityMasterModel EquipAbility {
		get {
			if (equipAbility == null) {
				// Looked up by this unit's id; a found record and the fallback both stay cached,
				// so a record added later is not picked up.
				equipAbility = UnitManager.Instance.UnitEquipAbilityMasters.getOrNull (id);

				if (equipAbility == null) {
					// The empty record keeps the wrapper's LeaderAbility and Abilities from
					// dereferencing a null EquipAbility.
					equipAbility = new UnitEquipAbilityMasterModel ();
					equipAbility.unitId = id;
				}
			}
			return equipAbility;
		}
	}

	// メソッド

	/// <summary>
	/// min到達lv=1, max到達lv=lvMaxとして、線型補間
	/// </summary>
	private int LerpByLv (int min, int max, int lv) {
		// At lvMax, max is returned exactly; otherwise the value climbs linearly from min at level
		// 1. With min 10, max 100 and lvMax 10, level 4 gives 10 + 90 * 3 / 9 = 40, using integer
		// division. An lvMax of 1 with any other level divides by zero.
		if (lv == lvMax) return max;
		// min + (div - 1) なので切片を1つとして考え
		//    (lv - 1) -> (lvMax - 1) のスロープ比で切片から切片を補間する
		return min + (max - min) * (lv - 1) / (lvMax - 1); 
	}

	// キャッシュ用変数

	/// <summary>
	/// 被ダメージ補正値のマップ
	/// </summary>
	private UnitDamageRevMap damageRevMap;

	/// <summary>
	/// 属性別被ダメージ補正のマップ
	/// </summary>
	private UnitElemDamageRevMap elemDfsDamageRevMap;

	/// <summary>
	/// 属性別威力補正のマップ
	/// </summary>
	private UnitElemDamageRevMap elemAtkDamageRevMap;

	private UnitActMasterModel[] sActs;

	/// <summary>
	/// 装備スキルマスタ
	/// </summary>
	private UnitEquipAbilityMasterModel equipAbility;

	/// <summary>
	/// WithLv クラス
	/// </summary>
	private class WithLvModel : IUnitWithLvModel {

		public WithLvModel (BunitMasterModel master, int _lv) {
			// Holds the master by reference, so every forwarded value follows the master's current
			// state.
			Master = master;
			Lv = _lv;
		}

		// Original

		public BunitMasterModel Master { get; private set; }

		public IUnitWithLvModel GetWithLv(int lv, int starCnt) {
			// starCnt is ignored, and the master's single-slot cache may hand back this very
			// object.
			return Master.GetWithLv(lv);
		}

		// IUnitWithLvModel member
		public int Lv { get; set; }

		public int LvMax {
			// The wrapper's own level doubles as its level cap.
			get { return Lv; }
		}

		public int UnitId {
			get { return Master.id; }
		}

		public string Name {
			get { return Master.name.GetStringOr ("None"); }
		}

		public int HpMax {
			// Grown from the master's base value for its growType at this wrapper's level; Atk,
			// Dfs and AvoidProb below do the same with their own parameter ids.
			get { return UnitGrowMasterManager.Instance.CalcParam(Master.growType, Lv, Constants.UnitParameterId.HP, Master.hpMin); }
		}

		public int Hp {
			// Always equals HpMax, so the wrapper describes a unit at full health.
			get { return HpMax; }
		}

		public int Ap {
			get { return 0; }
		}

		public int Atk {
			get { return UnitGrowMasterManager.Instance.CalcParam(Master.growType, Lv, Constants.UnitParameterId.ATK, Master.atkMin); }
		}

		public int Dfs {
			get { return UnitGrowMasterManager.Instance.CalcParam(Master.growType, Lv, Constants.UnitParameterId.DFS, Master.dfsMin); }
		}

		public int AvoidProb {
			get { return UnitGrowMasterManager.Instance.CalcParam(Master.growType, Lv, Constants.UnitParameterId.AVOID, Master.avoidProb); }
		}

		public int DressCap {
			get { return Master.dressCap; }
		}

		public int HpLimitOverCap {
			get { return Master.hpLimitOverCap; }
		}

		public int ExtraHitProb {
			get { return 0; }
		}

		public int ExtraRepeatTime {
			get { return 0; }
		}

		public int AtkElemLv {
			get { return Master.AtkElemLv; }
		}

		public int DfsElemLv {
			get { return Master.DfsElemLv; }
		}

		public Types.ElementType ElemId {
			// The cast does not check the range, so an unknown number passes through as an unnamed
			// enum value.
			get { return (Types.ElementType)Master.elemId; }
		}

		public int StarCnt {
			get { return 0; }
		}

		public UnitDamageRevMap DamageRevMap {
			get { return Master.DamageRevMap; }
		}

		public UnitElemDamageRevMap ElemDfsDamageRevMap {
			get { return Master.ElemDfsDamageRevMap; }
		}

		public UnitElemDamageRevMap ElemAtkDamageRevMap {
			get { return Master.ElemAtkDamageRevMap; }
		}

		public UnitActMasterModel[] NActs {
			get { return Master.NActs; }
		}

		public UnitActMasterModel[] SActs {
			get { return Master.SActs; }
		}

		public Vector2I GridSize {
			get { return Master.GridSize; }
		}

		// 敵限定データ

		public int AiId {
			get { return Master.aiId; }
		}

		public int RadarSize {
			get { return Master.aiRadarSize; }
		}

		public UnitSpawnTriggerType SpawnTriggerType {
			get { return (UnitSpawnTriggerType)Master.spawnTriggerType; }
		}

		public UnitAbilityMasterModel LeaderAbility {
			get { return Master.EquipAbility.EneLeaderAbility; }
		}

		public UnitAbilityMasterModel[] Abilities {
			// 装備スキルから取得する
			get { return Master.EquipAbility.EneAbilities; } 
		}

		public int CalcNeedAp(int baseNeedAp)
		{
			return baseNeedAp;
		}
	}
}
