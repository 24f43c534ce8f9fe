/*
 * Builds a rectangular room with the shared RectBlock steps, then scatters totalCount values over
 * random free room cells of an arrange grid.
 */
using System.Collections.Generic;

namespace IngameAutomaticRoom
{
    internal class MimicBlock : RectBlock
    {
        private int mimicPercent;
        private int totalCount;
        public MimicBlock(
            int count,
            int      percent,
            int      id,
            int      x,
            int      y,
            int      size,
            int      max_size) : base(id, x, y, size, max_size) {
            this.mimicPercent = percent;
            this.totalCount = count;
        }

        public override IngameTileImage roomImage() {
            byte[,] fieldImg = new byte[outSize, outSize];
            byte[,] arrangeImg = new byte[outSize, outSize];
            
            _Room(fieldImg);
            _Road(fieldImg);
            _SingleRiver(fieldImg);
            _Stair(fieldImg);

            var mimic = new List<byte>();
            
            // Each entry is 1 when rnd.Bool_100(mimicPercent) returns true and 3 otherwise.
            // _RandomWrite then uses up the list, and it returns at once when totalCount is 0.
            for (var i = 0; i < totalCount; i++) {
                mimic.Add(!rnd.Bool_100((int)mimicPercent)? (byte)3 : (byte)1);
            }
            
            _RandomWrite(arrangeImg, mimic);

            tileImage = IngameTileImage.Create(fieldImg);
            arrangeImage = IngameArrangeImage.Create(arrangeImg, this.OutSide.position);

            return tileImage;
        }
    }
}
