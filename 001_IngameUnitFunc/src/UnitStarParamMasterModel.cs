/// <summary>
/// ユニットの星色別のパラメータを提供するModel
/// </summary>
public class UnitStarParamMasterModel : UnitStarParamMasterBaseModel
{
	public UnitStarParamMasterModel() : base()
	{
		// none
	}

	public UnitStarParamMasterModel(UnitStarParamMasterBaseModel baseModel) : base(baseModel)
	{
		// none
	}

	/// <summary>
	/// Each stat adds the star's flat bonus to the level-based value.
	/// </summary>
	public int CalcHp(int baseHp)
	{
		return baseHp + hp;
	}

	public int CalcAp(int baseAp)
	{
		return baseAp + ap;
	}

	public int CalcAtk(int baseAtk)
	{
		return baseAtk + atk;
	}

	public int CalcDfs(int baseDfs)
	{
		return baseDfs + dfs;
	}

	public int CalcSkillCnt(int baseSkillCnt)
	{
		// This one subtracts instead: a base AP of 6 with skillCnt 2 costs 4, with no clamp at
		// zero.
		return baseSkillCnt - skillCnt;
	}
}
