/*
 * Builds a room with floor, roads and stair but no river, then splits the room into four quadrants
 * around its centre. PutStoneInArea scatters breakable rocks in each quadrant, aiming for a
 * quarter of that quadrant's cells. Each rock goes into extraPieces at its position relative to
 * roomRect, and its absolute cell goes into removeList.
 */
using System;
using System.Collections.Generic;

namespace IngameAutomaticRoom {
    internal class RandomStoneBlock : RectBlock
    {
        public RandomStoneBlock(int id, int x, int y, int size, int max_size) : base(id, x, y, size, max_size) { }

        public override IngameTileImage roomImage() {
            var res = new byte[outSize, outSize];
            var res2 = new byte[outSize, outSize];
            
            _Room(res);
            _Road(res);
            _Stair(res);

            var topLeftGridList = new List<Vector2I>();
            var topRightGridList = new List<Vector2I>();
            var bottomLeftGridList = new List<Vector2I>();
            var bottomRightGridList = new List<Vector2I>();
            
            // centerGrid is relative to the room. For width 7 and height 6 it is (3, 3), so
            // columns 0–2 and rows 0–2 make up the top-left quadrant.
            Vector2I centerGrid = new Vector2I(roomRect.width / 2, roomRect.height / 2);
            
            for (int y = 0; y < roomRect.height; y++)
            {
                for (int x = 0; x < roomRect.width; x++)
                {
                    if (y < centerGrid.y)
                    {
                        if (x < centerGrid.x)
                        {
                            topLeftGridList.Add(new Vector2I(x, y));
                        }
                        else
                        {
                            topRightGridList.Add(new Vector2I(x, y));
                        }
                    }
                    else
                    {
                        if (x < centerGrid.x)
                        {
                            bottomLeftGridList.Add(new Vector2I(x, y));
                        }
                        else
                        {
                            bottomRightGridList.Add(new Vector2I(x, y));
                        }
                    }
                }
            }
            
            this.PutStoneInArea(roomRect, topLeftGridList);
            this.PutStoneInArea(roomRect, topRightGridList);
            this.PutStoneInArea(roomRect, bottomLeftGridList);
            this.PutStoneInArea(roomRect, bottomRightGridList);

            tileImage     = IngameTileImage.Create(res);
            arrangeImage = IngameArrangeImage.Create(res2, this.OutSide.position);

            return tileImage;
        }

        /// <summary>
        /// The target count is the quadrant size times putStoneRate, truncated. The method walks
        /// the cells in order, skips cells on the room border or near the spawn point, and places a
        /// rock with a percent chance of target left over count left. Later cells therefore get
        /// higher odds while the target is still unmet. Example: a 9-cell quadrant has a target of
        /// 2, and with 4 counted cells the first cell gets 50 percent.
        /// </summary>
        private void PutStoneInArea(RectI room, List<Vector2I> gridList, float putStoneRate = 0.25f)
        {
            int nullCnt = 0;

            foreach (var grid in gridList)
            {
                if (!this.IsCanPutPos(room, grid) || this.IsPlayerSpawnNear(grid) && this.IsStart) ++nullCnt;
            }

            int canPutStoneCnt = gridList.Count - nullCnt;
            int putStoneCnt = (int)(gridList.Count * putStoneRate);

            // A quadrant of 3 cells gives (int)0.75 = 0. The target is raised to 1, so every
            // quadrant tries to place at least one rock.
            if (putStoneCnt <= 0) putStoneCnt = 1;

            foreach (var grid in gridList)
            {
                if (!this.IsCanPutPos(room, grid) || this.IsPlayerSpawnNear(grid)) continue;

                float randomPercent = (float)((1f * putStoneCnt) / canPutStoneCnt);
                // The ratio becomes a whole percent, rounded down: 2 left out of 3 gives 66.
                randomPercent = (float)(Math.Floor(randomPercent *= 100));

                var isPutStone = rnd.Bool_100((int)randomPercent);

                if (isPutStone)
                {
                    extraPieces.Add(ExtraPiece.CreateBrakableRock(grid));
                    removeList.Add(new Vector2I(this.roomRect.x + grid.x, this.roomRect.y + grid.y));
                    --putStoneCnt;
                }

                --canPutStoneCnt;

                // The walk stops once the target is met or the counted cells run out.
                if (putStoneCnt <= 0 || canPutStoneCnt <= 0) break;
            }
        }

        /// <summary>
        /// Rejects the room's outer ring of cells. With width 7, only x values 1 through 5 pass.
        /// </summary>
        private bool IsCanPutPos(RectI room, Vector2I gridPos)
        {
            var x = gridPos.x;
            var y = gridPos.y;
            
            // 주위 맵타일 라인에는 놓지 않는다. (통로막을수도 있기때문에)
            if (x <= 0 || x >= room.width - 1) return false;
            if (y <= 0 || y >= room.height - 1) return false;

            return true;
        }

        /// <summary>
        /// Converts InSide.center to the room-relative frame of the grid cells. It then reports a
        /// match on that point itself or on any point formed by adding IngameDir8.idToXY_Dict[i],
        /// passed through Normalize4Dir, for i from 0 to 8.
        /// </summary>
        private bool IsPlayerSpawnNear(Vector2I grid)
        {
            // InSide is in world grid units. Subtracting the block origin (xPos, yPos times
            // outSize) gives coordinates local to the block.
            Vector2I playerSpawnPt = new Vector2I(this.InSide.center.x - (this.xPos * this.outSize), this.InSide.center.y - (this.yPos * this.outSize));

            // Start Road 처리는 _Road 함수에서 하고 있습니다.
            playerSpawnPt = new Vector2I(playerSpawnPt.x - this.roomRect.x, playerSpawnPt.y - this.roomRect.y);

            // 플레이어 스폰 포인트의 주위 8방향 체크
            if (grid == playerSpawnPt) return true;

            for (int i = 0; i <= 8; ++i)
            {
                Vector2I rvs = IngameDir8.Normalize4Dir(IngameDir8.idToXY_Dict[i]) + playerSpawnPt;

                if (grid == rvs) return true;
            }

            return false;
        }
    }
}
