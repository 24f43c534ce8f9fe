/*
 * Holds the unit master tables in memory as dictionaries and answers lookups against them. Awake
 * and Import both call Clear, which gives every property a fresh empty dictionary, and Import then
 * fills the tables in a fixed order from one MasterAllResult. Most tables get one wrapped model
 * per row, while the AI judge chips and the evolution rows are grouped into lists that replace the
 * property outright. The evolution import rebuilds UnitEvolutionMap, reading evolved units from
 * UnitMasters, and motion maps are cached per image id as they are requested.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ユニットのデータを管理するクラス
/// </summary>
public class UnitManager : SingletonMonoBehaviour<UnitManager>
{
	/// <summary>
	/// Tables are keyed by row id, except UnitStarFusionMasters, UnitDropMasters, UnitTextMasters
	/// and UnitEquipAbilityMasters, which are keyed by unitId, and UnitStarParamMasters, keyed by
	/// id * 10 + starCnt; the grouped tables use aiId and unitId. Setters are private, so only
	/// Clear and the Import methods replace them.
	/// </summary>
	public IDictionary<int, UnitAiActFlowChipMasterModel> UnitAiActFlowChipMasters{ get; private set; }
	public IDictionary<int, IList<UnitAiJudgeFlowChipMasterModel>> UnitAiJudgeFlowChipMasters{ get; private set; }
	public IDictionary<int, UnitAiMasterModel> UnitAiMasters{ get; private set; }
	public IDictionary<int, UnitAtkRangeMasterModel> UnitAttackRangeMasters{ get; private set; }
	public IDictionary<int, UnitFuncMasterModel> UnitFuncMasters{ get; private set; }
	public IDictionary<int, IList<UnitEvoMasterModel>> UnitEvoMasters{ get; private set; }
	public IDictionary<int, UnitImgMasterModel> UnitImgMasters{ get; private set; }
	public IDictionary<int, UnitStarFusionMasterModel> UnitStarFusionMasters{ get; private set; }
	public IDictionary<int, UnitStarParamMasterModel> UnitStarParamMasters{ get; private set; }
	public IDictionary<int, UnitDropMasterModel> UnitDropMasters{ get; private set; }
	public IDictionary<int, UnitTextMasterModel> UnitTextMasters{ get; private set; }
	public IDictionary<int, UnitAbilityMasterModel> UnitAbilityMasters{ get; private set; }
	public IDictionary<int, UnitEquipAbilityMasterModel> UnitEquipAbilityMasters{ get; private set; }
	public IDictionary<int, UnitMasterModel> UnitMasters{ get; private set; }
	public IDictionary<int, BunitMasterModel> BunitMasters{ get; private set; }
	/// <summary>
	/// Key が進化前のユニットID, Value が次に進化するユニット
	/// </summary>
	public IDictionary<int, UnitMasterModel> UnitEvolutionMap{ get; private set; }

	/// <summary>
	/// ユニット＋モーションマップを管理するクラス
	/// キーはimage_id、バリューはユニットオブジェクトの集合体
	/// </summary>
	public IDictionary<int, IngameUnitMotionMap> UnitMotionMaps{ get; private set; }

	protected override void Awake()
	{
		base.Awake();

		// Clear runs here so every dictionary exists before any Import method adds to it; most
		// loaders add into the current property and would dereference null otherwise.
		this.Clear();

		return;
	}

	private void Clear()
	{
		this.UnitAiActFlowChipMasters = new SortedDictionary<int, UnitAiActFlowChipMasterModel>();
		this.UnitAiJudgeFlowChipMasters = new SortedDictionary<int, IList<UnitAiJudgeFlowChipMasterModel>>();
		this.UnitAiMasters = new SortedDictionary<int, UnitAiMasterModel>();
		this.UnitAttackRangeMasters = new SortedDictionary<int, UnitAtkRangeMasterModel>();
		this.UnitAbilityMasters = new SortedDictionary<int, UnitAbilityMasterModel>();
		this.UnitFuncMasters = new SortedDictionary<int, UnitFuncMasterModel>();
		this.UnitEvoMasters = new SortedDictionary<int, IList<UnitEvoMasterModel>>();
		this.UnitImgMasters = new SortedDictionary<int, UnitImgMasterModel>();
		this.UnitStarFusionMasters = new SortedDictionary<int, UnitStarFusionMasterModel>();
		this.UnitStarParamMasters = new SortedDictionary<int, UnitStarParamMasterModel>();
		this.UnitDropMasters = new SortedDictionary<int, UnitDropMasterModel>();
		this.UnitTextMasters = new SortedDictionary<int, UnitTextMasterModel>();
		this.UnitEquipAbilityMasters = new SortedDictionary<int, UnitEquipAbilityMasterModel>();
		this.UnitMasters = new SortedDictionary<int, UnitMasterModel>();
		this.BunitMasters = new SortedDictionary<int, BunitMasterModel>();
		this.UnitEvolutionMap = new SortedDictionary<int, UnitMasterModel>();
		// Unlike the master tables this cache is an unsorted Dictionary, and because Import calls
		// Clear, reimporting masters also drops every cached motion map.
		this.UnitMotionMaps = new Dictionary<int, IngameUnitMotionMap>();
	}

	/// <summary>
	/// 各種マスターの受け取り
	/// </summary>
	/// <param name="res"></param>
	public void Import(MasterAllResult res)
	{
		// Clearing first drops rows from an earlier import so the same ids can be added again;
		// ImportUnit has to run before ImportUnitEvo, whose evolution map reads evolved units
		// through GetMaster.
		this.Clear();

		// フローチャート
		this.ImportUnitAiActFlowChip(res.unitAiActFlowChips);
		this.ImportUnitAiJudgeFlowChip(res.unitAiJudgeFlowChips);
		// AI情報
		this.ImportUnitAi(res.unitAis);
		// 攻撃範囲
		this.ImportUnitAtkRange(res.unitAtkRanges);
		// ユニットファンク情報
		this.ImportUnitFunc(res.unitFuncs);
		// 画像ID
		this.ImportUnitImg(res.unitImgs);
		// 強化情報
		this.ImportUnitStarFusion(res.unitStarFusions);
		// ユニットスターパラメータテーブル
		this.ImportUnitStarParam(res.unitStarParams);
		// ユニットドロップ情報
		this.ImportUnitDrop(res.unitDrops);
		// ユニットアビリティ
		this.ImportUnitAbility(res.unitAbilities);
		// ユニットテキスト
		this.ImportUnitText(res.unitTexts);
		// ユニット装備スキル
		this.ImportUnitEquipAbility(res.unitEquipAbilities);
		// ユニット
		this.ImportUnit(res.units);
		// ユニットブレイブ情報
		this.ImportBunit(res.bunits);
		// ユニット進化情報
		this.ImportUnitEvo(res.unitEvos);

		return;
	}

	/// <summary>
	/// AI フローチャート情報（アクション）
	/// </summary>
	/// <param name="models"></param>
	public void ImportUnitAiActFlowChip(UnitAiActFlowChipMasterBaseModel[] models)
	{
		// Adds one entry per row, keyed by model.id, into the dictionary Clear created, so a
		// second call without Clear adds to the same dictionary.
		foreach (UnitAiActFlowChipMasterBaseModel model in models) {
			this.UnitAiActFlowChipMasters.AddWithAssertUnique(model.id, new UnitAiActFlowChipMasterModel(model));
		}
		return;
	}

	/// <summary>
	/// AI フローチャート情報（判定）
	/// </summary>
	/// <param name="models"></param>
	public void ImportUnitAiJudgeFlowChip(UnitAiJudgeFlowChipMasterBaseModel[] models)
	{
		// Unlike most loaders, this replaces the whole property with a new dictionary grouping the
		// wrapped rows by aiId, so one AI id maps to all of its judge chips and earlier content is
		// discarded rather than merged.
		this.UnitAiJudgeFlowChipMasters = models
			.Map(m => new UnitAiJudgeFlowChipMasterModel(m))
			.ToGroupingSortedDictionary(m => m.aiId);
		return;
	}

	/// <summary>
	/// AI 情報
	/// </summary>
	/// <param name="models"></param>
	public void ImportUnitAi(UnitAiMasterBaseModel[] models)
	{
		foreach (UnitAiMasterBaseModel model in models) {
			this.UnitAiMasters.AddWithAssertUnique(model.id, new UnitAiMasterModel(model));
		}
		return;
	}

	/// <summary>
	/// ユニットハウスモデルマスターの受け取り
	/// </summary>
	/// <param name="models">Models.</param>
	public void ImportUnit(UnitMasterBaseModel[] models)
	{
		foreach (UnitMasterBaseModel model in models) {
			// Uses plain Add, so a duplicate unit id makes SortedDictionary.Add throw
			// ArgumentException, which leaves Import without the later tables.
			this.UnitMasters.Add(model.id, new UnitMasterModel(model));
		}
		return;
	}

	/// <summary>
	/// ユニットファンクマスターの受け取り
	/// </summary>
	/// <param name="models">Models.</param>
	public void ImportUnitFunc(UnitFuncMasterBaseModel[] models)
	{
		foreach (UnitFuncMasterBaseModel model in models) {
			this.UnitFuncMasters.AddWithAssertUnique(model.id, new UnitFuncMasterModel(model));
		}
		return;
	}

	/// <summary>
	/// ユニット進化のマスターの受け取り
	/// </summary>
	/// <param name="models">Models.</param>
	public void ImportUnitEvo(UnitEvoMasterBaseModel[] models)
	{
		// Groups evolution rows by unitId into a new dictionary and then derives UnitEvolutionMap
		// from it; UnitMasters must already be filled because the derived values come from
		// GetMaster.
		this.UnitEvoMasters = models
			.Map(m => new UnitEvoMasterModel(m))
			.ToGroupingSortedDictionary(model => model.unitId);
		UpdateEvolutionMap();
		return;
	}

	/// <summary>
	/// ユニット画像のマスターの受け取り
	/// </summary>
	/// <param name="models">Models.</param>
	public void ImportUnitImg(UnitImgMasterBaseModel[] models)
	{
		foreach (UnitImgMasterBaseModel model in models) {
			this.UnitImgMasters.AddWithAssertUnique(model.id, new UnitImgMasterModel(model));
		}
		return;
	}

	/// <summary>
	/// ユニット強化チャートのマスターの受け取り
	/// </summary>
	/// <param name="models">Models.</param>
	public void ImportUnitStarFusion(UnitStarFusionMasterBaseModel[] models)
	{
		foreach (UnitStarFusionMasterBaseModel model in models) {
			this.UnitStarFusionMasters.AddWithAssertUnique(model.unitId, new UnitStarFusionMasterModel(model));
		}
		return;
	}

	/// <summary>
	/// ユニットスターパラメータのマスターの受け取り
	/// </summary>
	/// <param name="models">Models.</param>
	public void ImportUnitStarParam(UnitStarParamMasterBaseModel[] models)
	{
		foreach (UnitStarParamMasterBaseModel model in models) {
			// Packs id and star count into one int: id 1203 with starCnt 4 becomes 12034. Pairs
			// stay distinct only while starCnt is 0 through 9, and GetUnitStarParam must build the
			// key the same way.
			this.UnitStarParamMasters.AddWithAssertUnique((model.id * 10) + model.starCnt, new  UnitStarParamMasterModel(model));
		}
		return;
	}

	/// <summary>
	/// ユニットドロップ情報のマスターの受け取り
	/// </summary>
	/// <param name="models">Models.</param>
	public void ImportUnitDrop(UnitDropMasterBaseModel[] models)
	{
		foreach (UnitDropMasterBaseModel model in models) {
			this.UnitDropMasters.AddWithAssertUnique(model.unitId, new UnitDropMasterModel(model));
		}
		return;
	}

	/// <summary>
	/// ユニットテキストマスターの受け取り
	/// </summary>
	/// <param name="models">Models.</param>
	public void ImportUnitText(UnitTextMasterBaseModel[] models)
	{
		foreach (UnitTextMasterBaseModel model in models) {
			this.UnitTextMasters.AddWithAssertUnique(model.unitId, new UnitTextMasterModel(model));
		}
		return;
	}

	/// <summary>
	/// ユニットアビリティモデルマスターの受け取り
	/// </summary>
	/// <param name="models">Models.</param>
	public void ImportUnitAbility(UnitAbilityMasterBaseModel[] models)
	{
		foreach (UnitAbilityMasterBaseModel model in models) {
			this.UnitAbilityMasters.AddWithAssertUnique(model.id, new UnitAbilityMasterModel(model));
		}
		return;
	}

	/// <summary>
	/// ユニット装備スキル情報マスターの受け取り
	/// </summary>
	/// <param name="models">Models.</param>
	public void ImportUnitEquipAbility(UnitEquipAbilityMasterBaseModel[] models)
	{
		foreach (UnitEquipAbilityMasterBaseModel model in models) {
			this.UnitEquipAbilityMasters.AddWithAssertUnique(model.unitId, new UnitEquipAbilityMasterModel(model));
		}
		return;
	}

	/// <summary>
	/// ユニットブレイブ情報マスターの受け取り
	/// </summary>
	/// <param name="models">Models.</param>
	public void ImportBunit(BunitMasterBaseModel[] models)
	{
		foreach (BunitMasterBaseModel model in models) {
			this.BunitMasters.AddWithAssertUnique(model.id, new BunitMasterModel(model));
		}
		return;
	}

	/// <summary>
	/// ユニット攻撃範囲マスターの受け取り
	/// </summary>
	/// <param name="models">Models.</param>
	public void ImportUnitAtkRange(UnitAtkRangeMasterBaseModel[] models)
	{
		foreach (UnitAtkRangeMasterBaseModel model in models) {
			this.UnitAttackRangeMasters.AddWithAssertUnique(model.id, new UnitAtkRangeMasterModel(model));
		}
		return;
	}

	/// <summary>
	/// 攻撃範囲を取得する
	/// </summary>
	/// <returns>The attack range.</returns>
	/// <param name="atkRangeId">Atk range identifier.</param>
	public UnitAtkRangeMasterModel GetAttackRange(int atkRangeId)
	{
		return this.UnitAttackRangeMasters.getOrNull(atkRangeId);
	}

	/// <summary>
	/// ユニットマスターを取得する
	/// </summary>
	/// <returns>The master.</returns>
	/// <param name="unitId">Unit identifier.</param>
	public UnitMasterModel GetMaster(int unitId)
	{
		return this.UnitMasters.GetOrNullWithAssert(unitId, "m_units.id");
	}

	/// <summary>
	/// Maps a pre-evolution unit id to the unit it evolves into. Each group holds rows sharing one
	/// unitId and only its first row is read: a row with unitId 2001 and ancestor 1001 gives
	/// UnitEvolutionMap[1001] = GetMaster(2001).
	/// </summary>
	private void UpdateEvolutionMap()
	{
		// 初期化
		UnitEvolutionMap.Clear();

		// 再計算
		foreach (IList<UnitEvoMasterModel> unitEvos in UnitEvoMasters.Values)
		{
			if (unitEvos.Count == 0)
				continue;

			UnitEvoMasterModel unitEvo = unitEvos[0];
			// An ancestor of 0 adds nothing; an ancestor already mapped keeps the unit from the
			// group enumerated first, which also keeps the Add below from meeting a duplicate key.
			if (unitEvo.ancestor == 0 || UnitEvolutionMap.ContainsKey(unitEvo.ancestor)) {
				continue;
			}

			// 現在の状態から作成する
			UnitEvolutionMap.Add(unitEvo.ancestor, GetMaster(unitEvo.unitId));
		}

	}

	/// <summary>
	/// ユニットIDから進化後のユニットを取得する
	/// </summary>
	/// <returns>The evolved unit.</returns>
	/// <param name="unitId">Unit identifier.</param>
	public UnitMasterModel GetEvolvedUnit(int unitId)
	{
		// TryGetValue leaves ret null for an id absent from UnitEvolutionMap, so units without an
		// evolution row, or whose row was skipped, give null.
		UnitMasterModel ret = null;
		UnitEvolutionMap.TryGetValue(unitId, out ret);
		return ret;
	}


	/// <summary>
	/// ユニットスターパラメータを取得する
	/// </summary>
	/// <returns>The unit star param.</returns>
	/// <param name="id">Identifier.</param>
	/// <param name="starCnt">Star count.</param>
	public UnitStarParamMasterModel GetUnitStarParam(int id, int starCnt)
	{
		// Looks up with the same id * 10 + starCnt key used on import; when the lookup yields
		// null, a fresh model carrying only id and starCnt is returned, so callers never get null.
		UnitStarParamMasterModel ret = UnitStarParamMasters.getOr((id * 10) + starCnt, null);

		if (ret == null) {
			ret = new UnitStarParamMasterModel();
			ret.id = id;
			ret.starCnt = starCnt;
		}

		return ret;
	}

	/// <summary>
	/// ユニットテキストを取得する
	/// </summary>
	/// <returns>The text.</returns>
	/// <param name="unitId">Unit identifier.</param>
	public UnitTextMasterModel GetText(int unitId)
	{
		// Passes UnitTextMasterModel.Empty as the fallback for unit ids missing from the text
		// table.
		return UnitTextMasters.getOr(unitId, UnitTextMasterModel.Empty);
	}

	/// <summary>
	/// ユニットモーションマップを取得する
	/// </summary>
	/// <param name="imageId">ユニットのimage_id</param>
	/// <param name="spd">Spd.</param>
	public IngameUnitMotionMap GetOrCreateMotionMap(int imageId, tk2dSpriteCollectionData spd)
	{
		// すでにマップがあるものでスプライトがない場合にはそのままのマップを返す
		IngameUnitMotionMap map = UnitMotionMaps.getOrNull(imageId);
		// A cached map is reused only when spd is null; passing a sprite collection always builds
		// a new map that overwrites the entry, and a missing entry is built even when spd is null,
		// with Create then receiving null.
		if (map != null && spd == null) {
			return map;
		}
		map = IngameUnitMotionMap.Create(imageId, spd);
		UnitMotionMaps[imageId] = map;
		return map;
	}
}
