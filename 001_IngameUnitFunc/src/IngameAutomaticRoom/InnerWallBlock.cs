using System.Collections.Generic;

namespace IngameAutomaticRoom
{
    /// <summary>
    /// Walls built inside the room, leaving a free ring of floor along the room's own walls. The
    /// setup id picks the shape:
    /// 21 a wall across the center row, 22 a wall down the center column, 23 both (four
    /// chambers), 24 a box round the center two tiles in from the walls, opened in the middle of
    /// each side. Every straight wall has one random gap, so all floor stays connected. Treasure
    /// (3) goes behind the walls: inside the box, or into one chamber corner; the rest of the
    /// floor is for enemies (1).
    /// </summary>
    internal class InnerWallBlock : SetupBlock
    {
        private int setupId;

        public InnerWallBlock(
            int      id,
            int      x,
            int      y,
            int      size,
            int      max_size,
            int      setupId) : base(id, x, y, size, max_size) {
            this.setupId = setupId;
        }

        public override IngameTileImage roomImage() {
            var fieldImg   = new byte[outSize, outSize];
            var arrangeImg = new byte[outSize, outSize];

            _Room(fieldImg);
            _Road(fieldImg);

            var walls = new List<Vector2I>();
            var center = RoomCenter;
            var treasure = center;

            switch (setupId) {
                case 21:
                    walls.AddRange(HorizontalWall(center.y));
                    treasure = rnd.Bool_100(50) ? new Vector2I(roomRect.x + 1, roomRect.y + 1)
                        : new Vector2I(roomRect.x + roomRect.width - 2, roomRect.y + roomRect.height - 2);
                    break;
                case 22:
                    walls.AddRange(VerticalWall(center.x));
                    treasure = rnd.Bool_100(50) ? new Vector2I(roomRect.x + 1, roomRect.y + roomRect.height - 2)
                        : new Vector2I(roomRect.x + roomRect.width - 2, roomRect.y + 1);
                    break;
                case 23:
                    // Each half of each wall gets its own gap, so every chamber has two ways in.
                    foreach (var half in new[] { HorizontalWall(center.y, roomRect.x + 1, center.x - 1),
                                                 HorizontalWall(center.y, center.x + 1, roomRect.x + roomRect.width - 2),
                                                 VerticalWall(center.x, roomRect.y + 1, center.y - 1),
                                                 VerticalWall(center.x, center.y + 1, roomRect.y + roomRect.height - 2) }) {
                        walls.AddRange(half);
                    }
                    walls.Add(center);
                    treasure = rnd.GetAtRandom(new List<Vector2I> {
                        new Vector2I(roomRect.x + 1, roomRect.y + 1),
                        new Vector2I(roomRect.x + roomRect.width - 2, roomRect.y + 1),
                        new Vector2I(roomRect.x + 1, roomRect.y + roomRect.height - 2),
                        new Vector2I(roomRect.x + roomRect.width - 2, roomRect.y + roomRect.height - 2),
                    });
                    break;
                default:
                    walls.AddRange(Box(center));
                    break;
            }

            foreach (var p in walls) {
                if (!IsInRoom(p, 1) || removeList.Contains(p) || IsNearStart(p)) continue;
                fieldImg[p.y, p.x] = 0;
                removeList.Add(p);
            }

            UseFloorStair(fieldImg);
            if (fieldImg[treasure.y, treasure.x] == 1 && !removeList.Contains(treasure) && !IsNearStart(treasure)) {
                arrangeImg[treasure.y, treasure.x] = IngameArrangeImage.ARRANGE_TREASURE;
                removeList.Add(treasure);
            }
            _Stair(fieldImg);

            ArrangeOnFree(fieldImg, arrangeImg, IngameArrangeImage.ARRANGE_ENEMY, 0);

            return Finish(fieldImg, arrangeImg);
        }

        List<Vector2I> HorizontalWall(int y) {
            return HorizontalWall(y, roomRect.x + 1, roomRect.x + roomRect.width - 2);
        }

        List<Vector2I> VerticalWall(int x) {
            return VerticalWall(x, roomRect.y + 1, roomRect.y + roomRect.height - 2);
        }

        /// <summary>
        /// Wall tiles from x0 to x1 on row y, less one random gap.
        /// </summary>
        List<Vector2I> HorizontalWall(int y, int x0, int x1) {
            var list = new List<Vector2I>();
            if (x1 < x0) return list;
            var gap = rnd.RangeInt(x0, x1);
            for (var x = x0; x <= x1; x++) {
                if (x != gap) list.Add(new Vector2I(x, y));
            }
            return list;
        }

        List<Vector2I> VerticalWall(int x, int y0, int y1) {
            var list = new List<Vector2I>();
            if (y1 < y0) return list;
            var gap = rnd.RangeInt(y0, y1);
            for (var y = y0; y <= y1; y++) {
                if (y != gap) list.Add(new Vector2I(x, y));
            }
            return list;
        }

        /// <summary>
        /// The outline of the room shrunk by two, less the middle tile of each side. A room too
        /// small for a box inside gets none.
        /// </summary>
        List<Vector2I> Box(Vector2I center) {
            var list = new List<Vector2I>();
            int x0 = roomRect.x + 2, x1 = roomRect.x + roomRect.width - 3;
            int y0 = roomRect.y + 2, y1 = roomRect.y + roomRect.height - 3;
            if (x1 - x0 < 2 || y1 - y0 < 2) return list;
            for (var y = y0; y <= y1; y++) {
                for (var x = x0; x <= x1; x++) {
                    var onEdge = x == x0 || x == x1 || y == y0 || y == y1;
                    if (!onEdge || x == center.x || y == center.y) continue;
                    list.Add(new Vector2I(x, y));
                }
            }
            return list;
        }
    }
}
