/// <summary>
/// ExtensionMethod for Prm*
/// </summary>
public static class IUnitFuncModelExt
{
	/// <summary>
	/// Maps index 0 to 3 onto Prm1 to Prm4. Any other index, negative ones included, yields 0, so a
	/// loop up to GetPrmCount reads each parameter exactly once.
	/// </summary>
	public static int GetPrm(this IUnitFuncModel self, int index)
	{
		switch (index)
		{
			case 0:  return self.Prm1;
			case 1:  return self.Prm2;
			case 2:  return self.Prm3;
			case 3:  return self.Prm4;
			default:  return 0;
		}
	}

	/// <summary>
	/// Fixed at 4 to match the cases in GetPrm.
	/// </summary>
	public static int GetPrmCount(this IUnitFuncModel self)
	{
		return 4;
	}

	/// <summary>
	/// 対象条件からソロ対象チェック（アビベース）
	/// とにかく１体を対象とし続ける
	/// </summary>
	/// <param name="self">Self.</param>
	public static bool IsSoloTarget(this IUnitFuncModel self)
	{
		// Only the first condition of each set is consulted. The second first-find and repeat-find
		// conditions never make a function solo-target.
		var firstTarget = self.GetFirstFindCond(0);
		var repeatTarget = self.GetRepeatFindCond(0);

		return UnitFuncConst.UnitFindCondType.IsSoloTarget(firstTarget.typ) ||
			   UnitFuncConst.UnitFindCondType.IsSoloTarget(repeatTarget.typ);
	}

	/// <summary>
	/// GetFirstFindCond accepts indices 0 and 1 and returns the default model for anything else.
	/// </summary>
	public static int GetFirstFindCondCount(this IUnitFuncModel self)
	{
		return 2;
	}

	public static UnitFindCondModel GetFirstFindCond(this IUnitFuncModel self, int index)
	{
		switch (index)
		{
			case 0:  return new UnitFindCondModel(self.FirstFindCond1Type, self.FirstFindCond1Value);
			case 1:  return new UnitFindCondModel(self.FirstFindCond2Type, self.FirstFindCond2Value);
			default: return default(UnitFindCondModel);
		}
	}

	/// <summary>
	/// Same two-slot layout as the first-find conditions, read from the repeat fields.
	/// </summary>
	public static int GetRepeatFindCondCount(this IUnitFuncModel self)
	{
		return 2;
	}

	public static UnitFindCondModel GetRepeatFindCond(this IUnitFuncModel self, int index)
	{
		switch (index)
		{
			case 0: return new UnitFindCondModel(self.RepeatFindCond1Type, self.RepeatFindCond1Value);
			case 1: return new UnitFindCondModel(self.RepeatFindCond2Type, self.RepeatFindCond2Value);
			default: return default(UnitFindCondModel);
		}
	}

	/// <summary>
	/// Returns the target side mask as seen from ownSideId. For the player side, AtkRangeMask
	/// passes through unchanged. For any other side, the PLAYER and ENEMY bits are swapped and
	/// every other bit is dropped. Example: a mask of ENEMY read for the enemy side becomes PLAYER.
	/// </summary>
	public static int GetTargetSideFlag(this IUnitFuncModel self, int ownSideId)
	{
		var flag = 0;

		if (ownSideId == GlobalVariables.SideId.PLAYER)
		{
			flag = self.AtkRangeMask;
		}
		else
		{
			// プレイヤー対象フラグをエネミー対象フラグに置き換え
			flag |= (self.AtkRangeMask & GlobalVariables.SideFlag.PLAYER) != 0 ? GlobalVariables.SideFlag.ENEMY : 0;

			// エネミー対象フラグをプレイヤー対象フラグに置き換え
			flag |= (self.AtkRangeMask & GlobalVariables.SideFlag.ENEMY) != 0 ? GlobalVariables.SideFlag.PLAYER : 0;
		}

		return flag;
	}

	/// <summary>
	/// Only skill actions have their AP cost adjusted by the unit. For UnitMasterModel's
	/// WithLvModel, the star parameter's skillCnt is subtracted, so a base of 5 with skillCnt 2
	/// costs 3. Other action types cost BaseNeedAp unchanged.
	/// </summary>
	public static int CalcNeedAp(this IUnitFuncModel self, IUnitWithLvModel unit)
	{
		if (self.ActTypeId == GlobalVariables.ActionTypeId.SKILL)
		{
			return unit.CalcNeedAp(self.BaseNeedAp);
		}
		else
		{
			return self.BaseNeedAp;
		}
	}

	public static Types.ElementType GetElemType(this IUnitFuncModel self, IngameUnitFunc.IActor actor)
	{
		var type = (Types.ElementType)self.ElemId;
		// An undefined element inherits the acting unit's element. GetElemTypeOrigin returns the
		// raw value without this fallback.
		return type == Types.ElementType.Undef ? actor.ElemType : type;
	}

	public static Types.ElementType GetElemTypeOrigin(this IUnitFuncModel self)
	{
		var type = (Types.ElementType)self.ElemId;
		return type;
	}

