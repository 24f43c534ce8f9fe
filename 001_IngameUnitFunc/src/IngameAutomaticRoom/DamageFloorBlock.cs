namespace IngameAutomaticRoom
{
    /// <summary>
    /// Room whose middle is laid with damage floor: the interior, one tile in from the walls, is
    /// marked for traps (2), and the ring along the walls is left for enemies (1). The room's
    /// special traps are the damage floors, so their pop decides how much of the middle is
    /// covered.
    /// </summary>
    internal class DamageFloorBlock : SetupBlock
    {
        public DamageFloorBlock(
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

            foreach (var p in RoomCells(1)) {
                if (IsNearStart(p)) continue;
                if (fieldImg[p.y, p.x] == 1 && !removeList.Contains(p)) {
                    arrangeImg[p.y, p.x] = IngameArrangeImage.ARRANGE_TRAP;
                }
            }
            ArrangeOnFree(fieldImg, arrangeImg, IngameArrangeImage.ARRANGE_ENEMY, 0);

            return Finish(fieldImg, arrangeImg);
        }
    }
}
