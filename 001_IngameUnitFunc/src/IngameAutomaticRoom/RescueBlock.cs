namespace IngameAutomaticRoom
{
    /// <summary>
    /// The room where a fallen player waits for rescue. It never gets a river, the tiles round
    /// its center are kept free, and enemies (1) stand guard on the ring two tiles out from the
    /// center.
    /// </summary>
    internal class RescueBlock : SetupBlock
    {
        public RescueBlock(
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
            _Stair(fieldImg);

            var center = RoomCenter;
            foreach (var p in RoomCells(0)) {
                var d = System.Math.Max(System.Math.Abs(p.x - center.x), System.Math.Abs(p.y - center.y));
                if (d <= 1) {
                    removeList.Add(p);
                } else if (d == 2 && fieldImg[p.y, p.x] == 1 && !removeList.Contains(p)) {
                    arrangeImg[p.y, p.x] = IngameArrangeImage.ARRANGE_ENEMY;
                }
            }

            return Finish(fieldImg, arrangeImg);
        }
    }
}