	public static bool HasFilter(this IUnitFuncModel self)
	{
		// Only UnitFuncMasterModel instances can report a filter. Any other implementation of the
		// interface yields false.
		var baseFuncModel = self as UnitFuncMasterModel;
		return baseFuncModel != null && baseFuncModel.HasFilter;
	}

	public static bool IsNeedUseParentTarget(this IUnitFuncModel self)
	{
		// True only when ChainType is 0; any other value, negatives included, returns false.
		if (self.ChainType == 0)
		{
			return true;
		}

		return false;
	}
}

/// <summary>
/// ユニットの行動マスターモデルクラス
/// ・アビリティ / スキル効果
/// </summary>
public class UnitFuncMasterModel : UnitFuncMasterBaseModel, IUnitFuncModel
{
	/// <summary>
	/// A single shared placeholder created on first access and handed to every caller afterwards,
	/// so changing its fields affects all of them.
	/// </summary>
	private static UnitFuncMasterModel empty;
	public static UnitFuncMasterModel Empty
	{
		get
		{
			if (empty == null)
			{
				empty = new UnitFuncMasterModel();
				// The range is "@" with an empty flag string, so AtkRange takes the string
				// conversion path for this placeholder.
				empty.atkRangePos = "@";
				empty.atkRangeFlag = string.Empty;
			}
			return empty;
		}
	}

	public UnitFuncMasterModel() : base()
	{
		// none
	}

	public UnitFuncMasterModel(UnitFuncMasterBaseModel baseModel) : base(baseModel)
	{
		// none
	}

	public int Id { get { return id; } }

	/// <summary>
	/// 行動タイプのID
	/// </summary>
	public int ActTypeId { get { return actTypeId; } }

	/// <summary>
	/// 最大レベル時に消費するAP数値
	/// </summary>
	public int BaseNeedAp { get { return needAp; } }

	/// <summary>
	/// 行動実行後のクールタイム経過ターン数
	/// </summary>
	public int CoolTime { get { return coolTime; } }

	/// <summary>
	/// 演出の開始エフェクトのID
	/// 演出中の攻撃者と防御者のスプライトへの表示用
	/// </summary>
	public int StartEffectId { get { return startEffectId; } }

	/// <summary>
	/// 演出のヒットエフェクトID
	/// 演出中の攻撃者と防御者のスプライトへの表示用
	/// </summary>
	public int HitEffectId { get { return hitEffectId; } }

	/// <summary>
	/// 行動効果の種類を識別するID
	/// </summary>
	public int FuncType { get { return funcType; } }

	/// <summary>
	/// 行動効果の効果のサブタイプIDを識別するID
	/// </summary>
	public int FuncSubType { get { return funcSubType; } }

	/// <summary>
	/// 移動でのみ性格とステのみ、HPとATKとDFSのみ、HPのみ考慮、ステを考慮しない、ステを考慮して、撃破による加算は関係無し、を切り替えるID
	/// </summary>
	public int GainRelationType { get { return gainRelationType; } }

	/// <summary>
	/// 回復とか効果やダメージの量をパーセント与えるための値
	/// </summary>
	public int Gain { get { return gain; } }

	/// <summary>
	/// 基礎命中率
	/// </summary>
	public int HitProb { get { return hitProb; } }

	/// <summary>
	/// 回避で避けられないか
	/// </summary>
	public bool IsIgnoreAvoid
	{ get { return isIgnoreAvoid == GlobalVariables.ValueFlag.OFF ? false : true; } }

	/// <summary>
	/// 防御で防げないか
	/// </summary>
	public bool IsIgnoreDfs
	{ get { return isIgnoreDfs == GlobalVariables.ValueFlag.OFF ? false : true; } }

	/// <summary>
	/// 行動効果の繰り返し回数
	/// </summary>
	public int RepeatTime { get { return repeatTime; } }

	/// <summary>
	/// 行動効果を発動可能になるまでの経過ターン数
	/// </summary>
	public int NeedTurn { get { return needTurn; } }

	/// <summary>
	/// パラメーター1
	/// </summary>
	public int Prm1 { get { return prm1; } }

	/// <summary>
	/// パラメーター2
	/// </summary>
	public int Prm2 { get { return prm2; } }

	/// <summary>
	/// パラメーター3
	/// </summary>
	public int Prm3 { get { return prm3; } }

	/// <summary>
	/// パラメーター4
	/// </summary>
	public int Prm4 { get { return prm4; } }

	/// <summary>
	/// 装飾の持続時間種別1ターン制,1WAVE制,1ゲーム制
	/// </summary>
	public int DressDurationType { get { return dressDurationType; } }

	/// <summary>
	/// 装飾の持続ターン数
	/// </summary>
	public int DressDurationValue { get { return dressDurationValue; } }

	/// <summary>
	/// 行使する属性タイプのID
	/// </summary>
	public int ElemId { get { return elemId; } }

