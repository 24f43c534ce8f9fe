using System.Collections.Generic;

namespace IngameAutomaticRoom
{
    /// <summary>
    /// A treasure (3) shut in by a ring of eight breakable rocks somewhere inside the room; the
    /// rest of the floor is for enemies (1). The ring's 3x3 square must lie on free plane tiles
    /// of the interior, away from the spawn point; a room with no such square gets no ring.
    /// </summary>
    internal class IncloseTreasureBlock : SetupBlock
    {
        public IncloseTreasureBlock(
            int      id,
            int      x,
            int      y,
            int      size,
            int      max_size) : base(id, x, y, size, max_size) { }

        public override IngameTileImage roomImage() {
            var fieldImg   = new byte[outSize, outSize];
            var arrangeImg = new byte[outSize, outSize];

            _Room(fieldImg);
            _Road(fieldImg);
            _SingleRiver(fieldImg);
            _Stair(fieldImg);

            var centers = RoomCells(2).FindAll(c => {
                for (var dy = -1; dy <= 1; dy++) {
                    for (var dx = -1; dx <= 1; dx++) {
                        var p = new Vector2I(c.x + dx, c.y + dy);
                        if (fieldImg[p.y, p.x] != 1 || removeList.Contains(p) || IsNearStart(p)) {
                            return false;
                        }
                    }
                }
                return true;
            });

            if (centers.Count > 0) {
                var center = rnd.GetAtRandom(centers);
                for (var dy = -1; dy <= 1; dy++) {
                    for (var dx = -1; dx <= 1; dx++) {
                        var p = new Vector2I(center.x + dx, center.y + dy);
                        removeList.Add(p);
                        if (dx == 0 && dy == 0) {
                            arrangeImg[p.y, p.x] = IngameArrangeImage.ARRANGE_TREASURE;
                        } else {
                            // Rock pieces are placed relative to the room, as RandomStoneBlock does.
                            extraPieces.Add(ExtraPiece.CreateBrakableRock(
                                new Vector2I(p.x - roomRect.x, p.y - roomRect.y)));
                        }
                    }
                }
            }

            ArrangeOnFree(fieldImg, arrangeImg, IngameArrangeImage.ARRANGE_ENEMY, 0);

            return Finish(fieldImg, arrangeImg);
        }
    }
}
