using System.Collections.Generic;

namespace IngameAutomaticRoom
{
    /// <summary>
    /// A room filled with a maze. The maze's cells sit on every other tile of the room, counted
    /// from its top-left corner, and the tiles between two cells open when the generator joins
    /// them; all else in the room is wall. Each subclass is one way of generating a perfect maze
    /// (every cell reachable by exactly one path). Links meet the room on cell rows and columns,
    /// so the roads end on a passage. Dead ends hold treasure (3), the other cells enemies (1).
    /// </summary>
    internal abstract class MazeBlock : SetupBlock
    {
        protected int cellsW;
        protected int cellsH;
        bool[,] openRight;
        bool[,] openDown;

        protected MazeBlock(
            int      id,
            int      x,
            int      y,
            int      size,
            int      max_size) : base(id, x, y, size, max_size) {
            cellsW = (roomRect.width + 1) / 2;
            cellsH = (roomRect.height + 1) / 2;
            openRight = new bool[cellsW, cellsH];
            openDown = new bool[cellsW, cellsH];

            linkSelector.SelectTopX = RandomCellTileX;
            linkSelector.SelectBottomX = RandomCellTileX;
            linkSelector.SelectLeftY = RandomCellTileY;
            linkSelector.SelectRightY = RandomCellTileY;
        }

        int RandomCellTileX() {
            return roomRect.x + 2 * rnd.RangeInt(0, cellsW - 1);
        }

        int RandomCellTileY() {
            return roomRect.y + 2 * rnd.RangeInt(0, cellsH - 1);
        }

        /// <summary>
        /// Joins cells with Connect until every cell is reachable.
        /// </summary>
        protected abstract void Generate();

        protected bool IsCell(Vector2I c) {
            return 0 <= c.x && c.x < cellsW && 0 <= c.y && c.y < cellsH;
        }

        protected List<Vector2I> Cells() {
            var list = new List<Vector2I>();
            for (var y = 0; y < cellsH; y++) {
                for (var x = 0; x < cellsW; x++) {
                    list.Add(new Vector2I(x, y));
                }
            }
            return list;
        }

        protected List<Vector2I> Neighbours(Vector2I c) {
            var list = new List<Vector2I>();
            foreach (var d in new[] { new Vector2I(0, -1), new Vector2I(1, 0), new Vector2I(0, 1), new Vector2I(-1, 0) }) {
                var n = new Vector2I(c.x + d.x, c.y + d.y);
                if (IsCell(n)) list.Add(n);
            }
            return list;
        }

        /// <summary>
        /// a and b must be neighbouring cells.
        /// </summary>
        protected void Connect(Vector2I a, Vector2I b) {
            SetOpen(a, b, true);
        }

        protected void Disconnect(Vector2I a, Vector2I b) {
            SetOpen(a, b, false);
        }

        void SetOpen(Vector2I a, Vector2I b, bool open) {
            if (a.y == b.y) {
                openRight[System.Math.Min(a.x, b.x), a.y] = open;
            } else {
                openDown[a.x, System.Math.Min(a.y, b.y)] = open;
            }
        }

        protected Vector2I CellTile(Vector2I c) {
            return new Vector2I(roomRect.x + 2 * c.x, roomRect.y + 2 * c.y);
        }

        /// <summary>
        /// The cell nearest the room's center, where a start block puts the player.
        /// </summary>
        protected Vector2I StartCell {
            get {
                return new Vector2I(
                    System.Math.Min(cellsW - 1, (roomRect.width / 2 + 1) / 2),
                    System.Math.Min(cellsH - 1, (roomRect.height / 2 + 1) / 2));
            }
        }

        public override Vector2I? StartGrid {
            get {
                if (!IsStart) return null;
                var t = CellTile(StartCell);
                return new Vector2I(t.x + xPos * outSize, t.y + yPos * outSize);
            }
        }

        public override IngameTileImage roomImage() {
            var fieldImg   = new byte[outSize, outSize];
            var arrangeImg = new byte[outSize, outSize];

            Generate();

            foreach (var c in Cells()) {
                var t = CellTile(c);
                fieldImg[t.y, t.x] = 1;
                if (c.x + 1 < cellsW && openRight[c.x, c.y]) fieldImg[t.y, t.x + 1] = 1;
                if (c.y + 1 < cellsH && openDown[c.x, c.y]) fieldImg[t.y + 1, t.x] = 1;
            }

            _Road(fieldImg);

            var start = CellTile(StartCell);
            if (IsStart) removeList.Add(start);

            foreach (var c in Cells()) {
                var t = CellTile(c);
                if (removeList.Contains(t)) continue;
                var ways = 0;
                foreach (var d in new[] { new Vector2I(0, -1), new Vector2I(1, 0), new Vector2I(0, 1), new Vector2I(-1, 0) }) {
                    int nx = t.x + d.x, ny = t.y + d.y;
                    if (0 <= nx && nx < outSize && 0 <= ny && ny < outSize && fieldImg[ny, nx] != 0) ways++;
                }
                if (ways <= 1) {
                    arrangeImg[t.y, t.x] = IngameArrangeImage.ARRANGE_TREASURE;
                    removeList.Add(t);
                } else if (!IsNearStart(t)) {
                    arrangeImg[t.y, t.x] = IngameArrangeImage.ARRANGE_ENEMY;
                }
            }

            UseFloorStair(fieldImg);
            _Stair(fieldImg);
            if (IsExit) {
                // The stair may have taken an enemy spot.
                foreach (var p in RoomCells(0)) {
                    if (fieldImg[p.y, p.x] == 2) arrangeImg[p.y, p.x] = 0;
                }
            }

            return Finish(fieldImg, arrangeImg);
        }
    }
}