	/// <summary>
	/// ダメージの表示種類
	/// </summary>
	public UnitFuncConst.DamageShape DamageShape
	{
		get
		{
			// A stored None is reported as Slash, so this property never returns None.
			var type = (UnitFuncConst.DamageShape)this.damageShape;
			if (type == UnitFuncConst.DamageShape.None)
			{
				return UnitFuncConst.DamageShape.Slash;
			}
			else
			{
				return type;
			}
		}
	}

	/// <summary>
	/// 攻撃範囲　@＝自分中心　v＝正面　i＝ビットマスク
	/// </summary>
	public string AtkRangePos { get { return atkRangePos; } }

	/// <summary>
	/// 対象範囲のビットマスク
	/// </summary>
	public int AtkRangeMask { get { return atkRangeMask; } }

	/// <summary>
	/// 1回目の条件対象タイプ1　下一桁が検索方法、上位桁が検索優先度
	/// </summary>
	public int FirstFindCond1Type { get { return firstFindCond1Type; } }

	/// <summary>
	/// 1回目の条件対象タイプの値1
	/// </summary>
	public int FirstFindCond1Value { get { return firstFindCond1Value; } }

	/// <summary>
	/// 1回目の条件対象タイプ2
	/// </summary>
	public int FirstFindCond2Type { get { return firstFindCond2Type; } }

	/// <summary>
	/// 1回目の条件対象タイプの値2
	/// </summary>
	public int FirstFindCond2Value { get { return firstFindCond2Value; } }

	/// <summary>
	/// 繰り返し時の条件対象タイプ1
	/// </summary>
	public int RepeatFindCond1Type { get { return repeatFindCond1Type; } }

	/// <summary>
	/// 繰り返し時の条件対象タイプの値1
	/// </summary>
	public int RepeatFindCond1Value { get { return repeatFindCond1Value; } }

	/// <summary>
	/// 繰り返し時の条件対象タイプ2
	/// </summary>
	public int RepeatFindCond2Type { get { return repeatFindCond2Type; } }

	/// <summary>
	/// 繰り返し時の条件対象タイプの値2
	/// </summary>
	public int RepeatFindCond2Value { get { return repeatFindCond2Value; } }

	/// <summary>
	/// 連鎖先の行動効果
	/// </summary>
	public IUnitFuncModel ChainFunc
	{
		get
		{
			// A function whose chain id points at itself returns null rather than chaining into
			// itself.
			if (chainFuncId != 0 && chainFuncId == id) return null;
			// Zero means no chain. Otherwise the target is looked up in UnitManager's function
			// masters on every read, so those masters must already be loaded; nothing is cached
			// here.
			return chainFuncId != 0 ? SingletonMonoBehaviour<UnitManager>.Instance.UnitFuncMasters.GetOrNullWithAssert(chainFuncId) : null;
		}
	}

	/// <summary>
	/// 連鎖するかしないか
	/// </summary>
	public int ChainType { get { return chainType; } }

	public bool HasFilter
	{
		get
		{
			// Any first-find or repeat-find condition type above zero counts as a filter. Zero or
			// negative types in all four slots mean none.
			if (FirstFindCond1Type > 0 ||
				FirstFindCond2Type > 0 ||
				RepeatFindCond1Type > 0 ||
				RepeatFindCond2Type > 0)
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// 攻撃範囲ユーティリティ
	/// 使用時にプールにあるやつに値上書きして使う
	/// </summary>
	public UnitAtkRangeMasterModel AtkRange
	{
		get
		{
			// Built on first read and cached in atkRange. Changes made afterwards to atkRangePos,
			// atkRangeFlag, or the spread or image fields are not reflected.
			if (atkRange == null)
			{
				// With "i", atkRangeFlag holds a numeric attack range master id. A flag that
				// GetIntOr cannot parse falls back to id 0.
				if (atkRangePos == "i")
				{
					// 旧式IDから取得を試み生成する
					int atkRangeIndex = StringHelper.GetIntOr(atkRangeFlag, 0);
					// The found master is copied into a new model rather than shared. Its spread
					// type is overridden only when this function sets a nonzero one.
					UnitAtkRangeMasterModel orgModel = SingletonMonoBehaviour<UnitManager>.Instance.UnitAttackRangeMasters.GetOrNullWithAssert(atkRangeIndex);

					// IDで参照出来る場合は変換して取得する
					atkRange = new UnitAtkRangeMasterModel(orgModel);

					// 新式スプレッドタイプを設定
					if (atkRangeSpreadType != 0) atkRange.atkRangeSpreadType = atkRangeSpreadType;
				}
				else
				{
					// 新式で生成
					atkRange = UnitAtkRangeMasterModel.ConvertStringToModel(atkRangeFlag, atkRangePos);
					// On the string path, both image id and spread type are copied
					// unconditionally, zero included.
					atkRange.atkRangeImageId = atkRangeImageId;
					atkRange.atkRangeSpreadType = atkRangeSpreadType;
				}
			}

			return atkRange;
		}
	}

	// 攻撃範囲
	private UnitAtkRangeMasterModel atkRange = null;
}
