using System.Collections.Generic;
using System.Linq;
using LitJson;
using Xunit;
using Cond = UnitFuncConst.UnitFindCondType;

/// <summary>A unit function's find conditions as BaseUnitFunc.GetFirstTargets applies them: each condition of the function master, in order, through UnitFilterFactory.</summary>
public class UnitFuncTests
{
	static UnitFuncMasterModel Func(int cond1, int value1, int cond2)
	{
		BootTests.StartFresh();
		SingletonMonoBehaviour<UnitManager>.Instance.ImportUnitFunc(JsonMapper.ToObject<UnitFuncMasterBaseModel[]>(
			"[{\"id\":600,\"funcType\":1,\"firstFindCond1Type\":" + cond1 + ",\"firstFindCond1Value\":" + value1 + ",\"firstFindCond2Type\":" + cond2 + "}]"));
		return SingletonMonoBehaviour<UnitManager>.Instance.UnitFuncMasters[600];
	}

	static List<IngamePieceController> FirstTargets(UnitFuncMasterModel func, params IngamePieceController[] found)
	{
		var actor = new IngamePieceController { StagePieceId = 1 };
		var targets = found.ToList();
		for (int i = 0; i < func.GetFirstFindCondCount() && targets.Count > 0; i++)
		{
			targets = IngameUnitFunc.UnitFilterFactory.Create(func.GetFirstFindCond(i)).Filter(actor, targets);
		}
		return targets;
	}

	static IngamePieceController Piece(int id, int hp, int hpMax)
	{
		return new IngamePieceController { StagePieceId = id, HpMax = hpMax, Hp = hp };
	}

	[Fact]
	public void FindConditionsApplyInOrderAndTheLowestHpRateIsAFractionNotTheLowestHp()
	{
		// Hp >= 55 keeps 80/400 and 55/60 (the bound itself included); the lowest rate is then 80/400 (20%), not 55/60 with fewer Hp.
		var func = Func(Cond.HpGteq, 55, Cond.HpMinRate);
		var found = FirstTargets(func, Piece(2, 40, 40), Piece(3, 80, 400), Piece(4, 55, 60));

		Assert.Equal(new[] { 3 }, found.Select(p => p.StagePieceId));
	}
}
