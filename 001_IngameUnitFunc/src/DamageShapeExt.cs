/*
 * Maps damage shapes to a zero-based settings index, to an unsleep flag read from the
 * ingame_DamageShapeToUnsleepFlags list, and to a fixed sound id per shape.
 */
using UnityEngine;

public static class DamageShapeExt
{
	public static int ToListIndex(this UnitFuncConst.DamageShape self)
	{
		// Slash (1) maps to index 0 and Poison (7) maps to 6, while None (0) gives -1.
		var id = (int)self - 1;
		return id;
	}

	public static bool CanRemoveSleep(this UnitFuncConst.DamageShape self)
	{
		var m = SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingame_DamageShapeToUnsleepFlags;
		var i = self.ToListIndex();
		// A nonzero entry means damage of this shape can remove sleep.
		var flag = ListHelper.GetOrWithAssert<int>(m, i, 0, "ingame_DamageShapeToUnsleepFlags") != 0;
		return flag;
	}

	public static bool IsIgnoreDfs(this UnitFuncConst.DamageShape self)
	{
		return false;
	}

	public static int DamageSoundId(this UnitFuncConst.DamageShape self)
	{
		switch (self) {
		case UnitFuncConst.DamageShape.Slash:
			return 3040;
		case UnitFuncConst.DamageShape.Bleath:
			return 3042;
		case UnitFuncConst.DamageShape.Arrow:
			return 3044;
		case UnitFuncConst.DamageShape.Knock:
			return 3041;
		case UnitFuncConst.DamageShape.Magic:
			return 3043;
		case UnitFuncConst.DamageShape.Bomb:
			return 3045;
		case UnitFuncConst.DamageShape.Poison:
			return 3046;
		// None and any value outside the enum use the Slash id.
		case UnitFuncConst.DamageShape.None:
		default:
			return 3040;
		}
	}
}
