/*
 * Builds a rectangular room by calling the RectBlock steps for floor, roads, river and stair, then
 * writes 1 into a separate arrange grid at the cell one step in from each room corner. Both images
 * are stored on the block, and only the tile image is returned.
 */
namespace IngameAutomaticRoom {
    internal class CornerEnemyBlock : RectBlock {
        public CornerEnemyBlock(
            int      id,
            int      x,
            int      y,
            int      size,
            int      max_size)
            : base(id, x, y, size, max_size) { }

        public override IngameTileImage roomImage() {
            var stairImg = new byte[outSize, outSize];
            var res      = new byte[outSize, outSize];
            
            _Room(stairImg);
            _Road(stairImg);
            _SingleRiver(stairImg);
            _Stair(stairImg);
            
            // Each corner point sits one cell in from two room edges. A room at x 4 with width 7
            // gives corner columns 5 and 9.
            var leftTop = new Vector2I(roomRect.x + 1, 
                                       roomRect.y + 1);
            
            var rightTop    = new Vector2I(
                roomRect.x + roomRect.width - 2,
                roomRect.y + 1);
            
            var leftBottom  = new Vector2I(
                roomRect.x + 1,
                roomRect.y + roomRect.height - 2);
            
            var rightBottom = new Vector2I(
                roomRect.x + roomRect.width - 2,
                roomRect.y + roomRect.height - 2);
            
            // With the default size of 0, _RectWrite writes only the given point, so each call
            // marks a single cell.
            _RectWrite(res, leftTop, 1);
            _RectWrite(res, leftBottom, 1);
            
            _RectWrite(res, rightTop, 1);
            _RectWrite(res, rightBottom, 1);
            
            tileImage = IngameTileImage.Create(stairImg);
            arrangeImage = IngameArrangeImage.Create(res, this.OutSide.position);

            return tileImage;
        }
    }
}
