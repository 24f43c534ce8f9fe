/*
 * Shows a unit's or group's attack range as pooled, blinking sprites on the stage grid. Setup must
 * run first, since it creates the sprite pool and caches the scene that Update and every show
 * method use. Each show method builds a map from grid cell to bit flags and passes it to the
 * map-based ShowAtkRangeMarker. That method resets the effect state, frees all sprites, places one
 * sprite per flyable cell and records the covered bounds in GridRect. Update then recolors the
 * active sprites each frame from the mode flags and the time elapsed since the last show.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IngameAtkRangeMarker : MonoBehaviour
{
    const int poolCapacity = 64;

    [SerializeField]
    tk2dBaseSprite baseItem;

    public ObjectPool<tk2dBaseSprite> itemPool;
    public Color baseColor;

    /// <summary>
    /// Id of the last shown range (the actor's StagePieceId, or 0 for a group), checked by
    /// AtkRangeClear(int).
    /// </summary>
    int curId;
    float elapsedTime;
    bool isBattle;
    /// <summary>
    /// World centers of the cells under attack; in battle mode only sprites at these positions stay
    /// visible.
    /// </summary>
    List<Vector3> targetCenterPosList = new List<Vector3>();
    bool isAtkRangeWithFilter;
    bool isRangeChangeEffectBefore;
    bool isRangeChangeEffectAfter;

    int sortingOrder;
    IngameSceneController scene;

    public RectI GridRect { get; set; }

    public void Setup()
    {
        baseColor = baseItem.color;

        // Pooled sprites are hidden when created and when freed; each allocation shows the sprite
        // and gives it the current sortingOrder.
        itemPool = ObjectPool.CreateForGameObject(
                                     poolCapacity,
                                     baseItem,
                                     (item, i) => item.gameObject.SetActive(false),
                                     item =>
                                     {
                                         item.gameObject.SetActive(true);
                                         item.SortingOrder = sortingOrder;
                                     },
                                     item => item.gameObject.SetActive(false));

        scene = IngameSceneController.Instance;
    }

    void Update()
    {
        var items = itemPool.Actives;
        var baseColor = this.baseColor;
        var lastColor = baseColor;
        lastColor.a = 0.0f;

        var period = 0.75f;

        var isFilterBattle = (isAtkRangeWithFilter) && (isBattle);

        if (isAtkRangeWithFilter)
        {
            baseColor.a = 0.7f;
        }
        if (isFilterBattle)
        {
            baseColor.a = 1.0f;
            period = 0.1f;
        }
        // The range-change effects override the alpha set above: the before effect fades from 1 to
        // 0 over 0.8 s and the after effect from 0 to 1 over 0.5 s, with Lerp clamping once that
        // time has passed.
        if (isRangeChangeEffectBefore)
        {
            period = 0.05f;
            baseColor.a = Mathf.Lerp(1.0f, 0.0f, elapsedTime / 0.8f);
        }
        else if (isRangeChangeEffectAfter)
        {
            period = 0.05f;
            baseColor.a = Mathf.Lerp(0.0f, 1.0f, elapsedTime / 0.5f);
        }

        // PingPong over period makes the factor run 0→1→0 every two periods, fading between the
        // chosen color and a transparent copy; with period 0.75 it is half faded at 0.375 s and
        // fully transparent at 0.75 s.
        var color = Color.Lerp(baseColor, lastColor, Mathf.PingPong(elapsedTime, period) / (float)period);

        for (int i = items.Count - 1; 0 <= i; i--)
        {
            var item = items[i];
            item.color = color;

            // Outside battle every sprite blinks; in battle a sprite whose local position is not a
            // stored target center turns transparent, and the match depends on both positions
            // coming from GetGridCenterWorldPos.
            if (targetCenterPosList.Contains(item.transform.localPosition) || (!isBattle))
            {
                item.color = color;
            }
            else
            {
                baseColor.a = 0.0f;
                item.color = baseColor;
            }
        }

        elapsedTime += Time.deltaTime;
    }

    public int SortingOrder
    {
        get { return sortingOrder; }
        set
        {
            sortingOrder = value;
            // Only active sprites are updated here; sprites allocated later get the value through
            // the pool's alloc callback.
            foreach (var item in itemPool.Actives)
            {
                item.SortingOrder = sortingOrder;
            }
        }
    }

    public Vector3 CenterWolrdPos
    {
        get{ return IngameGridModel.Default.GetGridRectCenterWorldPos(GridRect); }
    }

    IDictionary<Vector2I, int> GetGroupAttackRangeMap(IngameUnitGroup unitGroup)
    {
        var ret = new Dictionary<Vector2I, int>();
        for (var i = 0; i < unitGroup.units.Count; i++)
        {
            var unit = unitGroup.GetAt(i);
            // FirstFuncを代表表示とする
            if (unit.CanNActSelf == false)
            {
                continue;
            }
            var cells = unit.SelectedNAct.FirstFunc.AtkRange.GetCells(unit.GridRect, unit.GridDir);
            for (var j = 0; j < cells.Count; j++)
            {
                var cell = cells[j];
                // Each unit that can act sets bit i for its index in the group, so a cell covered
                // by units 0 and 2 holds 5 and later counts as 2.
                ret[cell.Pos] = ret.getOr(cell.Pos, 0) | (1 << i);
            }
        }
        return ret;
    }

    IDictionary<Vector2I, int> GetUnitAttackRangeMap(
        IngameUnitPieceController unit,
        UnitFuncMasterModel unitFunc,
        bool isWithoutDress = false
    )
    {
        var ret = new Dictionary<Vector2I, int>();
        var cells = unitFunc.AtkRange.GetCells(unit.GridRect, unit.GridDir);
        // Applies the same dress substitution as IngameAtkRangeHelper.GetAttackables;
        // isWithoutDress skips it.
        if (!isWithoutDress && unit.Dresser.HasDress(UnitFuncConst.FuncSubType.DressChangeAtkRange))
        {
            var isDummyAttack = false;
            if (cells.Count == 1)
            {
                isDummyAttack = (cells[0].Pos == unit.GridPos) && (unitFunc.AtkRangeMask == 1);
            }

            if (!isDummyAttack)
            {
                var dress = unit.Dresser.GetOrNull(UnitFuncConst.FuncSubType.DressChangeAtkRange);
                var checkAndEnabled = (dress.prmValue2 == 0) || (dress.prmValue2 == unitFunc.ActTypeId);
                var func = SingletonMonoBehaviour<UnitManager>.Instance.UnitFuncMasters.GetOrNullWithAssert(dress.prmValue);
                if (func != null)
                {
                    if (checkAndEnabled)
                    {
                        cells = func.AtkRange.GetCells(unit.GridRect, unit.GridDir);
                    }
                }
            }
        }
        for (int i = 0, ie = cells.Count; i < ie; i++)
        {
            var cell = cells[i];
            // Every cell of a single unit gets bit 2 alone, which counts as one.
            ret[cell.Pos] = ret.getOr(cell.Pos, 0) | 2;
        }
        return ret;
    }

    public void AtkRangeClear(int atkRangeMarkerId)
    {
        // Clears only when the id matches the last shown range, so an older owner cannot wipe a
        // newer display.
        if (curId != atkRangeMarkerId)
        {
            return;
        }
        itemPool.FreeAll();
    }

    public void AtkRangeClear()
    {
        itemPool.FreeAll();
    }

    public void ShowAtkRangeMarkerForPlayerUnitGroup()
    {
        var group = scene.unitManager.ownUnitGroup;
        var leader = group.Leader;
        ShowAtkRangeMarker(leader, leader.SelectedNAct.FirstFunc);
    }

    public void ShowAtkRangeMarker(IngameUnitGroup group)
    {
        var map = GetGroupAttackRangeMap(group);
        ShowAtkRangeMarker(map, 0, group.Leader);
    }

    public void ShowAtkRangeWithBattleEffect(IngameUnitPieceController actor, UnitFuncMasterModel unitFunc, List<Vector2I> targetPoses, bool isViewBase)
    {
        if (isViewBase)
        {
            ShowAtkRangeForView(actor, unitFunc);
        }
        else
        {
            ShowAtkRangeMarker(actor, unitFunc);
        }

        // Targets are recorded after the show call because that call empties the target list and
        // resets isBattle; a null list leaves battle mode off.
        if (targetPoses != null)
        {
            if (0 < targetPoses.Count)
            {
                foreach (Vector2I p in targetPoses)
                {
                    var tmpPos = scene.stage.tileMap.grid.GetGridCenterWorldPos(p);
                    targetCenterPosList.Add(tmpPos);
                }
                isBattle = true;
            }
            else
            {
                isBattle = false;
            }
        }
    }

    public void ShowAtkRangeMarker(IngameUnitPieceController actor, UnitFuncMasterModel unitFunc)
    {
        var map = GetUnitAttackRangeMap(actor, unitFunc);
        ShowAtkRangeMarker(map, actor.StagePieceId, actor, unitFunc.HasFilter);
        // Enemy markers and element icons are refreshed only when the actor's leader is the
        // player's own unit.
        if (actor.Leader == scene.unitManager.ownUnit)
        {
            scene.UpdateEnemyAttackMarker(actor, unitFunc);
            scene.UpdateElemIconInAttackRange(actor, unitFunc);
        }
    }

    public void ShowFlashAtkRangeMarker(IngameUnitPieceController actor, UnitFuncMasterModel unitFunc, bool isDummy)
    {
        var map = GetUnitAttackRangeMap(actor, unitFunc, isWithoutDress: true);
        ShowAtkRangeMarker(map, actor.StagePieceId, actor, unitFunc.HasFilter);

        // The effect flag is set after showing, since the show call clears both flags; a dummy
        // fades the range in, otherwise it fades out.
        if (isDummy)
        {
            isRangeChangeEffectAfter = true;
        }
        else
        {
            isRangeChangeEffectBefore = true;
        }
    }

    public void ShowAtkRangeForView(IngameUnitPieceController actor, UnitFuncMasterModel unitFunc)
    {
        var map = new Dictionary<Vector2I, int>();
        // Uses the body's current world position and facing instead of the unit's grid state, and
        // applies no dress substitution.
        var pos = actor.UnitBody.Grid.GetGridPosByWorldPos(actor.UnitBody.transform.position);
        var gridRect = new RectI(pos.x, pos.y, actor.GridSize.x, actor.GridSize.y);
        var dir = VectorHelper.XYZ_to_XZ(actor.UnitBody.dir);
        var cells = unitFunc.AtkRange.GetCells(gridRect, (Vector2I)dir);
        for (int i = 0, ie = cells.Count; i < ie; i++)
        {
            var cell = cells[i];
            map[cell.Pos] = map.getOr(cell.Pos, 0) | 2;
        }
        ShowAtkRangeMarker(map, actor.StagePieceId, actor, unitFunc.HasFilter);
        if (actor.Leader == scene.unitManager.ownUnit)
        {
            scene.UpdateEnemyAttackMarker(actor, unitFunc);
            scene.UpdateElemIconInAttackRange(actor, unitFunc);
        }
    }

    public void ShowAtkRangeMarker(IDictionary<Vector2I, int> map, int atkRangeMarkerId, IngameUnitPieceController actor, bool hasFilter = false)
    {
        targetCenterPosList.Clear();
        isBattle = false;
        isRangeChangeEffectBefore = false;
        isRangeChangeEffectAfter = false;
        AtkRangeClear();
        elapsedTime = 0.0f;
        curId = atkRangeMarkerId;

        // Bounds start at 99 and 0 so the first flyable cell sets them; with no flyable cell
        // GridRect becomes (99, 99, -98, -98).
        const int MIN = 99;
        var minX = MIN;
        var minY = MIN;
        var maxX = 0;
        var maxY = 0;
        foreach (var pair in map)
        {
            var p = pair.Key;
            var value = pair.Value;

            // Cells failing the flyable tile check get no sprite and do not widen the bounds.
            if (!scene.stage.tileMap.flyableTileMatcher.IsMatch(ref p))
            {
                continue;
            }

            minX = Mathf.Min(minX, p.x);
            maxX = Mathf.Max(maxX, p.x);
            minY = Mathf.Min(minY, p.y);
            maxY = Mathf.Max(maxY, p.y);

            var pos = scene.stage.tileMap.grid.GetGridCenterWorldPos(p);

            var item = itemPool.Alloc();
            // When the pool yields no sprite the cell is skipped, but it has already widened the
            // bounds.
            if (item == null)
            {
                continue;
            }
            var count = 0;
            // Counts how many of the low five bits are set, to pick the sprite variant.
            for (var i = 0; i < 5; i++)
            {
                if ((value & (1 << i)) != 0)
                {
                    count++;
                }
            }

            // Player-side ranges use the filter sprite when the function has a filter and
            // otherwise the count variant, e.g. count 2 gives attack_range_marker_02; other sides
            // always use one fixed sprite.
            isAtkRangeWithFilter = hasFilter && actor.IsPlayerSide;
            if (actor.IsPlayerSide)
            {
                if (isAtkRangeWithFilter)
                {
                    item.SetSprite("attack_range_marker_03");
                }
                else
                {
                    item.SetSprite("attack_range_marker_" + count.ToString("00"));
                }
            }
            else
            {
                item.SetSprite("attack_range_marker_01_02");
            }

            item.transform.localPosition = pos;
        }

        // Example: flyable cells spanning x 3..5 and y 2 give RectI(3, 2, 3, 1).
        GridRect = new RectI(minX, minY, maxX - minX + 1, maxY - minY + 1);
    }
}
