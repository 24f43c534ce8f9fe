/*
 * Builds a room with floor and roads, then stamps a randomly flipped 3×3 guardian pattern into one
 * random partition cell. Ring cells (2) get 3 on the tile grid, the same value _SingleRiver
 * paints. The pattern's 3 and 1 go into the arrange grid. The stair is placed after the pattern so
 * that _Stair sees the cells it reserved.
 */
namespace IngameAutomaticRoom
{
    internal class RiverGuardianBlock : PartitionBlock
    {
        public RiverGuardianBlock(
            int      id,
            int      x,
            int      y,
            int      size,
            int      max_size)
            : base(new Vector2I(3, 3), id, x, y, size, max_size) { }
        
        public override IngameTileImage roomImage() {
            var res       = new byte[outSize, outSize];
            var res3     = new byte[outSize, outSize];
            
            _Room(res);
            _Road(res);

            // This is the room centre in grid coordinates. It is used only to keep a ring cell on
            // the start block's centre from being painted.
            var centerPos  =
                new Vector2I(GetRoomRectCenterX(), GetRoomRectCenterY());
            var partition = getPartition();
            var guardian = new byte[,] {
                {2, 2, 2},
                {2, 3, 2},
                {2, 1, 2}
            };
            
            // Case 0, and any value not listed, leaves the pattern unflipped.
            switch (rnd.RangeInt(0, 3)) {
                case 1:
                    guardian = IngameHelper.FlipX(guardian);
                    break;
                case 2:
                    guardian = IngameHelper.FlipY(guardian);
                    break;
                case 3:
                    guardian = IngameHelper.FlipXY(guardian);
                    break;
            }

            // The pattern is square, so GetLength(1) for rows and GetLength(0) for columns
            // together visit all nine cells.
            for (var y = 0; y < guardian.GetLength(1); y++) {
                for (var x = 0; x < guardian.GetLength(0); x++) {
                    var position = new Vector2I(partition.x + x,
                                                partition.y + y);
                    // Partition starts are relative to roomRect. A partition at (5, 1) in a room
                    // at (3, 2) puts the pattern's top-left at grid cell (8, 3).
                    position += this.roomRect.position;
                    removeList.Add(position);
                    
                    switch (guardian[y, x]) {
                        case 1:
                            res3[position.y, position.x] = 1;
                            break;
                        case 2:
                            // On the start block, a ring cell that lands on the room centre keeps
                            // its value of 1.
                            var isStartCenter = position == centerPos && IsStart;
                            if (!isStartCenter) {
                                res[position.y, position.x] = 3;
                                removeList.Add(position);
                            }
                            break;
                        case 3:
                            res3[position.y, position.x] = 3;
                            break;
                    }
                }
            }
            
            _Stair(res);
            
            tileImage     = IngameTileImage.Create(res);
            arrangeImage = IngameArrangeImage.Create(res3, this.OutSide.position);

            return tileImage;
        }
    }
}
