using System.Collections.Generic;

namespace IngameAutomaticRoom
{
    /// <summary>
    /// An island in a moat: one tile in from the walls a ring of water (3) runs round the room,
    /// and the island inside it is reached over a single bridge (4) in the middle of a random
    /// side. The island's center holds a treasure (3) and its other tiles are for enemies (1).
    /// The room keeps its outer ring of floor, so the roads and the stair stay on the shore.
    /// </summary>
    internal class IslandBlock : SetupBlock
    {
        public IslandBlock(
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

            var moat = RoomCells(1).FindAll(p => !IsInRoom(p, 2));
            var island = RoomCells(2);

            // Too small for a moat round an island: a plain room.
            if (island.Count == 0 || IsStart) {
                _Stair(fieldImg);
                ArrangeOnFree(fieldImg, arrangeImg, IngameArrangeImage.ARRANGE_ENEMY, 0);
                return Finish(fieldImg, arrangeImg);
            }

            foreach (var p in moat) {
                fieldImg[p.y, p.x] = 3;
                removeList.Add(p);
            }

            var center = RoomCenter;
            var bridges = new List<Vector2I> {
                new Vector2I(center.x, roomRect.y + 1),
                new Vector2I(center.x, roomRect.y + roomRect.height - 2),
                new Vector2I(roomRect.x + 1, center.y),
                new Vector2I(roomRect.x + roomRect.width - 2, center.y),
            };
            var bridge = rnd.GetAtRandom(bridges);
            fieldImg[bridge.y, bridge.x] = 4;

            foreach (var p in island) {
                removeList.Add(p);
            }

            // With the moat and the island reserved, the stair falls back to the shore.
            _Stair(fieldImg);

            arrangeImg[center.y, center.x] = IngameArrangeImage.ARRANGE_TREASURE;
            foreach (var p in island) {
                if (arrangeImg[p.y, p.x] == 0) {
                    arrangeImg[p.y, p.x] = IngameArrangeImage.ARRANGE_ENEMY;
                }
            }

            return Finish(fieldImg, arrangeImg);
        }
    }
}
