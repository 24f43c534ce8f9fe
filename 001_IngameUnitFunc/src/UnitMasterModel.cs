/*
 * Holds a unit character's master record and derives what the game reads from it. Stats at a given
 * level and star count come through the nested WithLvModel. The record also yields act lists, the
 * normal and skill function map, damage correction maps, image, equipment ability, evolution and
 * star fusion data. Most derived objects are built on first read and cached on the instance.
 * Evolution recipes, text and the search-open config are fetched again on every call. Many lookups
 * go through the UnitManager singleton, so its master tables must be loaded before those
 * properties are read.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ユニットキャラクターのマスターデータModel
/// </summary>
public class UnitMasterModel : UnitMasterBaseModel
{
	public UnitMasterModel() : base()
	{
		// none
	}

	public UnitMasterModel(UnitMasterBaseModel baseModel) : base(baseModel)
	{
		// none
	}

	/// <summary>
	/// Single-entry cache: the same WithLvModel comes back while both level and star count match
	/// the last call, and any other pair replaces it. Objects returned earlier stay usable but are
	/// no longer cached. Lv has a public setter, so changing it on the returned object changes what
	/// this check compares.
	/// </summary>
	public IUnitWithLvModel GetWithLv(int lv, int starCnt)
	{
		if (cachedWithLv == null || cachedWithLv.Lv != lv || cachedWithLv.StarCnt != starCnt)
		{
			cachedWithLv = new WithLvModel(this, lv, starCnt);
		}
		return cachedWithLv;
	}

#pragma warning disable 612
	[System.Obsolete("廃止予定", true)]
	public IUnitWithLvModel GetEnemyWithLv(int lv)
	{
		if (cachedEnemyWithLv == null || cachedEnemyWithLv.Lv != lv)
		{
			cachedEnemyWithLv = new EnemyWithLvModel(this, lv);
		}
		return cachedEnemyWithLv;
	}
#pragma warning restore 612

	public string Name
	{
		get
		{
			// A null or empty name falls back to Constants.NAME_WHEN_NONE.
			if (string.IsNullOrEmpty(name)) return Constants.NAME_WHEN_NONE;
			return name;
		}
	}

	public bool IsBoss { get { return MasterDataId.TypeEq(id, 20000); } }
	/// <summary>
	/// Every unit occupies a single grid cell.
	/// </summary>
	public Vector2I GridSize { get { return new Vector2I(1, 1); } }

	/// <summary>
	/// Each stat comes from the growth table for this unit's growType at the given level. The
	/// master's base value is passed in as the starting point: the Min field, or avoidProb for
	/// avoid.
	/// </summary>
	private int GetHpByLv(int lv) { return UnitGrowMasterManager.Instance.CalcParam(growType, lv, Constants.UnitParameterId.HP, hpMin); }
	private int GetApByLv(int lv) { return UnitGrowMasterManager.Instance.CalcParam(growType, lv, Constants.UnitParameterId.AP, apMin); }
	private int GetAtkByLv(int lv) { return UnitGrowMasterManager.Instance.CalcParam(growType, lv, Constants.UnitParameterId.ATK, atkMin); }
	private int GetDfsByLv(int lv) { return UnitGrowMasterManager.Instance.CalcParam(growType, lv, Constants.UnitParameterId.DFS, dfsMin); }
	private int GetAvoidProbByLv(int lv) { return UnitGrowMasterManager.Instance.CalcParam(growType, lv, Constants.UnitParameterId.AVOID, avoidProb); }
	[Obsolete("廃止予定", true)]
	private int GetEneHpByLv(int lv) { return LerpByEneLv(eneHpMin, eneHpMax, lv); }
	[Obsolete("廃止予定", true)]
	private int GetEneApByLv(int lv) { return 0; }
	[Obsolete("廃止予定", true)]
	private int GetEneAtkByLv(int lv) { return LerpByEneLv(eneAtkMin, eneAtkMax, lv); }
	[Obsolete("廃止予定", true)]
	private int GetEneDfsByLv(int lv) { return LerpByEneLv(eneDfsMin, eneDfsMax, lv); }
	/// <summary>
	/// Linear interpolation from min at level 1 to max at eneLvMax using integer division; eneLvMax
	/// itself returns max directly. Example: min 100, max 1000, eneLvMax 10 and lv 4 give 100 + 900
	/// * 3 / 9 = 400.
	/// </summary>
	[Obsolete("廃止予定", true)]
	private int LerpByEneLv(int min, int max, int lv) { return lv == eneLvMax ? max : min + (max - min) * (lv - 1) / (eneLvMax - 1); }

	public Types.ElementType Element { get { return (Types.ElementType)elemId; } }
	public UnitDamageRevMap DamageRevMap
	{
		get
		{
			// Each master gets its own default map, created on first read.
			if (damageRevMap == null)
			{
				damageRevMap = new UnitDamageRevMap();
			}
			return damageRevMap;
		}
	}
	public UnitElemDamageRevMap ElemDfsDamageRevMap
	{
		get
		{
			if (elemDamageRevMap == null)
			{
				// Parsed once from the dfsElemLv CSV text and cached. ElemAtkDamageRevMap does the
				// same with atkElemLv.
				elemDamageRevMap = UnitElemDamageRevMap.FromCsv(dfsElemLv);
			}
			return elemDamageRevMap;
		}
	}
	public UnitElemDamageRevMap ElemAtkDamageRevMap
	{
		get
		{
			if (elemAtkDamageRevMap == null)
			{
				elemAtkDamageRevMap = UnitElemDamageRevMap.FromCsv(atkElemLv);
			}
			return elemAtkDamageRevMap;
		}
	}
	/// <summary>
	/// Both properties always return 0, whatever the stored data holds.
	/// </summary>
	[Obsolete("廃止する")]
	public int AtkElemLv { get { return 0; } }
	[Obsolete("廃止する")]
	public int DfsElemLv { get { return 0; } }

	public UnitDamageRevMap EneDamageRevMap
	{
		get
		{
			if (eneDamageRevMap == null)
			{
				eneDamageRevMap = new UnitDamageRevMap();
			}
			return eneDamageRevMap;
		}
	}
	public int EneAtkElemLv { get { return eneAtkElemLv; } }
	public int EneDfsElemLv { get { return eneDfsElemLv; } }

	// ACT
	public UnitActMasterModel[] NActs
	{
		get
		{
			// Built once from the two normal-act field groups. Filter is called with a predicate
			// that keeps entries whose IsEmpty is false. The resulting array is cached, with act 1
			// ahead of act 2 among those kept.
			if (nActs == null)
			{
				var list = new List<UnitActMasterModel>();

				list.Add(UnitActMasterModel.Create(nAct1Name, nAct1Note, new int[] { nAct1FuncId }));
				list.Add(UnitActMasterModel.Create(nAct2Name, nAct2Note, new int[] { nAct2FuncId }));

				list.Filter((item) => { return !item.IsEmpty; });

				nActs = list.ToArray();
			}

			return nActs;
		}
	}
	private UnitActMasterModel[] nActs = null;

	public UnitActMasterModel[] SActs
	{
		get
		{
			// Same build as NActs, using the four skill-act field groups.
			if (sActs == null)
			{
				var list = new List<UnitActMasterModel>();

				list.Add(UnitActMasterModel.Create(sAct1Name, sAct1Note, new int[] { sAct1FuncId }));
				list.Add(UnitActMasterModel.Create(sAct2Name, sAct2Note, new int[] { sAct2FuncId }));
				list.Add(UnitActMasterModel.Create(sAct3Name, sAct3Note, new int[] { sAct3FuncId }));
				list.Add(UnitActMasterModel.Create(sAct4Name, sAct4Note, new int[] { sAct4FuncId }));

				list.Filter((item) => { return !item.IsEmpty; });

				sActs = list.ToArray();
			}

			return sActs;
		}
	}
	private UnitActMasterModel[] sActs = null;

	public UnitActMasterModel[] EneNActs
	{
		get { return null; }
	}
	private UnitActMasterModel[] eneNActs = null;
	public UnitActMasterModel[] EneSActs
	{
		get { return null; }
	}
	private UnitActMasterModel[] eneSActs = null;

	/// <summary>
	/// ACT機能の群(行動タイプのIdと行動効果IDのマップ)
	/// </summary>
	public IDictionary<int, IUnitFuncModel> Actions
	{
		get
		{
			// Built once and reused; the dictionary is ordered by action type id.
			if (actions != null) return actions;

			actions = new System.Collections.Generic.SortedDictionary<int, IUnitFuncModel>();

			// The normal function is keyed by unit id times ten plus one, so unit 123 looks up
			// function 1231. When none exists, a default attack is built: normal action type,
			// front range "v" with flag "1", gain of 100, and the enemy side as target.
			var firstAction = SingletonMonoBehaviour<UnitManager>.Instance.UnitFuncMasters.getOrNull(id * 10 + 1);
			if (firstAction == null)
			{
				firstAction = new UnitFuncMasterModel();
				firstAction.actTypeId = GlobalVariables.ActionTypeId.NORMAL;
				firstAction.atkRangePos = "v";
				firstAction.atkRangeFlag = "1";
				firstAction.funcType = GlobalVariables.ActionFuncType.ATTACK;
				firstAction.gainRelationType = GlobalVariables.GainRelationType.DEFAULT;
				firstAction.gain = 100;
				firstAction.atkRangeMask = GlobalVariables.SideFlag.ENEMY;
				firstAction.hitEffectId = 2;
				firstAction.startEffectId = GlobalVariables.DisplayStartEffectType.NONE;
			}
			// Stored under the action type the function itself declares.
			actions[firstAction.ActTypeId] = firstAction;

			// The skill slot always holds a blank function whose only set field is the SKILL
			// action type.
			var secondAction = new UnitFuncMasterModel();
			secondAction.actTypeId = GlobalVariables.ActionTypeId.SKILL;

			actions[secondAction.ActTypeId] = secondAction;

			return actions;
		}
	}
	private IDictionary<int, IUnitFuncModel> actions = null;
	public IUnitFuncModel NormalAction
	{
		get
		{
			// getOrNull yields null when Actions has no entry for the type.
			var model = Actions.getOrNull(GlobalVariables.ActionTypeId.NORMAL);
			return model;
		}
	}
	public IUnitFuncModel SkillAction
	{
		get
		{
			var model = Actions.getOrNull(GlobalVariables.ActionTypeId.SKILL);
			return model;
		}
	}

	/// <summary>
	/// These names read Img, so the first call may trigger the image master lookup.
	/// </summary>
	public string IconName { get { return ResourceHelper.GetUnitIconName(Img.ImageId); } }
	public string FrameName { get { return ResourceHelper.GetUnitFrameName(rarity); } }
	public string ElementName { get { return ResourceHelper.GetUnitElementName(elemId); } }
	public string ThumbnailName { get { return string.Format(ResourceHelper.UNIT_THUMBNAIL_BASE_NAME, Img.ImageId); } }

	public string RankIconName { get { return ResourceHelper.GetUnitRankIconName(rarity); } }
	public string RankBadgeName { get { return ResourceHelper.GetUnitRankBadgeName(rarity); } }

	public string SoulIconName { get { return ResourceHelper.GetUnitSoulIconName(rarity); } }

	private UnitEquipAbilityMasterModel EquipAbility
	{
		get
		{
			// Looked up once by unit id. When the table has no entry, a blank model carrying only
			// the unit id is cached instead, so WithLvModel's ability properties always have an
			// object to read.
			if (equipAbility == null)
			{
				equipAbility = SingletonMonoBehaviour<UnitManager>.Instance.UnitEquipAbilityMasters.getOrNull(id);
				if (equipAbility == null)
				{
					equipAbility = new UnitEquipAbilityMasterModel();
					equipAbility.unitId = id;
				}
			}
			return equipAbility;
		}
	}

	private UnitEquipAbilityMasterModel equipAbility = null;

	public IList<UnitEvoMasterModel> Evo
	{
		get
		{
			// Not cached: every read queries UnitManager again.
			return SingletonMonoBehaviour<UnitManager>.Instance.UnitEvoMasters.GetOrNullWithAssert(id);
		}
	}

	public UnitEvoMasterModel GetEvoMaster(int recipeId)
	{
		var recipes = SingletonMonoBehaviour<UnitManager>.Instance.UnitEvoMasters.GetOrNullWithAssert(id);
		// Picks the entry whose recipeId matches from this unit's evolution list.
		var evo = recipes.FindFirst(master => master.recipeId == recipeId);
		return evo;
	}

	public UnitImgMasterModel Img
	{
		get
		{
			if (img == null)
			{
				// Same pattern as EquipAbility: a missing image master is replaced by a blank one
				// with this unit's id, and the result is cached.
				img = SingletonMonoBehaviour<UnitManager>.Instance.UnitImgMasters.GetOrNullWithAssert(id);
				if (img == null)
				{
					img = new UnitImgMasterModel();
					img.id = id;
				}
			}
			return img;
		}
	}

	/// <summary>
	/// The config of how the map objects appear when this unit, as leader, searches a room open:
	/// a text shipped with the app under "Config/SearchOpenAppear/" named by the unit's image
	/// (e.g. "unit_0012"); null when the unit has none.
	/// </summary>
	public UnityEngine.TextAsset GetSearchOpenAppearCfgText()
	{
		return ResourceHelper.LoadTextAsset("Config/SearchOpenAppear/" + ResourceHelper.GetUnitStringId(Img.ImageId));
	}

	/// <summary>
	/// Loads the text asset on every read; true only when a config exists for this unit's image.
	/// </summary>
	public bool IsEnableSearchOpenApper { get { return GetSearchOpenAppearCfgText() != null; } }

	private UnitStarFusionMasterModel starFusion = null;
	public UnitStarFusionMasterModel StarFusion
	{
		get
		{
			if (starFusion == null)
			{
				// Uses getOr with null as the fallback. A missing entry becomes a blank model
				// keyed to this unit, and that model is cached.
				starFusion = SingletonMonoBehaviour<UnitManager>.Instance.UnitStarFusionMasters.getOr(id, null);
				if (starFusion == null)
				{
					starFusion = new UnitStarFusionMasterModel();
					starFusion.unitId = id;
				}
			}
			return starFusion;
		}
	}
	private UnitImgMasterModel img = null;
	public UnitTextMasterModel Text
	{
		get
		{
			// Fetched through UnitManager on every read.
			return SingletonMonoBehaviour<UnitManager>.Instance.GetText(id);
		}
	}

	private WithLvModel cachedWithLv;
	#pragma warning disable 612
	[System.Obsolete("廃止予定", true)]
	private EnemyWithLvModel cachedEnemyWithLv;
	#pragma warning restore 612
	private UnitDamageRevMap damageRevMap = null;
	private UnitElemDamageRevMap elemDamageRevMap = null;
	private UnitElemDamageRevMap elemAtkDamageRevMap = null;
	private UnitDamageRevMap eneDamageRevMap = null;

	#region ユニット
	/// <summary>
	/// A view of a master at one level and star count. The star parameter is resolved once in the
	/// constructor from the master's starParamId. Each stat is recomputed on read as the growth
	/// value at Lv plus the star bonus.
	/// </summary>
	private class WithLvModel : IUnitWithLvModel
	{
		public WithLvModel(UnitMasterModel master, int _lv, int _starCnt)
		{
			Master = master;
			Lv = _lv;
			// StarCnt is later read back from this star parameter, not from _starCnt.
			StarParam = SingletonMonoBehaviour<UnitManager>.Instance.GetUnitStarParam(master.starParamId, _starCnt);
		}
		public UnitMasterModel Master { get; private set; }
		public UnitStarParamMasterModel StarParam { get; private set; }
		public virtual IUnitWithLvModel GetWithLv(int lv, int starCnt) { return Master.GetWithLv(lv, starCnt); }

		public virtual int Lv { get; set; }
		public virtual int LvMax { get { return Master.lvMax; } }
		public virtual int UnitId { get { return Master.id; } }
		public virtual string Name { get { return Master.name.GetStringOr(Constants.NAME_WHEN_NONE); } }
		public virtual int HpMax { get { return StarParam.CalcHp(Master.GetHpByLv(Lv)); } }
		/// <summary>
		/// Hp is computed exactly like HpMax, so this view always reports full health.
		/// </summary>
		public virtual int Hp { get { return StarParam.CalcHp(Master.GetHpByLv(Lv)); } }
		public virtual int Ap { get { return StarParam.CalcAp(Master.GetApByLv(Lv)); } }
		public virtual int Atk { get { return StarParam.CalcAtk(Master.GetAtkByLv(Lv)); } }
		public virtual int Dfs { get { return StarParam.CalcDfs(Master.GetDfsByLv(Lv)); } }
		/// <summary>
		/// Avoid rate takes no star bonus.
		/// </summary>
		public virtual int AvoidProb { get { return Master.GetAvoidProbByLv(Lv); } }
		public virtual int DressCap { get { return Master.dressCap; } }
		public virtual int HpLimitOverCap { get { return Master.hpLimitOverCap; } }
		public virtual int ExtraHitProb { get { return Constants.HitProb.DEFAULT_EXTRAHITPROB; } }
		public virtual int ExtraRepeatTime { get { return Constants.RepeatTime.DEFAULT_EXTRAREPEATTIME; } }
		public virtual Types.ElementType ElemId { get { return (Types.ElementType)Master.elemId; } }
		public virtual int StarCnt { get { return StarParam.starCnt; } }
		public virtual UnitDamageRevMap DamageRevMap { get { return Master.DamageRevMap; } }
		public virtual UnitElemDamageRevMap ElemDfsDamageRevMap { get { return Master.ElemDfsDamageRevMap; } }
		public virtual UnitElemDamageRevMap ElemAtkDamageRevMap { get { return Master.ElemAtkDamageRevMap; } }
		public virtual int AtkElemLv { get { return Master.AtkElemLv; } }
		public virtual int DfsElemLv { get { return Master.DfsElemLv; } }
		public virtual UnitActMasterModel[] NActs { get { return Master.NActs; } }
		public virtual UnitActMasterModel[] SActs { get { return Master.SActs; } }
		public virtual Vector2I GridSize { get { return Master.GridSize; } }
		public virtual int AiId { get { return Master.eneAiId; } }
		public virtual int RadarSize { get { return Master.eneRaidarSize; } }
		public virtual UnitSpawnTriggerType SpawnTriggerType { get { return (UnitSpawnTriggerType)Master.eneSpawnTriggerType; } }
		public virtual UnitAbilityMasterModel LeaderAbility { get { return Master.EquipAbility.LeaderAbility; } }
		public virtual UnitAbilityMasterModel[] Abilities { get { return Master.EquipAbility.Abilities; } }

		/// <summary>
		/// The skill AP cost is lowered by the star's skillCnt through CalcSkillCnt.
		/// </summary>
		public int CalcNeedAp(int baseNeedAp)
		{
			return StarParam.CalcSkillCnt(baseNeedAp);
		}
	}
	#pragma warning disable 612
	[System.Obsolete("廃止予定", true)]
	private class EnemyWithLvModel : WithLvModel
	{
		/// <summary>
		/// Built with star count 0. It reads the ene-prefixed fields and the interpolated enemy
		/// stats instead of the growth table.
		/// </summary>
		public EnemyWithLvModel(UnitMasterModel master, int _lv) : base(master, _lv, 0) { }
		public override IUnitWithLvModel GetWithLv(int lv, int starCnt) { return Master.GetEnemyWithLv(lv); }

		public override int LvMax { get { return Master.eneLvMax; } }
		public override int HpMax { get { return Master.GetEneHpByLv(Lv); } }
		public override int Hp { get { return Master.GetEneHpByLv(Lv); } }
		public override int Ap { get { return Master.GetEneApByLv(Lv); } }
		public override int Atk { get { return Master.GetEneAtkByLv(Lv); } }
		public override int Dfs { get { return Master.GetEneDfsByLv(Lv); } }
		public override int AvoidProb { get { return Master.eneAvoidProb; } }
		public override int StarCnt { get { return Constants.UNIT_STAR_CNT_AT_ENEMY; } }
		public override int ExtraHitProb { get { return Constants.HitProb.DEFAULT_EXTRAHITPROB; } }
		public override int ExtraRepeatTime { get { return Constants.RepeatTime.DEFAULT_EXTRAREPEATTIME; } }
		public override UnitDamageRevMap DamageRevMap { get { return Master.EneDamageRevMap; } }
		public override int AtkElemLv { get { return Master.EneAtkElemLv; } }
		public override int DfsElemLv { get { return Master.EneDfsElemLv; } }
		public override UnitActMasterModel[] NActs { get { return Master.EneNActs; } }
		public override UnitActMasterModel[] SActs { get { return Master.EneSActs; } }
		public override int AiId { get { return Master.eneAiId; } }
		public override int RadarSize { get { return Master.eneRaidarSize; } }
		public override UnitSpawnTriggerType SpawnTriggerType { get { return (UnitSpawnTriggerType)Master.eneSpawnTriggerType; } }
		public override UnitAbilityMasterModel LeaderAbility { get { return Master.EquipAbility.EneLeaderAbility; } }
		public override UnitAbilityMasterModel[] Abilities { get { return Master.EquipAbility.EneAbilities; } }
	}
	#pragma warning restore 612
	#endregion
}
