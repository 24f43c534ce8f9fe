/*
 * Holds a party of unit controllers that share one grid position, direction, footprint and set of
 * group dresses. firstForm keeps the order fixed at creation, and each unit's ingroupFirstIndex
 * points into it. units is the current order, with the leader at index 0. A leader change rebuilds
 * units from firstForm and re-sorts it, and Write and Read save and restore that order by
 * StagePieceId. The view, the exchange counter and BP sharing act on the same units list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IngameUnitFunc;
using UnityEngine;

public class IngameUnitGroup
{
    public int CurStageRoomId;

    public List<Vector2I> last2GridPoses;

    private IngameUnitGroupView view;

    /// <summary>順番確定時の全てのユニット</summary>
    public List<IngameUnitPieceController> firstForm;

    public List<IngameUnitPieceController> units;


    public int stageUnitGroupId;

    // --- properties

    public IngameUnitGroup(int _stageUnitGroupId, IList<IngameUnitPieceController> _units)
    {
        this.stageUnitGroupId = _stageUnitGroupId;
        this.Dresser = Dresser.CreateForUnitGroup(this);
        this.GridPos = Vector2I.zero;
        this.GridDir = Vector2I.up * -1;
        this.firstForm = new List<IngameUnitPieceController>(_units);
        this.units = new List<IngameUnitPieceController>(this.firstForm);
        this.last2GridPoses = new List<Vector2I>();

        // GridSize ends as the per-axis maximum of the members' sizes, starting from the
        // property's default; e.g. 1x1 and 2x1 members give 2x1.
        for (var i = 0; i < this.firstForm.Count; ++i)
        {
            var unit = this.firstForm[i];
            var gridSize = this.GridSize;
            gridSize.x = Mathf.Max(gridSize.x, unit.GridSize.x);
            gridSize.y = Mathf.Max(gridSize.y, unit.GridSize.y);
            this.GridSize = gridSize;
        }

        // Every member is linked back to this group and remembers its firstForm slot, which
        // FindAliveIndex and the sort rely on.
        for (var i = 0; i < this.firstForm.Count; ++i)
        {
            var unit = this.firstForm[i];
            unit.Group = this;
            unit.ingroupFirstIndex = i;
        }
    }

    // 歩行レベル。
    //	1.とりあえず歩行と飛行の2値。
    public int WalkLv
    {
        get
        {
            if (this.IsFlying) return 2;
            else return 1;
        }
    }

    public Vector2I GridPos { get; set; }
    public Vector2I GridDir { get; set; }
    public Vector2I GridSize { get; set; }

    public RectI GridRect
    {
        get
        {
            var pos = this.GridPos;
            var size = this.GridSize;
            return new RectI(pos.x, pos.y, size.x, size.y);
        }
    }

    public int UnderPanelPieceId { get; set; }
    public int LastUnderSimpleTileId { get; set; }

    public IngameUnitGroupView View { get; set; }

    /// <summary>
    /// Reads the current order, so an empty group throws on access.
    /// </summary>
    public IngameUnitPieceController Leader
    {
        get { return this.units[0]; }
    }

    public Dresser Dresser { get; private set; }

    /// <summary>
    /// SideId 1 counts as player and 2 as enemy; any other value is neither.
    /// </summary>
    public bool IsEnemySide
    {
        get { return this.Leader.SideId == 2; }
    }

    public bool IsPlayerSide
    {
        get { return this.Leader.SideId == 1; }
    }

    public int LeaderId { get { return this.units[0].StagePieceId; } }

    /// <summary>
    /// Searches firstForm, so a member is found even if the current order no longer lists it; an
    /// unknown id returns null.
    /// </summary>
    public IngameUnitPieceController GetByStagePieceId(int stagePieceId)
    {
        for (var i = 0; i < this.firstForm.Count; ++i)
        {
            var unit = this.firstForm[i];
            if (unit.StagePieceId == stagePieceId)
            {
                return unit;
            }
        }
        return null;
    }

    public IngameUnitPieceController GetAt(int index)
    {
        return this.units[index];
    }

    /// <summary>
    /// Does nothing while the leader lives or when no member is alive. Otherwise it promotes the
    /// first living unit in current order and puts it on the unit sheet.
    /// </summary>
    public void CheckChangeLeader()
    {
        var leader = this.Leader;
        if (leader.IsAlive) return;

        //リーダーが死んでいる同行するキャラが生きてたらチェンジ
        var firstFormIndex = this.FindAliveIndex();

        if (firstFormIndex == -1) return;

        this.SetLeaderByFirstFormIndex(firstFormIndex);

        IngameSceneController.Instance.stage.unitSheet.PutUnit(this.Leader);
    }

    public int FindAliveIndex()
    {
        for (var i = 0; i < this.units.Count; ++i)
        {
            var unit = this.GetAt(i);
            if (unit.IsAlive)
            {
                // Returns a firstForm index, not a position in units, which is what
                // SetLeaderByFirstFormIndex expects.
                return unit.ingroupFirstIndex;
            }
        }
        return -1;
    }

    /// <summary>
    /// リーダー、生存、ingroupFirstIndex順でソートする
    /// Array.Sortの実装次第で結果が変化する可能性があるが
    /// 大丈夫だと思う
    /// </summary>
    private int IngroupUnitComparison(IngameUnitPieceController a, IngameUnitPieceController b)
    {
        // Order: the unit at units[0] first, then living units before dead ones, then by firstForm
        // index.
        if (a == this.Leader) return -1;
        if (b == this.Leader) return 1;

        if (a.IsAlive && b.IsDead) return -1;
        if (a.IsDead && b.IsAlive) return 1;

        return a.ingroupFirstIndex.CompareTo(b.ingroupFirstIndex);
    }

    // firstFormIndex は firstForm のインデックス。
    public void SetLeaderByFirstFormIndex(int firstFormIndex)
    {
        // Example: firstForm [A,B,C,D], index 2, B dead. The swap gives [C,B,A,D] and the sort
        // gives [C,A,D,B], so C leads, living A and D follow by first index, and dead B goes last.
        this.units.CopyFrom(this.firstForm);
        var head = this.units[0];
        this.units[0] = this.units[firstFormIndex];
        this.units[firstFormIndex] = head;
        this.units.Sort(IngroupUnitComparison);

        // Every member's ingroupIndex is renumbered to its new slot, and its body is anchored to
        // the new leader's transform.
        for (var i = 0; i < this.units.Count; ++i)
        {
            var unit = this.GetAt(i);
            unit.ingroupIndex = i;
            unit.UnitBody.anchorUnitTransform = this.Leader.UnitBody.transform;
        }


        if (this.Leader.IsAlive)
        {
            this.Leader.UnitBody.bodyObj.SetActive(true);
        }
    }

    public bool IsAllDead
    {
        get
        {
            for (int i = 0; i < units.Count; i++)
            {
                if (units[i].IsAlive)
                {
                    return false;
                }
            }
            return true;
        }
    }

    //設定がオンで、ターン内に交代済みなら false
    public bool CanUnitExchange
    {
		get
		{
			// With the once-per-turn setting off, exchange is always allowed.
			if (!SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingame_IsEnableUnitChangeOnce)
			{
				return true;
			}
			else
			{
				return (InturnUnitExchangeCount <= 0);
			}
        }
    }

    /// <summary>
    /// Only read in this class; CanUnitExchange treats any value above 0 as already exchanged.
    /// </summary>
    public int InturnUnitExchangeCount { get; set; }

    public void RefleshParameters()
    {
        var group = this;

        // Only dress types 4009 and 3005 act here; others are ignored.
        for (var i = 0; i < group.Dresser.activeDresses.Count; i++)
        {
            var dress = group.Dresser.activeDresses[i];

            switch (dress.dressType)
            {
                // 真っ暗
                case (4009):
                    IngameSceneController.Instance.UnitLogicDarkness(group); break;
                // 静寂
                case (3005):
                    dress.isSilent = true;
                    break;
            }
        }
    }

    public bool IsFlying
    {
        get
        {
            return this.Dresser.HasDress(3003);
        }
    }

    /// <summary>
    /// Checks the members of the passed group's leader, not this group's, and returns true at the
    /// first member holding dressType.
    /// </summary>
    public bool GroupMemberHasDress(IngameUnitGroup group, int dressType)
    {
        var groupMembers = group.Leader.GroupMembers;
        var result = false;

        foreach (var groupMember in groupMembers)
        {
            if (groupMember.Dresser.HasDress(dressType))
            {
                result = true;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// True when at least one member can act on its own; CanMove, by contrast, depends on the
    /// leader alone.
    /// </summary>
    public bool CanNAct
    {
        get
        {
            for (var i = 0; i < this.units.Count; ++i)
            {
                var unit = this.units[i];
                if (unit.CanNActSelf) return true;
            }
            return false;
        }
    }

    public bool CanAnyAct
    {
        get
        {
            for (var i = 0; i < this.units.Count; ++i)
            {
                var unit = this.units[i];
                if (unit.CanAnyActSelf) return true;
            }
            return false;
        }
    }

    public bool CanMove
    {
        get
        {
            return this.Leader.CanMoveSelf;
        }
    }

    public void IncrementBpFrom(IngameUnitPieceController actor)
    {
        // The actor and dead members gain nothing. Each other member gets +1 BP inside its own
        // PushClipEvent/PopClipEvent pair, so every pushed event is popped. Example: Bp 2 with
        // BpMax 3 rises to 3, then resets to 0 with a BP-full event and a 0.3 s delay, then
        // recovers ingame_ApAssistValue AP.
        for (var i = 0; i < this.units.Count; ++i)
        {
            var unit = this.units[i];
            if (unit == actor) continue;
            if (unit.IsDead) continue;

            // ---

            {
                var prevBp = unit.Bp;
                unit.Bp += 1;

                IngameSceneController.Instance.PushClipEvent(IngameSequence.BaseClipEvent.CreateBpChange(unit.StagePieceId, new IngameSequence.ValueDiffI(prevBp, unit.Bp)));
            }

            // ---

            if (unit.Bp >= unit.BpMax)
            {
                {
                    var prevBp = unit.Bp;
                    unit.Bp = 0;
                    IngameSceneController.Instance.AddClipEvent(IngameSequence.BaseClipEvent.CreateBpFull(unit.StagePieceId, new IngameSequence.ValueDiffI(prevBp, unit.Bp)));
                }

                IngameSceneController.Instance.sequenceMaker.AddDelaySec(0.3f);

                // 増えた結果APが回復する仕様をいれる
                {
                    var pointToAdd = SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingame_ApAssistValue;
                    unit.RecoverAp(pointToAdd);
                }
            }

            IngameSceneController.Instance.PopClipEvent();
        }
    }

    /// <summary>
    /// Keeps a two-item history with the older position at index 0: [p1, p2] plus p3 gives [p2,
    /// p3]. A list longer than two is cleared instead.
    /// </summary>
    public void LastGridPosAdd(Vector2I gridPos)
    {
        var count = this.last2GridPoses.Count;

        switch (count)
        {
            case (0):
            case (1):
                this.last2GridPoses.Add(gridPos);
                break;
            case (2):
                this.last2GridPoses[0] = this.last2GridPoses[1];
                this.last2GridPoses[1] = gridPos;
                break;
            default:
                this.last2GridPoses.Clear();
                break;
        }
    }

    public void Write(IngameProgress.UnitGroup baseModel)
    {
        var self = this;

        baseModel.stageUnitGroupId = self.stageUnitGroupId;
        baseModel.dresses = self.Dresser.Export();
        // Both orders are saved as StagePieceIds so Read can map them back onto existing
        // controllers.
        baseModel.firstForm = self.firstForm.Map(d => IngamePieceController.GetStagePieceId(d)).ToArray();
        baseModel.curForm = self.units.Map(d => IngamePieceController.GetStagePieceId(d)).ToArray();
        baseModel.underPanelPieceId = self.UnderPanelPieceId;
    }

    public void Read(IngameProgress.UnitGroup baseModel)
    {
        var self = this;

        // Rebuilds only the current order, the under-panel id and the dresses. firstForm and
        // stageUnitGroupId come from the constructor, so every id in curForm must belong to a
        // firstForm member.
        self.units.Clear();

        for (var i = 0; i < baseModel.curForm.Length; i++)
        {
            var stagePieceId = baseModel.curForm[i];
            var unit = self.GetByStagePieceId(stagePieceId);
            self.units.Add(unit);
            unit.ingroupIndex = i;
        }

        self.UnderPanelPieceId = baseModel.underPanelPieceId;

        self.Dresser.Import(baseModel.dresses);
    }
}
