namespace IngameAutomaticRoom
{
    /// <summary>
    /// A treasure room: one rare treasure (3) at the center of a room with no river, guarded by
    /// enemies (1) on the four tiles diagonal to it and by traps (2) on the four beside it. In a
    /// start room the treasure waits one tile above the spawn point instead.
    /// </summary>
    internal class RareTreasureRoom : SetupBlock
    {
        public RareTreasureRoom(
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

            var c = RoomCenter;
            var treasure = IsStart ? new Vector2I(c.x, c.y - 2) : c;
            if (IsInRoom(treasure, 0)) {
                for (var dy = -1; dy <= 1; dy++) {
                    for (var dx = -1; dx <= 1; dx++) {
                        var p = new Vector2I(treasure.x + dx, treasure.y + dy);
                        if (!IsInRoom(p, 0) || removeList.Contains(p) || IsNearStart(p)) continue;
                        arrangeImg[p.y, p.x] = (dx == 0 && dy == 0) ? IngameArrangeImage.ARRANGE_TREASURE
                            : (dx != 0 && dy != 0) ? IngameArrangeImage.ARRANGE_ENEMY
                            : IngameArrangeImage.ARRANGE_TRAP;
                        removeList.Add(p);
                    }
                }
            }

            _Stair(fieldImg);

            return Finish(fieldImg, arrangeImg);
        }
    }
}
