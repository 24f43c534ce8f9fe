namespace IngameAutomaticRoom
{
    /// <summary>
    /// Room tiled like a chequer board: every other interior tile is a trap panel (2) and the
    /// tiles between them are for enemies (1), so a safe path always runs diagonally across the
    /// panels. Which colour holds the panels is random.
    /// </summary>
    internal class PanelFloorBlock : SetupBlock
    {
        public PanelFloorBlock(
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

            var parity = rnd.RangeInt(0, 1);
            foreach (var p in RoomCells(1)) {
                if (fieldImg[p.y, p.x] != 1 || removeList.Contains(p)) continue;
                if (IsNearStart(p)) continue;
                arrangeImg[p.y, p.x] = ((p.x + p.y) % 2 == parity)
                    ? IngameArrangeImage.ARRANGE_TRAP
                    : IngameArrangeImage.ARRANGE_ENEMY;
            }

            return Finish(fieldImg, arrangeImg);
        }
    }
}
