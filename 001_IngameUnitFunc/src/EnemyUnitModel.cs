/*
 * An enemy unit built on the player unit model, adding drop data and a focus flag. Its stats are
 * resolved from the Bunit master table first, falling back to the player-unit lookup. Both
 * id-and-level constructors cap the level at that master's lvMax. The UnitWithLv override rebuilds
 * its cached entry whenever the id or level changes.
 */
using UnityEngine;

public class EnemyUnitModel :
    PlayerUnitModel
{
    public bool isNeedFocus;
    public EnemyUnitModel()
    {
    }

    public EnemyUnitModel(PlayerUnitBaseModel model) : base (model)
    {
    }

    public EnemyUnitModel(int _unitId, int _level, int _dropId, int _dropCount, bool _isNeedFocus)
    {
        this.unitId = _unitId;
        this.level = _level;
        this.dropId = _dropId;
        this.dropCount = _dropCount;
        this.isNeedFocus = _isNeedFocus;
        var bM = UnitManager.Instance.BunitMasters.GetOrNullWithAssert(unitId);
        // Clamp to the master's cap, e.g. level 120 with lvMax 99 becomes 99.
        this.level = Mathf.Min(this.level, bM.lvMax);
    }

    public EnemyUnitModel(int _unitId, int _level, bool _isNeedFocus)
    {
        this.unitId = _unitId;
        this.level = _level;
        this.isNeedFocus = _isNeedFocus;
        var bM = UnitManager.Instance.BunitMasters.GetOrNullWithAssert(unitId);
        this.level = Mathf.Min(this.level, bM.lvMax);
    }

    /// <summary>
    /// Set only by the five-argument constructor; the other constructors leave both at 0.
    /// </summary>
    public int dropId { get; private set; }
    public int dropCount { get; private set; }

    public override IUnitWithLvModel UnitWithLv
    {
        get
        {
            // Unlike the base check, star count is not compared here.
            if (unitWithLvCache == null || unitWithLvCache.UnitId != unitId || unitWithLvCache.Lv != level)
            {
                var bM = UnitManager.Instance.BunitMasters.GetOrNullWithAssert(unitId);
                unitWithLvCache = bM.GetWithLv(level);
            }

            return unitWithLvCache ?? base.UnitWithLv;
        }
    }
}
