/*
 * Base class for generated rectangular rooms. It picks a random room rectangle inside the block
 * and sets link selectors that choose road entry points away from the room's corners. It also
 * provides painting steps that write byte values into an outSize-square grid indexed [y, x].
 * roomImage calls _Room, _Road, _SingleRiver and _Stair in that order, and most subclasses keep
 * it. _Room must come first because roads stop at, and rivers spread over, cells holding 1. Each
 * step adds the cells it used to removeList, and later steps, including _PercentWrite and
 * _RandomWrite, skip those cells.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
namespace IngameAutomaticRoom
{
    internal class RectBlock : Block
    {
        /// <summary>
        /// The room rectangle in coordinates local to the block, which are indices into the outSize
        /// grid.
        /// </summary>
        protected RectI roomRect;

        /// <summary>
        /// Chooses the stair cell for _Stair. It starts as _DefaultStairPosSelector and is
        /// protected, so a subclass can assign its own.
        /// </summary>
        protected Func<Vector2I> _StairPosSelector;

        public RectBlock(
            int      id,
            int      x,
            int      y,
            int      size,
            int      max_size) : base(id, x, y, size, max_size) {
            // Each side is drawn by rnd.RangeInt from ceil(size * 0.6) up to size, then raised to
            // at least 5. For size 7 the lower bound is ceil(4.2) = 5.
            var roomSizeW = Mathf.Max(5, rnd.RangeInt(
                (int) Mathf.Ceil(size * 0.6f), size));
            var roomSizeH = Mathf.Max(5, rnd.RangeInt(
                (int) Mathf.Ceil(size * 0.6f), size));

            // The offset is drawn from 0 to roomSize minus the side, then 2 is added, so the room
            // starts at least 2 cells in from the block's edge.
            var roomPosX = rnd.RangeInt(0, roomSize - roomSizeW) + 2;
            var roomPosY = rnd.RangeInt(0, roomSize - roomSizeH) + 2;

            roomRect = new RectI(roomPosX, roomPosY, roomSizeW, roomSizeH);

            this._StairPosSelector = _DefaultStairPosSelector;
            // Every side's link uses a random row or column offset of at least 1 from the room's
            // top or left edge, so no road enters through that corner.
            this.linkSelector.SelectTopX = GetRoomRectRandomX;
            this.linkSelector.SelectBottomX = GetRoomRectRandomX;
            this.linkSelector.SelectRightY = GetRoomRectRandomY;
            this.linkSelector.SelectLeftY = GetRoomRectRandomY;
        }

        public override RectI InSide {
            get {
                return new RectI(roomRect.x + xPos * outSize,
                                 roomRect.y + yPos * outSize,
                                 roomRect.width, roomRect.height);
            }
        }

        protected int GetRoomRectCenterY() {
            return roomRect.y + roomRect.height / 2;
        }

        /// <summary>
        /// Integer halves: a room at x 3 with width 6 gives column 6.
        /// </summary>
        protected int GetRoomRectCenterX() {
            return roomRect.x + roomRect.width / 2;
        }

        protected int GetRoomRectRandomY() {
            var ret = rnd.RangeInt( 1, roomRect.height - 2) + roomRect.y;
            return ret;
        }

        protected int GetRoomRectRandomX() {
            var ret = rnd.RangeInt(1, roomRect.width - 2) + roomRect.x;
            return ret;
        }

        /// <summary>
        /// Unless IsRiver is false, picks a start cell from unused inner columns and rows and
        /// paints it 3. It then extends arms in two different random directions out of four,
        /// painting 3 over cells that hold 1. The result is a straight line or an L. One arm cell
        /// is then set to 4, and that cell and its four neighbours are reserved.
        /// </summary>
        protected virtual void _SingleRiver(byte[,] res) {
            if (IsRiver == false) {
                return;
            }

            var xList = new List<int>();
            var yList = new List<int>();

            // The candidate columns leave out the room's first and last columns. The rows below do
            // the same for the top and bottom rows.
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

            // A column or row is dropped if any cell in removeList uses it. When many cells are
            // reserved, a list can empty, and then no river is drawn.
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

            var selectList = new List<int> {0, 1, 2, 3};
            var riverPath  = new List<Vector2I>();

            // Removing each pick from selectList makes the two directions differ.
            for (var i = 0; i < 2; i++) {
                var randomSelect = rnd.GetAtRandom(selectList);
                if (randomSelect == 0) { // Top
                    // An arm continues while cells hold 1, and road cells from _Road hold 1 too,
                    // so an arm can follow a road out of the room. It stops at the first other
                    // value. The top and left arms never reach index 0.
                    for (var y = riverStartPos.y - 1; y > 0; y--) {
                        if (res[y, riverStartPos.x] != 1) break ;
                            
                        res[y, riverStartPos.x] = 3;
                        riverPath.Add(new Vector2I(riverStartPos.x, y));
                        removeList.Add(new Vector2I(riverStartPos.x, y));
                    }
                }

                if (randomSelect == 2) { // Bottom
                    for (var y = riverStartPos.y + 1; y < outSize; y++) {
                        if (res[y, riverStartPos.x] != 1) break ;
                            
                        res[y, riverStartPos.x] = 3;
                        riverPath.Add(new Vector2I(riverStartPos.x, y));
                        removeList.Add(new Vector2I(riverStartPos.x, y));
                    }
                }

                if (randomSelect == 1) { // Left
                    for (var x = riverStartPos.x - 1; x > 0; x--) {
                        if (res[riverStartPos.y, x] != 1) break ;
                            
                        res[riverStartPos.y, x] = 3;
                        riverPath.Add(new Vector2I(x, riverStartPos.y));
                        removeList.Add(new Vector2I(x, riverStartPos.y));
                    }
                }

                if (randomSelect == 3) { // Right
                    for (var x = riverStartPos.x + 1; x < outSize; x++) {
                        if (res[riverStartPos.y, x] != 1) break ;
                            
                        res[riverStartPos.y, x] = 3;
                        riverPath.Add(new Vector2I(x, riverStartPos.y));
                        removeList.Add(new Vector2I(x, riverStartPos.y));
                    }
                }

                selectList.Remove(randomSelect);
            }

            // riverPath holds only arm cells, not the start cell. If both arms were blocked at
            // once, no 4 is written.
            if (riverPath.Count > 0) {
                var treasurePos = rnd.GetAtRandom(riverPath);
                res[treasurePos.y, treasurePos.x] = 4;
                removeList.Add(treasurePos);

                // The four neighbours are reserved as well. They may lie outside the room, because
                // only membership in removeList is checked.
                removeList.Add(new Vector2I(treasurePos.x, treasurePos.y - 1));
                removeList.Add(new Vector2I(treasurePos.x, treasurePos.y + 1));

                removeList.Add(new Vector2I(treasurePos.x - 1, treasurePos.y));
                removeList.Add(new Vector2I(treasurePos.x + 1, treasurePos.y));
            }
        }

        /// <summary>
        /// Picks a random inner cell of the room that is not in removeList. If every inner cell is
        /// taken, it picks again from the whole room, border included.
        /// </summary>
        private Vector2I _DefaultStairPosSelector() {
            // Stair selection

            var stairList = new HashSet<Vector2I>();
            for (int y = roomRect.y + 1;
                     y < roomRect.y + roomRect.height - 1;
                     y++) {
                for (int x = roomRect.x + 1;
                         x < roomRect.x + roomRect.width - 1;
                         x++) {
                    stairList.Add(new Vector2I(x, y));
                }
            }

            stairList.ExceptWith(removeList);

            if (stairList.Count == 0) {
                for (int y = roomRect.y;
                         y < roomRect.y + roomRect.height;
                         y++) {
                    for (int x = roomRect.x;
                             x < roomRect.x + roomRect.width;
                             x++) {
                        stairList.Add(new Vector2I(x, y));
                    }
                }

                stairList.ExceptWith(removeList);
            }

            return rnd.GetAtRandom(stairList.ToList());
        }

        /// <summary>
        /// Only exit blocks get a stair, written as 2. Its cell is reserved first, so later scatter
        /// steps skip that position.
        /// </summary>
        protected virtual void _Stair(byte[,] res) {
            if (IsExit) {
                var stairPos = _StairPosSelector();
                removeList.Add(stairPos);

                res[stairPos.y, stairPos.x] = 2;
            }
        }

        /// <summary>
        /// For each linked side, paints a straight run of 1 from the block edge inward until it
        /// meets a cell that already holds 1. The bottom and right roads then also run along the
        /// last row or column to the neighbour's targetTopX or targetLeftY, so they meet that
        /// block's top or left road. The cell where each road meets the room edge is reserved.
        /// </summary>
        protected virtual void _Road(byte[,] res) {
            // The start block reserves its room centre. A room at x 3 with width 7 and y 4 with
            // height 5 gives (6, 6).
            if (IsStart) {
                removeList.Add(new Vector2I(
                                   roomRect.x + roomRect.width / 2,
                                   roomRect.y + roomRect.height / 2));

            }
            if (linkPoints.topX != null) {
                var x = linkPoints.topX.GetValueOrDefault();
                for (var y = 0; y < outSize; y++) {
                    if (res[y, x] == 1) break;
                    res[y, x] = 1;
                }

                removeList.Add(new Vector2I(x,
                                roomRect.y ));
            }
            if (linkPoints.leftY != null) {
                var y = linkPoints.leftY.GetValueOrDefault();
                for (var x = 0; x < outSize; x ++) {
                    if (res[y, x] == 1) break;
                    res[y, x] = 1;
                }
                
                removeList.Add(new Vector2I(
                                roomRect.x,
                                y ));
            }
            // Example: with bottomX 6 and targetTopX 9, the last row is set to 1 from column 6
            // through 9. The bounds are swapped when the target lies to the left.
            if (linkPoints.bottomX != null) {
                var x = linkPoints.bottomX.GetValueOrDefault();
                for (var y = outSize - 1; y >= 0; y--) {
                    if (res[y, x] == 1) break;
                    res[y, x] = 1;
                }

                var startX = x;
                var endX = linkPoints.targetTopX;

                if (startX > endX) {
                    startX = linkPoints.targetTopX;
                    endX = x;
                }
                
                for (var _x = startX; _x <= endX; _x ++) {
                    res[outSize - 1, _x] = 1;
                }
                
                removeList.Add(new Vector2I(
                                x,
                                roomRect.y + roomRect.height - 1));
            }
            if (linkPoints.rightY != null) {
                var y = linkPoints.rightY.GetValueOrDefault();
                for (var x = outSize - 1; x >= 0; x --) {
                    if (res[y, x] == 1) break;
                    res[y, x] = 1;
                }

                var startY = y;
                var endY = linkPoints.targetLeftY;

                if (startY > endY) {
                    startY = linkPoints.targetLeftY;
                    endY = y;
                }

                for (var _y= startY; _y <= endY; _y ++) {
                    res[_y, outSize - 1] = 1;
                }

                removeList.Add(new Vector2I(
                                roomRect.x + roomRect.width - 1,
                                y ));
            }
        }

        /// <summary>
        /// Sets every room cell to 1. _Road and _SingleRiver depend on this value to know where to
        /// stop or spread.
        /// </summary>
        protected virtual void _Room(byte[,] res) {
            for (int y = roomRect.y;
                     y < roomRect.y + roomRect.height;
                     y++) {
                for (int x = roomRect.x;
                         x < roomRect.x + roomRect.width;
                         x++) {
                    res[y, x] = 1;
                }
            }
        }

        /// <summary>
        /// Writes target into the square of half-width size around point, where size 0 means a
        /// single cell. It skips negative indices and indices past the grid's lengths.
        /// </summary>
        protected virtual void _RectWrite(byte[,]  res,
                                          Vector2I point,
                                          byte     target,
                                          int      size = 0) {
            for (int y = point.y - size; y <= point.y + size; y++) {
                for (int x = point.x - size; x <= point.x + size; x++) {
                    if (x < 0
                     || y < 0
                     || res.GetLength(1) <= y
                     || res.GetLength(0) <= x) {
                        continue;
                    }
                    res[y, x] = target;
                }
            }
        }

        /// <summary>
        /// Writes target to percent percent of the free room cells, meaning those not in
        /// removeList, rounded up and chosen at random. Example: 25 free cells at 50 give
        /// ceil(12.5) = 13 writes.
        /// </summary>
        protected virtual void _PercentWrite(byte[,] res,
                                             int     percent,
                                             byte    target) {

            HashSet<Vector2I> candidates = new HashSet<Vector2I>();
            for (var y = roomRect.y;
                     y < roomRect.y + roomRect.height;
                     y++) {
                for (var x = roomRect.x;
                         x < roomRect.x + roomRect.width;
                         x++) {
                    candidates.Add(new Vector2I(x, y));
                }
            }

            candidates.ExceptWith(removeList);

            var shuffled = candidates.ToList();
            rnd.ShuffleList(shuffled);

            var remainCount = (int) Mathf.Ceil(shuffled.Count * (percent / 100.0f));

            foreach (var pos in shuffled) {
                // The post-decrement checks before counting down, so exactly remainCount cells are
                // written, or every free cell if there are fewer.
                if (remainCount-- <= 0) {
                    break;
                }

                res[pos.y, pos.x] = target;
            }
        }

        /// <summary>
        /// Writes the values one per free room cell in shuffled order, taking each with
        /// targets.Pop(). It stops when targets.IsEmpty() holds after a write or when the free
        /// cells run out.
        /// </summary>
        protected virtual void _RandomWrite(byte[,]         res,
                                            List<byte>      targets) {
            if ( targets.IsEmpty() ) return;
            
            
            var candidates = new HashSet<Vector2I>();
            for (var y = roomRect.y;
                y < roomRect.y + roomRect.height;
                y++) {
                for (var x = roomRect.x;
                    x < roomRect.x + roomRect.width;
                    x++) {
                    candidates.Add(new Vector2I(x, y));
                }
            }

            candidates.ExceptWith(removeList);

            var shuffled = candidates.ToList();
            rnd.ShuffleList(shuffled);
            
            foreach (var pos in shuffled) {
                res[pos.y, pos.x] = targets.Pop();

                if (targets.IsEmpty()) break;
            }
        }

        /// <summary>
        /// The default room paints floor, roads, river and stair in that order and sets no arrange
        /// image.
        /// </summary>
        public override IngameTileImage roomImage() {
            var res = new byte[outSize, outSize];
            
            _Room(res);
            _Road(res);
            _SingleRiver(res);
            _Stair(res);

            tileImage = IngameTileImage.Create(res);

            return tileImage;
        }
    }
}
