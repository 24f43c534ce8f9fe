using System;
using UnityEngine;

/// <summary>
/// One hit of damage: who deals it, to whom, the base amount and what modifies it. The base amount
/// comes from BaseUnitFunc.GetGain, which has already weighed the attack against the target's
/// defence; CalcDamage then applies the element and damage-shape revisions in percent.
/// </summary>
public class DamageInfo
{
	[Flags]
	public enum CalcOptions
	{
		None = 0,
		/// <summary>
		/// The target's defensive revisions (element and damage-shape resistances) are not applied.
		/// </summary>
		WithOutDfs = 1,
	}

	/// <summary>
	/// Null for damage without an attacker, such as poison.
	/// </summary>
	public IngameUnitFunc.IActor actor;
	public IngamePieceController to;
	public int baseDamage;
	/// <summary>
	/// Element of the function that deals the damage; it may differ from the actor's own element.
	/// </summary>
	public Types.ElementType actorFuncElem;
	public int actorAtkElemLv;
	public UnitFuncConst.DamageShape damageShape;
	public CalcOptions option;

	public static DamageInfo Create(IngameUnitFunc.IActor actor, IUnitFuncModel func, IngamePieceController to, int gain)
	{
		return new DamageInfo()
		{
			actor = actor,
			to = to,
			baseDamage = gain,
			actorFuncElem = func.GetElemType(actor),
			actorAtkElemLv = actor.ElemRevAtkLv,
			damageShape = func.DamageShape,
			option = func.IsIgnoreDfs ? CalcOptions.WithOutDfs : CalcOptions.None,
		};
	}

	public bool HasOption(CalcOptions o)
	{
		return (option & o) != 0;
	}

	/// <summary>
	/// Final damage dealt by di to target, never below 0. The attack side adds the actor's element
	/// bonus against the target's element (taken from the unit master of the function element when
	/// the function changes the actor's element) and the percent the settings give its element
	/// attack level; the defence side adds the target's resistance to
	/// the function element and to the damage shape. All revisions are percentages summed before
	/// they are applied, so +20 and -20 cancel. Base 100 with +25 gives 125.
	/// </summary>
	public int CalcDamage(IngameUnitFunc.IActor actor, IngamePieceController target, DamageInfo di, IngameSceneController scene)
	{
		var settings = SettingManager.Instance.Settings;
		var isWithOutDfs = di.HasOption(CalcOptions.WithOutDfs);
		var rev = 0;

		if (settings.ingameIsEnableElemRev)
		{
			rev += GetAtkElemRev(actor, target, di.actorFuncElem);
			if (IsElem(di.actorFuncElem))
			{
				rev += ElemMasterModel.GetPercentByElemLv(di.actorAtkElemLv);
			}
			if (!isWithOutDfs && IsElem(di.actorFuncElem))
			{
				rev += target.ElemDfsDamageRevMap.GetPercent(di.actorFuncElem);
			}
		}

		if (settings.ingameIsEnableDamageShapeRev && !isWithOutDfs && di.damageShape != UnitFuncConst.DamageShape.None)
		{
			rev += target.DamageRevMap.Dict.getOr(di.damageShape, 0);
		}

		var damage = di.baseDamage * (100 + rev) / 100;
		return Mathf.Max(0, damage);
	}

	static bool IsElem(Types.ElementType elem)
	{
		return MathHelper.IsInRange((int)elem, 1, 5);
	}

	/// <summary>
	/// The attacker's element bonus against the target's element. A function element of 1 to 5
	/// that differs from the actor's own element uses that element's unit master table instead.
	/// An actor that is not a piece has none.
	/// </summary>
	static int GetAtkElemRev(IngameUnitFunc.IActor actor, IngamePieceController target, Types.ElementType funcElem)
	{
		var actorPiece = actor as IngamePieceController;
		if (actorPiece == null || !IsElem(target.ElemType))
		{
			return 0;
		}

		if (funcElem != actor.ElemType && IsElem(funcElem))
		{
			var attachMaster = SingletonMonoBehaviour<UnitManager>.Instance.UnitMasters.GetOrNullWithAssert((int)funcElem);
			return attachMaster != null ? attachMaster.ElemAtkDamageRevMap.GetPercent(target.ElemType) : 0;
		}

		return actorPiece.ElemAtkDamageRevMap.GetPercent(target.ElemType);
	}
}
