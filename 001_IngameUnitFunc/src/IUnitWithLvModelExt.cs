/*
 * Extension methods that read a levelled unit's master records from the UnitManager singleton by
 * its AiId or UnitId. When the lookup comes back null, GetDrop and GetImg build a blank record
 * holding only the id. The drop exp, coin and techquest values all go through GetDrop and are read
 * at the unit's current Lv.
 */
using System.Text;

public static class IUnitWithLvModelExt
{
	public static bool IsLvMax(this IUnitWithLvModel self)
	{
		// Uses >=, so a Lv above LvMax also counts as maxed.
		return self.Lv >= self.LvMax;
	}

	public static UnitAiMasterModel GetAi(this IUnitWithLvModel self)
	{
		// There is no fallback here, so the lookup's result goes straight to the caller, null
		// included.
		return SingletonMonoBehaviour<UnitManager>.Instance.UnitAiMasters
			.GetOrNullWithAssert(self.AiId);
	}

	public static UnitDropMasterModel GetDrop(this IUnitWithLvModel self)
	{
		var playerUnit = SingletonMonoBehaviour<UnitManager>.Instance.UnitDropMasters
				.GetOrNullWithAssert(self.UnitId);
		// The fallback keeps only unitId set, so the drop-by-level values come from a default
		// record.
		if (playerUnit == null)
		{
			playerUnit = new UnitDropMasterModel();
			playerUnit.unitId = self.UnitId;
		}
		return playerUnit;
	}

	public static UnitImgMasterModel GetImg(this IUnitWithLvModel self)
	{
		var record = SingletonMonoBehaviour<UnitManager>.Instance.UnitImgMasters
			.GetOrNullWithAssert(self.UnitId, "m_unit_imgs");
		if (record == null)
		{
			record = new UnitImgMasterModel();
			record.id = self.UnitId;
		}
		return record;
	}

	public static UnitTextMasterModel GetText(this IUnitWithLvModel self)
	{
		return SingletonMonoBehaviour<UnitManager>.Instance.GetText(self.UnitId);
	}

	public static int GetDropExp(this IUnitWithLvModel self)
	{
		return self.GetDrop().GetDropExpByLv(self.Lv);
	}

	public static int GetDropCoin(this IUnitWithLvModel self)
	{
		return self.GetDrop().GetDropCoinByLv(self.Lv);
	}

	public static int GetTechquestExp(this IUnitWithLvModel self)
	{
		return self.GetDrop().GetTechquestExpByLv(self.Lv);
	}

	public static int GetReplasableTrapId(this IUnitWithLvModel self)
	{
		// Ids in each group step by 3. For example, 10105 falls in the first group and gives 1001,
		// and any unlisted id gives 0.
		switch (self.UnitId)
		{
			case 10102:
			case 10105:
			case 10108:
			case 10111:
			case 10114:
				return 1001;
			case 10103:
			case 10106:
			case 10109:
			case 10112:
			case 10115:
				return 1002;
			case 10104:
			case 10107:
			case 10110:
			case 10113:
			case 10116:
				return 1003;
			default:
				return 0;
		}
	}

	public static string GetAbilityNamesText(this IUnitWithLvModel self)
	{
		var abilities = self.Abilities;
		// An empty ability list yields the text for id 10008 instead of an empty string.
		if (abilities.Length <= 0)
		{
			return TextHelper.Get(10008);
		}
		var builder = new StringBuilder();
		for (var index = 0; index < abilities.Length; ++index)
		{
			var ability = abilities[index];
			// A single space goes before every name but the first, so three abilities give "A B
			// C".
			if (1 <= index)
			{
				builder.Append(" ");
			}
			builder.Append(ability.name);
		}
		return builder.ToString();
	}
}
