namespace IngameAutomaticRoom
{
    /// <summary>
    /// Maze by recursive division: start from an open room, split it with a wall that has one
    /// gap, and split each side again until every part is one cell wide. Gives long straight
    /// walls and box-like chambers.
    /// </summary>
    internal class MazeTypeRBlock : MazeBlock
    {
        public MazeTypeRBlock(
            int      id,
            int      x,
            int      y,
            int      size,
            int      max_size) : base(id, x, y, size, max_size) { }

        protected override void Generate() {
            foreach (var c in Cells()) {
                foreach (var n in Neighbours(c)) Connect(c, n);
            }
            Divide(0, 0, cellsW, cellsH);
        }

        /// <summary>
        /// Splits the cells x0..x0+w-1, y0..y0+h-1. The longer side is cut; on a square, a coin
        /// decides.
        /// </summary>
        void Divide(int x0, int y0, int w, int h) {
            if (w < 2 || h < 2) return;

            var cutColumns = w > h || (w == h && rnd.Bool_100(50));
            if (cutColumns) {
                // The wall runs between columns cx and cx + 1.
                var cx = x0 + rnd.RangeInt(0, w - 2);
                var gap = y0 + rnd.RangeInt(0, h - 1);
                for (var y = y0; y < y0 + h; y++) {
                    if (y != gap) Disconnect(new Vector2I(cx, y), new Vector2I(cx + 1, y));
                }
                Divide(x0, y0, cx - x0 + 1, h);
                Divide(cx + 1, y0, x0 + w - cx - 1, h);
            } else {
                var cy = y0 + rnd.RangeInt(0, h - 2);
                var gap = x0 + rnd.RangeInt(0, w - 1);
                for (var x = x0; x < x0 + w; x++) {
                    if (x != gap) Disconnect(new Vector2I(x, cy), new Vector2I(x, cy + 1));
                }
                Divide(x0, y0, w, cy - y0 + 1);
                Divide(x0, cy + 1, w, y0 + h - cy - 1);
            }
        }
    }
}
