/*
 * Side and room lookups for units and grid cells through the scene's stage.
 */
using UnityEngine;

public static class IngameUnitHelper
{
    public static bool IsAttackableSideId(this IngameUnitPieceController self, IngameUnitPieceController opponent)
    {
        // A null opponent or SideId 0 is never attackable.
        if (opponent == null) return false;
        if (opponent.SideId == 0) return false;
        return self.SideId != opponent.SideId;
    }

    public static bool IsSameRoom(Vector2I gridPosX, Vector2I gridPosY)
    {
        var roomSheet = IngameSceneController.Instance.stage.roomSheet;
        var x = roomSheet.GetOr(gridPosX);
        var y = roomSheet.GetOr(gridPosY);

        // Cells with no room are never the same room.
        if (x == null || y == null) return false;

        return x.stageRoomId == y.stageRoomId;
    }

    public static int GetRoomId(Vector2I gridPos)
    {
        var roomSheet = IngameSceneController.Instance.stage.roomSheet;
        var x = roomSheet.GetOr(gridPos);
        if (x == null)
        {
            // Returns roomId, while IsSameRoom compares stageRoomId; 0 means no room.
            return 0;
        }
        return x.roomId;
    }
}
