/*
 * Stores a five-slot unit deck as flat per-slot fields rather than an array. SetUnit writes one
 * slot by index. ImportByPlayerUnits and CreateBy fill the slots in list order. GetPlayerUnits
 * rebuilds five PlayerUnitModel objects from the fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;


// ユーザー固定デッキデータ
public class FixedDeckModel
{
    public const int UnitCountMax = 5;
    /// <summary>
    /// Index 4, the final slot.
    /// </summary>
    public const int LastIndex = UnitCountMax - 1;

	public int   unit1Id;
	public int   unit1Lv;
	/// <summary>
	/// Held as a byte; SetUnit casts its int star count down, so a value outside 0–255 does not
	/// survive.
	/// </summary>
	public byte  unit1StarCnt;
    public int   unit2Id;
	public int   unit2Lv;
	public byte  unit2StarCnt;
    public int   unit3Id;
	public int   unit3Lv;
	public byte  unit3StarCnt;
    public int   unit4Id;
	public int   unit4Lv;
	public byte  unit4StarCnt;
    public int   unit5Id;
	public int   unit5Lv;
	public byte  unit5StarCnt;


    public FixedDeckModel()
    {
    }


    /// <summary>
    /// Index 0 maps to the unit1 fields and index 4 to the unit5 fields; any other index throws
    /// IndexOutOfRangeException without changing a slot.
    /// </summary>
    public void SetUnit(int index, int unitId, int unitLv, int unitStarCnt)
    {
        switch (index)
        {
            case 0: unit1Id = unitId; unit1Lv = unitLv; unit1StarCnt = (byte)unitStarCnt; break;
            case 1: unit2Id = unitId; unit2Lv = unitLv; unit2StarCnt = (byte)unitStarCnt; break;
            case 2: unit3Id = unitId; unit3Lv = unitLv; unit3StarCnt = (byte)unitStarCnt; break;
            case 3: unit4Id = unitId; unit4Lv = unitLv; unit4StarCnt = (byte)unitStarCnt; break;
            case 4: unit5Id = unitId; unit5Lv = unitLv; unit5StarCnt = (byte)unitStarCnt; break;
            default: throw new IndexOutOfRangeException("index: " + index);
        }
    }

    /// <summary>
    /// Starts from an empty deck, so a list shorter than five leaves the remaining slots at zero.
    /// </summary>
    public static FixedDeckModel CreateBy<T>(IList<T> units) where T : PlayerUnitBaseModel
    {
        var model = new FixedDeckModel();
        model.ImportByPlayerUnits(units);
        return model;
    }

    /// <summary>
    /// A null entry clears its slot to zeros. A list longer than five throws at index 5, after
    /// slots 0–4 are already written. On a reused model, slots past the list's length keep their
    /// old values.
    /// </summary>
    public void ImportByPlayerUnits<T>(IList<T> units) where T : PlayerUnitBaseModel
    {
        for (int i = 0, count = units.Count; i < count; i++)
        {
            var unit = units[i];
            if (unit == null) {
                SetUnit(i, 0, 0, 0);
            } else {
                int starCnt = PlayerUnitModel.CalcStarCnt(unit);
                SetUnit(i, unit.unitId, unit.level, starCnt);
            }
        }
    }

    /// <summary>
    /// Always returns five entries, empty slots included with unitId 0. The first constructor
    /// argument is passed as 0 for every slot.
    /// </summary>
    public List<PlayerUnitModel> GetPlayerUnits()
    {
        var playerUnits = new List<PlayerUnitModel>();

        playerUnits.Add(new PlayerUnitModel(0, unit1Id, unit1Lv, unit1StarCnt));
        playerUnits.Add(new PlayerUnitModel(0, unit2Id, unit2Lv, unit2StarCnt));
        playerUnits.Add(new PlayerUnitModel(0, unit3Id, unit3Lv, unit3StarCnt));
        playerUnits.Add(new PlayerUnitModel(0, unit4Id, unit4Lv, unit4StarCnt));
        playerUnits.Add(new PlayerUnitModel(0, unit5Id, unit5Lv, unit5StarCnt));

        return playerUnits;
    }
}
