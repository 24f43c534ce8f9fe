/*
 * Positions the visual bodies of one unit group. Setup must run first: it reparents each body
 * under this transform and registers the view on the group. SyncPos and SyncDir copy logic state
 * to the bodies, and OpenPosition and ClosePosition switch every body's formation. GetCenterPos
 * turns a formation and slot index into a world point around the leader, pulling slots in where
 * cells beside the leader read as wall.
 */
using UnityEngine;

public class IngameUnitGroupView : MonoBehaviour
{
    private IngameUnitGroup parent;

    public IngameGridModel Grid { get; set; }

    // --- MonoBehaviour ---

    public static class FormationIds
    {
        public const int Close = 1;
        public const int Open = 2;
    }

    // --- properties

    public void Setup(IngameUnitGroup _parent)
    {
        this.Grid = IngameGridModel.Default;
        this.parent = _parent;
        for (var i = 0; i < _parent.units.Count; ++i)
        {
            var unit = _parent.units[i];
            unit.UnitBody.transform.parent = this.transform;
        }
        this.parent.View = this;
    }

    // ---

    public void SyncDir()
    {
        foreach (var unit in this.parent.units)
        {
            unit.UnitBody.SyncDirFromLogic();
        }
    }

    public void SyncPos()
    {
        // The view sits at the world centre of the group's whole grid rect, and the bodies then
        // sync relative to that.
        var tpos = this.Grid.GetGridRectCenterWorldPos(this.parent.GridRect);
        this.transform.position = tpos;

        foreach (var unit in this.parent.units)
        {
            unit.UnitBody.SyncPosFromLogic();
        }
    }

    public void ClosePosition()
    {
        for (var i = 0; i < this.parent.units.Count; ++i)
        {
            var unit = this.parent.GetAt(i);
            // All bodies copy the leader's body direction before switching, so the formation is
            // rotated the same way for everyone.
            unit.UnitBody.dir = this.parent.Leader.UnitBody.dir;
            unit.UnitBody.GroupFormationId = FormationIds.Close;
            unit.UnitBody.Close();
        }
    }

    public void OpenPosition()
    {
        for (var i = 0; i < this.parent.units.Count; ++i)
        {
            var unit = this.parent.GetAt(i);
            unit.UnitBody.dir = this.parent.Leader.UnitBody.dir;
            unit.UnitBody.GroupFormationId = FormationIds.Open;
            unit.UnitBody.Open();
        }
    }

    // ---

    public Vector3 GetCenterPos(int formationId, int index)
    {
        // Open spreads slots 48 units out. Close uses 0, so slots 0 to 2 collapse onto the centre
        // while slots 3 and 4 still get their 0.5 forward z shift. Unknown ids return the centre.
        switch (formationId)
        {
            // 開いてる時は全部お互い離れる
            //widened
            case (FormationIds.Open):
                return this.transform.position + this.GetCenterRelPos(index, 48f);

            // 閉じている時は全員が中心に集まる
            //closed
            case (FormationIds.Close):
                return this.transform.position + this.GetCenterRelPos(index, 0f);

            default:
                return this.transform.position;
        }
    }

    private Vector3 GetCenterRelPos(int index, float centerDistance)
    {
        var leaderBody = this.parent.Leader.UnitBody;
        var offset = Vector3.zero;
        var z = 0f;

        //乗っている壁に応じて位置を補正する
        var isLeaderNextToWall = IsUnitNextToWall(4);
        // offset2 is the backward shift for side slots, taken from the full distance before any
        // halving below; e.g. 48 gives 24, or 7.2 when the slot behind the leader is a wall.
        var offset2 = centerDistance * 0.5f;

        //壁にいるときは外や内に移動して壁に重ならないようにする
        if (isLeaderNextToWall)
        {
            offset2 *= 0.3f;
        }

        //見た目の表示が壁にめり込まないように補正する
        var isWallNextTo = IsUnitNextToWall(index) && GetDirFromLeader(index) != IngameDir8.GetXY_By(1);
        if (isWallNextTo)
        {
            centerDistance *= 0.5f;
        }

        // Example with distance 48 and no walls: slot 1 is 48 right and 24 back, slot 3 is 36
        // back, slot 4 is 72 back; indexes above 4 get no offset.
        switch (index)
        {
            case (0):
                offset = Vector3.zero + Vector3.forward * centerDistance * 0.2f;
                break;
            case (1):
                offset = Vector3.right * centerDistance + Vector3.back * offset2;
                break;
            case (2):
                offset = Vector3.left * centerDistance + Vector3.back * offset2;
                break;
            case (3):
                z = 0.5f;//手前のユニットを前に走る
                offset = Vector3.back * centerDistance * 0.75f; break;
            case (4):
                z = 0.5f;//手前のユニットを前に走る
                offset = Vector3.back * centerDistance * 1.5f; break;
        }

        // The offset is rotated by the leader body's facing, while the z shift is added afterwards
        // in world space.
        return (Quaternion.LookRotation(leaderBody.dir) * offset) + Vector3.forward * z;
    }

    private bool IsUnitNextToWall(int index)
    {
        if (index == 0) { return false; }

        var dir = GetDirFromLeader(index);
        var nonEmpty = parent.Leader.GridPos + dir;
        var id = IngameSceneController.Instance.stage.tileMap.GetSimpleTileId(ref nonEmpty);

        // A simple tile id of 0 beside the leader in that slot's direction counts as a wall.
        if (id == 0) { return true; }

        return false;
    }

    /// <summary>
    /// リーダーから見て、引数の登場キャラが居る方角を返す
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    private Vector2I GetDirFromLeader(int index)
    {
        var dir = new Vector2I(0, 0);
        var leaderDir = parent.Leader.GridDir;
        // Slots 1 and 2 are opposite sides perpendicular to facing, and slots 3 and 4 share the
        // cell behind. E.g. facing (0,1) gives (1,0), (-1,0) and (0,-1), and facing (1,0) gives
        // (0,-1) and (0,1) for the sides.
        switch (index)
        {
            case (0):
                return Vector2I.zero;

            case (1):
                if (leaderDir.x == 0)
                {
                    dir = new Vector2I(leaderDir.y, 0);
                }
                else
                {
                    dir = new Vector2I(0, -leaderDir.x);
                }
                break;
            case (2):
                if (leaderDir.x == 0)
                {
                    dir = new Vector2I(-leaderDir.y, 0);
                }
                else
                {
                    dir = new Vector2I(0, leaderDir.x);
                }
                break;
            case (3):
                dir = leaderDir * -1; break;
            case (4):
                dir = leaderDir * -1; break;
        }

        return dir;
    }


    public bool IsIdleState
    {
        get
        {
            // True only when every body is idle, including for an empty group.
            for (var i = 0; i < this.parent.units.Count; ++i)
            {
                var unit = this.parent.units[i];
                if (!unit.UnitBody.IsIdleState) return false;
            }
            return true;
        }
    }
}
