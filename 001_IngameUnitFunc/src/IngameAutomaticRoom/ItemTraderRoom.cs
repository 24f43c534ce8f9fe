namespace IngameAutomaticRoom
{
    /// <summary>
    /// A shop: a room with no river, enemies or traps, and the trader standing at its center. In a
    /// start room the trader steps one tile up, off the spawn point.
    /// </summary>
    internal class ItemTraderRoom : SetupBlock
    {
        protected int traderUnitId;

        public ItemTraderRoom(
            int      id,
            int      x,
            int      y,
            int      size,
            int      max_size,
            int      traderUnitId) : base(id, x, y, size, max_size) {
            this.traderUnitId = traderUnitId;
        }

        /// <summary>
        /// Where the trader stands, in cell tiles.
        /// </summary>
        protected virtual Vector2I TraderPos {
            get {
                var c = RoomCenter;
                return IsStart ? new Vector2I(c.x, c.y - 1) : c;
            }
        }

        public override IngameTileImage roomImage() {
            var fieldImg   = new byte[outSize, outSize];
            var arrangeImg = new byte[outSize, outSize];

            _Room(fieldImg);
            _Road(fieldImg);

            var pos = TraderPos;
            removeList.Add(pos);
            // Trader pieces are placed relative to the room.
            extraPieces.Add(ExtraPiece.CreateTrader(new Vector2I(pos.x - roomRect.x, pos.y - roomRect.y), traderUnitId));

            _Stair(fieldImg);

            return Finish(fieldImg, arrangeImg);
        }

        /// <summary>
        /// Nothing attacks in a shop.
        /// </summary>
        public override void AfterSet(IngameRoom room) {
            room.isSafety = true;
        }
    }
}
