using System;
using System.Collections.Generic;

namespace IngameAutomaticRoom
{
    /// <summary>
    /// Shared steps of the setup blocks that reshape the inside of their room (walls, water,
    /// trigger tiles). All positions are cell-local, like RectBlock's grids.
    /// </summary>
    internal abstract class SetupBlock : RectBlock
    {
        protected SetupBlock(
            int      id,
            int      x,
            int      y,
            int      size,
            int      max_size) : base(id, x, y, size, max_size) { }

        /// <summary>
        /// The room's tiles with inset tiles left off each side: 0 is the whole room, 1 its
        /// interior. Row by row.
        /// </summary>
        protected List<Vector2I> RoomCells(int inset) {
            var list = new List<Vector2I>();
            for (var y = roomRect.y + inset; y < roomRect.y + roomRect.height - inset; y++) {
                for (var x = roomRect.x + inset; x < roomRect.x + roomRect.width - inset; x++) {
                    list.Add(new Vector2I(x, y));
                }
            }
            return list;
        }

        protected bool IsInRoom(Vector2I p, int inset) {
            return roomRect.x + inset <= p.x && p.x < roomRect.x + roomRect.width - inset
                && roomRect.y + inset <= p.y && p.y < roomRect.y + roomRect.height - inset;
        }

        protected Vector2I RoomCenter {
            get { return new Vector2I(GetRoomRectCenterX(), GetRoomRectCenterY()); }
        }

        /// <summary>
        /// Links meet the room on its center row and column, so the roads run straight into the
        /// middle of each side.
        /// </summary>
        protected void UseCenterLinks() {
            linkSelector.SelectTopX = GetRoomRectCenterX;
            linkSelector.SelectBottomX = GetRoomRectCenterX;
            linkSelector.SelectLeftY = GetRoomRectCenterY;
            linkSelector.SelectRightY = GetRoomRectCenterY;
        }

        /// <summary>
        /// The stair goes on a plane tile of the room that is not reserved, interior first, so it
        /// never lands on a wall or on water laid by the block.
        /// </summary>
        protected void UseFloorStair(byte[,] res) {
            _StairPosSelector = () => {
                for (var inset = 1; inset >= 0; inset--) {
                    var cand = RoomCells(inset).FindAll(p => res[p.y, p.x] == 1 && !removeList.Contains(p));
                    if (cand.Count > 0) {
                        return rnd.GetAtRandom(cand);
                    }
                }
                return RoomCenter;
            };
        }

        /// <summary>
        /// Marks value in the arrange grid on every plane tile of the room (with inset) that is not
        /// reserved and not marked yet.
        /// </summary>
        protected void ArrangeOnFree(byte[,] field, byte[,] arrange, byte value, int inset) {
            foreach (var p in RoomCells(inset)) {
                if (field[p.y, p.x] == 1 && arrange[p.y, p.x] == 0 && !removeList.Contains(p)) {
                    arrange[p.y, p.x] = value;
                }
            }
        }

        /// <summary>
        /// In a start block, the spawn center and its four neighbours are kept out of the block's
        /// own layout.
        /// </summary>
        protected bool IsNearStart(Vector2I p) {
            if (!IsStart) {
                return false;
            }
            var c = RoomCenter;
            return Math.Abs(p.x - c.x) + Math.Abs(p.y - c.y) <= 1;
        }

        protected IngameTileImage Finish(byte[,] field, byte[,] arrange) {
            tileImage = IngameTileImage.Create(field);
            arrangeImage = IngameArrangeImage.Create(arrange, this.OutSide.position);
            return tileImage;
        }
    }
}
