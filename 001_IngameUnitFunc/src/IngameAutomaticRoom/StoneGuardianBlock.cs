/*
 * Like RiverGuardianBlock, but the stair is placed before the pattern. The pattern's ring cells
 * become breakable rocks in extraPieces instead of painted tiles. The pattern's 1 and 3 still go
 * into the arrange grid, and every pattern cell is added to removeList.
 */
namespace IngameAutomaticRoom {
    internal class StoneGuardianBlock : PartitionBlock {
        public StoneGuardianBlock(
            int      id,
            int      x,
            int      y,
            int      size,
            int      max_size)
            : base(new Vector2I(3, 3), id, x, y, size, max_size) { }

        public override IngameTileImage roomImage() {
            var res      = new byte[outSize, outSize];
            var res2     = new byte[outSize, outSize];

            _Room(res);
            _Road(res);
            _Stair(res);

            // A random 3×3 partition cell, relative to roomRect.
            var partition = getPartition();
            var guardian = new byte[,] {{2, 2, 2},
                                    {2, 3, 2},
                                    {2, 1, 2}};
            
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
            
            for (var y = 0; y < guardian.GetLength(1); y++) {
                for (var x = 0; x < guardian.GetLength(0); x++) {
                    var position = new Vector2I(partition.x + x,
                                                partition.y + y);
                    // Adding roomRect.position turns the relative cell into an index into the
                    // outSize grid.
                    position += this.roomRect.position;
                    removeList.Add(position);

                    switch (guardian[y, x]) {
                        case 1:
                            res2[position.y, position.x] = 1;
                            break;
                        case 2:
                            // The rock uses the position relative to roomRect, without adding
                            // roomRect.position, the same frame RandomStoneBlock uses for its
                            // rocks.
                            var dirStone = new Vector2I(partition.x + x,
                                                        partition.y + y);
                            extraPieces.Add(ExtraPiece.CreateBrakableRock(dirStone));
                            break;
                        case 3:
                            res2[position.y, position.x] = 3;
                            break;
                    }
                }
            }
            
            tileImage     = IngameTileImage.Create(res);
            arrangeImage = IngameArrangeImage.Create(res2, this.OutSide.position);

            return tileImage;
        }
    }
}
