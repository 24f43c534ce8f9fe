using System.Collections.Generic;

namespace IngameAutomaticRoom
{
    /// <summary>
    /// Maze by the Aldous-Broder random walk: wander from neighbour to random neighbour, and join
    /// each cell to the one it was first entered from. Every maze of the room is equally likely.
    /// </summary>
    internal class MazeTypeABlock : MazeBlock
    {
        public MazeTypeABlock(
            int      id,
            int      x,
            int      y,
            int      size,
            int      max_size) : base(id, x, y, size, max_size) { }

        protected override void Generate() {
            var cells = Cells();
            var visited = new HashSet<Vector2I>();
            var current = rnd.GetAtRandom(cells);
            visited.Add(current);

            while (visited.Count < cells.Count) {
                var next = rnd.GetAtRandom(Neighbours(current));
                if (!visited.Contains(next)) {
                    Connect(current, next);
                    visited.Add(next);
                }
                current = next;
            }
        }
    }
}
