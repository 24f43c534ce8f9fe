/*
 * Builds a room like RectBlock but replaces the river with an L whose arms head toward the nearer
 * side in each axis. The block also records treasurePos, the cell that pairs the horizontal arm's
 * end column with the vertical arm's end row. roomImage runs _SingleRiver before writing 3 at
 * treasurePos in the arrange grid, so that order must hold. Unlike the base step, this river is
 * drawn regardless of IsRiver.
 */
using System;
using System.Collections.Generic;

namespace IngameAutomaticRoom
{
    internal class RiverTreasureBlock : RectBlock
    {
        /// <summary>
        /// Written by _SingleRiver and read by roomImage right afterwards.
        /// </summary>
        private Vector2I treasurePos;
        
        public RiverTreasureBlock(
            int      id,
            int      x,
            int      y,
            int      size,
            int      max_size)
            : base(id, x, y, size, max_size) { }

        public override IngameTileImage roomImage() {
            var fieldImg = new byte[outSize, outSize];
            var arrangeImg = new byte[outSize, outSize];
            
            _Room(fieldImg);
            _Road(fieldImg);
            _SingleRiver(fieldImg);
            _Stair(fieldImg);
            
            // treasurePos is the corner that completes the rectangle spanned by the two arms, so
            // it is not necessarily a river cell.
            _RectWrite(arrangeImg, this.treasurePos, 3);
            
            tileImage     = IngameTileImage.Create(fieldImg);
            arrangeImage = IngameArrangeImage.Create(arrangeImg, this.OutSide.position);

            return tileImage;
        }
        
        /// <summary>
        /// Same start-cell choice as the base version. The arm directions, however, come from the
        /// start's position relative to the midpoint of the inner span rather than from random
        /// picks.
        /// </summary>
        protected override void _SingleRiver(byte[,] res) {
            var xList = new List<int>();
            var yList = new List<int>();

            for (int y = roomRect.x + 1;
                     y < roomRect.x + roomRect.width - 1;
                     y++) {
                xList.Add(y);
            }

            for (int x = roomRect.y + 1;
                     x < roomRect.y + roomRect.height - 1;
                     x++) {
                yList.Add(x);
            }

            removeList.Foreach(v => {
                xList.Remove(v.x);
                yList.Remove(v.y);
            });
            
            if (xList.Count <= 0 || yList.Count <= 0) {
                return;
            }

            var riverStartPos = new Vector2I(
                rnd.GetAtRandom(xList),
                rnd.GetAtRandom(yList));

            res[riverStartPos.y, riverStartPos.x] = 3;
            removeList.Add(new Vector2I(
                               riverStartPos.x,
                               riverStartPos.y));

            var riverPath = new List<Vector2I>();
            // Reset on every call. A coordinate stays 0 when its arm reaches the loop limit
            // without meeting a cell other than 1.
            treasurePos = new Vector2I(0, 0);
            
            // randomSelect left
            if (this.roomRect.x + 1 + (this.roomRect.x + this.roomRect.width - 1 - (this.roomRect.x + 1)) / 2 > riverStartPos.x) {
                for (var x = riverStartPos.x - 1; x > 0; x--) {
                    if (res[riverStartPos.y, x] != 1) {
                        // x + 1 is the last painted cell, or the start column when the first step
                        // is already blocked.
                        this.treasurePos.x = x + 1;
                        break;
                    }
                    res[riverStartPos.y, x] = 3;
                    riverPath.Add(new Vector2I(x, riverStartPos.y));
                    removeList.Add(new Vector2I(x, riverStartPos.y));
                }
            }
            // randomSelect right
            else {
                for (var x = riverStartPos.x + 1; x < outSize; x++) {
                    if (res[riverStartPos.y, x] != 1) {
                        this.treasurePos.x = x - 1;
                        break;
                    }
                    res[riverStartPos.y, x] = 3;
                    riverPath.Add(new Vector2I(x, riverStartPos.y));
                    removeList.Add(new Vector2I(x, riverStartPos.y));
                }
            }

            // randomSelect top
            if (this.roomRect.y + 1 + (this.roomRect.y + this.roomRect.height - 1 - (this.roomRect.y + 1)) / 2 > riverStartPos.y) {
                for (var y = riverStartPos.y - 1; y > 0; y--) {
                    if (res[y, riverStartPos.x] != 1) {
                        this.treasurePos.y = y + 1;
                        break;
                    }
                    res[y, riverStartPos.x] = 3;
                    riverPath.Add(new Vector2I(riverStartPos.x, y));
                    removeList.Add(new Vector2I(riverStartPos.x, y));
                }
            }
            // randomSelect bottom
            else {
                for (var y = riverStartPos.y + 1; y < outSize; y++) {
                    if (res[y, riverStartPos.x] != 1) {
                        this.treasurePos.y = y - 1;
                        break;
                    }
                    res[y, riverStartPos.x] = 3;
                    riverPath.Add(new Vector2I(riverStartPos.x, y));
                    removeList.Add(new Vector2I(riverStartPos.x, y));
                }
            }

            if (riverPath.Count > 0) {
                // This local hides the field. The 4 goes on a random arm cell, while the field
                // keeps the corner that is written to the arrange grid.
                var treasurePos = rnd.GetAtRandom(riverPath);
                res[treasurePos.y, treasurePos.x] = 4;
                removeList.Add(treasurePos);

                removeList.Add(new Vector2I(treasurePos.x, treasurePos.y - 1));
                removeList.Add(new Vector2I(treasurePos.x, treasurePos.y + 1));

                removeList.Add(new Vector2I(treasurePos.x - 1, treasurePos.y));
                removeList.Add(new Vector2I(treasurePos.x + 1, treasurePos.y));
            }
        }
    }
}
