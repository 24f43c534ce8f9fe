namespace IngameAutomaticRoom
{
    /// <summary>
    /// The room is solid wall except a cross of corridors through its center: one tile wide, or
    /// three wide in rooms of 9 by 9 and more. Links meet the arms head on. Enemies (1) wait on
    /// the crossing, and each arm that no link uses is a dead end with a treasure (3) at its tip.
    /// </summary>
    internal class CrossRoadBlock : SetupBlock
    {
        public CrossRoadBlock(
            int      id,
            int      x,
            int      y,
            int      size,
            int      max_size) : base(id, x, y, size, max_size) {
            UseCenterLinks();
        }

        public override IngameTileImage roomImage() {
            var fieldImg   = new byte[outSize, outSize];
            var arrangeImg = new byte[outSize, outSize];

            var center = RoomCenter;
            var half = (roomRect.width >= 9 && roomRect.height >= 9) ? 1 : 0;

            foreach (var p in RoomCells(0)) {
                if (System.Math.Abs(p.x - center.x) <= half || System.Math.Abs(p.y - center.y) <= half) {
                    fieldImg[p.y, p.x] = 1;
                }
            }

            _Road(fieldImg);
            UseFloorStair(fieldImg);
            _Stair(fieldImg);

            // The crossing.
            for (var y = center.y - half - 1; y <= center.y + half + 1; y++) {
                for (var x = center.x - half - 1; x <= center.x + half + 1; x++) {
                    var p = new Vector2I(x, y);
                    if (IsInRoom(p, 0) && fieldImg[y, x] == 1 && !removeList.Contains(p)) {
                        arrangeImg[y, x] = IngameArrangeImage.ARRANGE_ENEMY;
                    }
                }
            }

            // Dead ends: the tips of the arms on sides without a link.
            var tips = new[] {
                new { linked = linkPoints.topX != null,    tip = new Vector2I(center.x, roomRect.y) },
                new { linked = linkPoints.bottomX != null, tip = new Vector2I(center.x, roomRect.y + roomRect.height - 1) },
                new { linked = linkPoints.leftY != null,   tip = new Vector2I(roomRect.x, center.y) },
                new { linked = linkPoints.rightY != null,  tip = new Vector2I(roomRect.x + roomRect.width - 1, center.y) },
            };
            foreach (var t in tips) {
                if (t.linked || removeList.Contains(t.tip) || fieldImg[t.tip.y, t.tip.x] != 1) continue;
                arrangeImg[t.tip.y, t.tip.x] = IngameArrangeImage.ARRANGE_TREASURE;
                removeList.Add(t.tip);
            }

            return Finish(fieldImg, arrangeImg);
        }
    }
}
