namespace IngameAutomaticRoom
{
    /// <summary>
    /// Rooms of the tutorial floors: always the same layout, so the tutorial's steps find things
    /// where they expect them. The room is a fixed square centered in the cell, linked at the
    /// middle of each side, with no river. Subclasses mark their spots in the arrange grid with
    /// offsets from the room's center tile.
    /// </summary>
    internal abstract class TutorialBlock : SetupBlock
    {
        public const int TutorialRoomSize = 7;

        protected TutorialBlock(
            int      id,
            int      x,
            int      y,
            int      size,
            int      max_size) : base(id, x, y, size, max_size) {
            var side = System.Math.Min(TutorialRoomSize, roomSize);
            var offset = (max_size - side) / 2;
            roomRect = new RectI(offset, offset, side, side);
            UseCenterLinks();
        }

        /// <summary>
        /// Writes the tutorial's spots into the arrange grid.
        /// </summary>
        protected abstract void Layout(byte[,] field, byte[,] arrange);

        /// <summary>
        /// Marks value at center + (dx, dy) if that is a free plane tile of the room.
        /// </summary>
        protected void Mark(byte[,] field, byte[,] arrange, int dx, int dy, byte value) {
            var p = new Vector2I(GetRoomRectCenterX() + dx, GetRoomRectCenterY() + dy);
            if (!IsInRoom(p, 0) || field[p.y, p.x] != 1 || removeList.Contains(p)) return;
            arrange[p.y, p.x] = value;
            removeList.Add(p);
        }

        public override IngameTileImage roomImage() {
            var fieldImg   = new byte[outSize, outSize];
            var arrangeImg = new byte[outSize, outSize];

            _Room(fieldImg);
            _Road(fieldImg);
            Layout(fieldImg, arrangeImg);
            _Stair(fieldImg);

            return Finish(fieldImg, arrangeImg);
        }
    }
}
