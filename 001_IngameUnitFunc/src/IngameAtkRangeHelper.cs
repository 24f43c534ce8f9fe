/*
 * Decides which pieces a unit's attack function can hit from its grid rectangle in a given
 * direction, and uses that to find a direction in which anything, or one particular target, can be
 * hit. Every search ends in the sideId-based GetAttackables, which reads the stage's unit and
 * piece sheets through the scene singleton. The direction searches walk four directions starting
 * from a preferred one and stop at the first that yields a hit.
 */
using System.Collections.Generic;
using UO_XY = Vector2I;

public static class IngameAtkRangeHelper
{
    public static bool HasAttackablesAround(
        IngamePieceController unit,
        IUnitFuncModel unitFunc,
        bool isUnitOnly
    )
    {
        UO_XY enableDir;
        return HasAttackablesAround(unit, unitFunc, unit.GridDir, out enableDir, isUnitOnly);
    }

    public static bool HasAttackablesAround(
        IngamePieceController unit,
        IUnitFuncModel unitFunc,
        UO_XY firstDir,
        out UO_XY enableDir,
        bool isUnitOnly = false
    )
    {
        enableDir = UO_XY.zero;
        // Directions come in the enumerator's order starting from firstDir, so the earliest
        // direction with a hit wins; enableDir stays zero when no direction has one.
        var dirs = IngameDir8.CreateDir4Enumerator(firstDir);
        while (dirs.MoveNext())
        {
            var dir = dirs.Current;
            var ret = GetAttackables(unit, dir, unitFunc);
            if (isUnitOnly)
            {
                // When only units count, pieces without AsUnit are dropped before the emptiness
                // check.
                ret.Filter(piece => piece.AsUnit != null);
            }
            if (0 < ret.Count)
            {
                enableDir = dir;
                return true;
            }
        }

        return false;
    }

    public static bool IsInAtkRangeAround(
        IngamePieceController unit, IUnitFuncModel unitFunc, IngamePieceController target
    )
    {
        UO_XY enableDir;
        return IsInAtkRangeAround(unit, unitFunc, target, unit.GridDir, out enableDir);
    }

    public static bool IsInAtkRangeAround(
        IngamePieceController unit,
        IUnitFuncModel unitFunc,
        IngamePieceController target,
        UO_XY firstDir,
        out UO_XY enableDir
    )
    {
        enableDir = UO_XY.zero;
        if (target == null)
        {
            return false;
        }
        var dirs = IngameDir8.CreateDir4Enumerator(firstDir);
        while (dirs.MoveNext())
        {
            var dir = dirs.Current;
            var ret = GetAttackables(unit, dir, unitFunc);
            if (ret.Contains(target))
            {
                enableDir = dir;
                return true;
            }
        }

        return false;
    }

    public static List<IngamePieceController> GetAttackables(
        int sideId, RectI gridRect, UO_XY gridDir, IUnitFuncModel unitAction, IngamePieceController actor = null
    )
    {
        var scene = IngameSceneController.Instance;
        var stage = scene.stage;
        var results = new List<IngamePieceController>();
        var cells = (IList<UnitAtkRangeCell>)unitAction.AtkRange.GetCells(gridRect, gridDir);
        var unit = actor as IngameUnitPieceController;
        // A DressChangeAtkRange dress swaps in the attack range of the function whose id is its
        // prmValue, when prmValue2 is 0 or equals this action's ActTypeId.
        if (unit != null && unit.Dresser.HasDress(UnitFuncConst.FuncSubType.DressChangeAtkRange))
        {
            var isDummyAttack = false;
            if (cells.Count == 1)
            {
                // A lone cell on the actor's own position with AtkRangeMask 1 counts as a dummy
                // attack and keeps its original range.
                isDummyAttack = (cells[0].Pos == unit.GridPos) && (unitAction.AtkRangeMask == 1);
            }

            if (!isDummyAttack)
            {
                var dress = unit.Dresser.GetOrNull(UnitFuncConst.FuncSubType.DressChangeAtkRange);
                var checkAndEnabled = (dress.prmValue2 == 0) || (dress.prmValue2 == unitAction.ActTypeId);
                var func = SingletonMonoBehaviour<UnitManager>.Instance.UnitFuncMasters.GetOrNullWithAssert(dress.prmValue);
                if (func != null)
                {
                    if (checkAndEnabled)
                    {
                        cells = func.AtkRange.GetCells(gridRect, gridDir);
                    }
                }
            }
        }
        var targetSideFlag = unitAction.GetTargetSideFlag(sideId);
        for (int i = 0, ie = cells.Count; i < ie; i++)
        {
            var cell = cells[i];
            // Each cell checks both the unit sheet and the piece sheet, so one cell can add two
            // entries; a match needs the candidate's SideId bits to overlap the action's target
            // side flag.
            var u = stage.unitSheet.GetUnitOrNull(cell.Pos);
            if ((u != null) && ((targetSideFlag & u.SideId) != 0))
            {
                results.Add(u);
            }
            var p = stage.pieceSheet.GetPieceOrNull(cell.Pos);
            if ((p != null) && (p.IsTagetable) && ((targetSideFlag & p.SideId) != 0))
            {
                // For sideId 2 with AtkRangeMask 1, pieces that are not units are left out.
                if ((sideId == 2)
                    && (unitAction.AtkRangeMask == 1)
                    && (p.AsUnit == null))
                {
                    continue;
                }
                results.Add(p);
            }
        }
        return results;
    }

    public static IList<IngamePieceController> GetAttackables(
        IngamePieceController unit, UO_XY dir, IUnitFuncModel unitAction
    )
    {
        return GetAttackables(unit.SideId, unit.GridRect, dir, unitAction, unit);
    }
    public static IList<IngamePieceController> GetAttackables(IngameUnitGroup unitGroup, UO_XY dir)
    {
        var leader = unitGroup.Leader;
        return GetAttackables(leader, dir, leader.SelectedNAct.FirstFunc);
    }

    public static UO_XY GetAttackableDirInAround(IngameUnitPieceController tapUnit)
    {
        var app = IngameSceneController.Instance;
        var playerUnit = app.unitManager.ownUnit;
        var src = playerUnit.GridRect;
        var dst = tapUnit.GridRect;
        // First try the direction from the player unit toward the tapped unit, snapped to a 4- or
        // 8-way direction, using the group leader's first function.
        var dirOrg = IngameDir8.Normalize4Or8Dir(IngameHelper.GetDeltaGridXY(ref src, ref dst));
        if (GetAttackables(playerUnit.Group, dirOrg).Contains(tapUnit))
        {
            return dirOrg;
        }
        // Otherwise scan the four directions starting from the 4-way snap, skipping that snap
        // itself; if none reaches the tapped unit, the player keeps its current facing.
        var dirIter = IngameDir8.CreateDir4Enumerator(IngameDir8.Normalize4Dir(dirOrg));
        while (dirIter.MoveNext())
        {
            var dir = dirIter.Current;
            if (dir != IngameDir8.Normalize4Dir(dirOrg))
            {
                var enableTargets = GetAttackables(playerUnit.Group, dir);
                if (enableTargets.Contains(tapUnit))
                {
                    return dir;
                }
            }
        }
        return playerUnit.GridDir;
    }
}
