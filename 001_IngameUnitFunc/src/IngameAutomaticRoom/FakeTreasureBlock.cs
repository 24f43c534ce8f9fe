namespace IngameAutomaticRoom
{
    /// <summary>
    /// Rows of chests on every other interior tile, some real and some fakes: the spots are
    /// shuffled and dealt out alternately as treasure (3) and enemy (1). The scene gives the
    /// enemies of this setup no spawn trigger, so a fake waits on its spot like a chest.
    /// </summary>
    internal class FakeTreasureBlock : SetupBlock
    {
        public FakeTreasureBlock(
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

            var spots = RoomCells(1).FindAll(p =>
                (p.x - roomRect.x) % 2 == 1 && (p.y - roomRect.y) % 2 == 1 &&
                fieldImg[p.y, p.x] == 1 && !removeList.Contains(p) && !IsNearStart(p));
            rnd.ShuffleList(spots);

            for (var i = 0; i < spots.Count; i++) {
                var p = spots[i];
                arrangeImg[p.y, p.x] = (i % 2 == 0)
                    ? IngameArrangeImage.ARRANGE_TREASURE
                    : IngameArrangeImage.ARRANGE_ENEMY;
                removeList.Add(p);
            }

            return Finish(fieldImg, arrangeImg);
        }
    }
}
