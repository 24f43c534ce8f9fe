namespace IngameAutomaticRoom
{
    /// <summary>
    /// A room that shuts behind the player: its whole interior, one tile in from the walls, is
    /// laid with close trigger tiles (5). Stepping on one marks the room closable, its doors shut
    /// and its enemies wake to fight inside. The roads end on the plain ring along the walls, so
    /// the room closes once the player walks in rather than at the door. Enemies (1) stand
    /// anywhere inside.
    /// </summary>
    internal class ClosedRoomBlock : SetupBlock
    {
        public ClosedRoomBlock(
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

            ArrangeOnFree(fieldImg, arrangeImg, IngameArrangeImage.ARRANGE_ENEMY, 1);

            // The start room never closes on the player at the spawn.
            if (!IsStart) {
                foreach (var p in RoomCells(1)) {
                    if (fieldImg[p.y, p.x] == 1) {
                        fieldImg[p.y, p.x] = 5;
                    }
                }
            }

            return Finish(fieldImg, arrangeImg);
        }
    }
}
