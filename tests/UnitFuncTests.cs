using System.Collections.Generic;
using System.Linq;
using LitJson;
using Xunit;

/// <summary>A unit function's find condition as BaseUnitFunc.GetFirstTargets applies it: the function master's condition through UnitFilterFactory's filter.</summary>
public class UnitFuncTests
{
	static IngamePieceController Piece(int id, int hp, int hpMax)
	{
		return new IngamePieceController { StagePieceId = id, HpMax = hpMax, Hp = hp };
	}

	[Fact]
	public void TheLowestHpRateIsAFractionNotTheLowestHp()
	{
		BootTests.StartFresh();
		SingletonMonoBehaviour<UnitManager>.Instance.ImportUnitFunc(JsonMapper.ToObject<UnitFuncMasterBaseModel[]>(
			"[{\"id\":600,\"funcType\":1,\"firstFindCond1Type\":" + UnitFuncConst.UnitFindCondType.HpMinRate + "}]"));
		var cond = SingletonMonoBehaviour<UnitManager>.Instance.UnitFuncMasters[600].GetFirstFindCond(0);
		// The lowest rate of 40/40, 80/400 and 55/60 is 80/400 (20%), not 40/40 with the fewest Hp.
		var found = IngameUnitFunc.UnitFilterFactory.Create(cond).Filter(new IngamePieceController { StagePieceId = 1 },
			new List<IngamePieceController> { Piece(2, 40, 40), Piece(3, 80, 400), Piece(4, 55, 60) });

		Assert.Equal(new[] { 3 }, found.Select(p => p.StagePieceId));
	}
}
