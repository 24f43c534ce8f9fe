/*
 * Resolves the ability ids of an equip row to ability master models from UnitManager. The two
 * seven-slot lists are built once on first read, and the leader ability is looked up again on each
 * read.
 */
using System.Collections.Generic;

public class UnitEquipAbilityMasterModel : UnitEquipAbilityMasterBaseModel
{
	private UnitAbilityMasterModel[] abilities;

	private UnitAbilityMasterModel[] eneAbilities;

	public UnitEquipAbilityMasterModel()
	{
	}

	public UnitEquipAbilityMasterModel(UnitEquipAbilityMasterBaseModel baseModel) : base(baseModel)
	{
	}

	private static UnitAbilityMasterModel[] CreateAbilities(params int[] ids)
	{
		List<UnitAbilityMasterModel> list = new List<UnitAbilityMasterModel>();
		foreach (int num in ids)
		{
			// Zero ids and ids with no master entry are skipped, so the array can be shorter than
			// seven and its positions need not match the slot numbers.
			if (num != 0)
			{
				UnitAbilityMasterModel orNullWithAssert = SingletonMonoBehaviour<UnitManager>.Instance.UnitAbilityMasters.GetOrNullWithAssert(num, string.Empty);
				if (orNullWithAssert != null)
				{
					list.Add(orNullWithAssert);
				}
			}
		}
		return list.ToArray();
	}

	public UnitAbilityMasterModel LeaderAbility
	{
		get
		{
			// A zero id means no leader ability.
			if (this.leaderAbilityId == 0)
			{
				return null;
			}
			return SingletonMonoBehaviour<UnitManager>.Instance.UnitAbilityMasters.GetOrNullWithAssert(this.leaderAbilityId, string.Empty);
		}
	}

	public UnitAbilityMasterModel EneLeaderAbility
	{
		get
		{
			return null;
		}
	}

	public UnitAbilityMasterModel[] Abilities
	{
		get
		{
			// Built once; later changes to ability1Id through ability7Id are not reflected.
			if (this.abilities == null)
			{
				this.abilities = UnitEquipAbilityMasterModel.CreateAbilities(new int[]
				{
					this.ability1Id,
					this.ability2Id,
					this.ability3Id,
					this.ability4Id,
					this.ability5Id,
					this.ability6Id,
					this.ability7Id
				});
			}
			return this.abilities;
		}
	}

	public UnitAbilityMasterModel[] EneAbilities
	{
		get
		{
			// Enemy abilities are cached the same way from eneAbility1Id through eneAbility7Id.
			if (this.eneAbilities == null)
			{
				this.eneAbilities = UnitEquipAbilityMasterModel.CreateAbilities(new int[]
				{
					this.eneAbility1Id,
					this.eneAbility2Id,
					this.eneAbility3Id,
					this.eneAbility4Id,
					this.eneAbility5Id,
					this.eneAbility6Id,
					this.eneAbility7Id
				});
			}
			return this.eneAbilities;
		}
	}
}
