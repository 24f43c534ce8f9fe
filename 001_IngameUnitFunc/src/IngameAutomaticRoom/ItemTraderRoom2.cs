namespace IngameAutomaticRoom
{
    /// <summary>
    /// A shop kiosk: like ItemTraderRoom, but the room is cut down to 5 by 5 tiles centered in the
    /// cell and linked at the middle of each side, whatever size the concept asks for.
    /// </summary>
    internal class ItemTraderRoom2 : ItemTraderRoom
    {
        const int ShopSize = 5;

        public ItemTraderRoom2(
            int      id,
            int      x,
            int      y,
            int      size,
            int      max_size,
            int      traderUnitId) : base(id, x, y, size, max_size, traderUnitId) {
            var side = System.Math.Min(ShopSize, roomSize);
            var offset = (max_size - side) / 2;
            roomRect = new RectI(offset, offset, side, side);
            UseCenterLinks();
        }
    }
}
