using System.Collections.Generic;

namespace IngameAutomaticRoom
{
    /// <summary>
    /// Maze by depth-first search (recursive backtracking): from a random cell, keep stepping to a
    /// random unvisited neighbour, and back up when there is none. Gives long winding corridors
    /// with few branches.
    /// </summary>
    internal class MazeTypeDBlock : MazeBlock
    {
        public MazeTypeDBlock(
            int      id,
            int      x,
            int      y,
            int      size,
            int      max_size) : base(id, x, y, size, max_size) { }

        protected override void Generate() {
            var visited = new HashSet<Vector2I>();
            var stack = new List<Vector2I>();
            var first = rnd.GetAtRandom(Cells());
            visited.Add(first);
            stack.Add(first);

            while (stack.Count > 0) {
                var current = stack[stack.Count - 1];
                var next = Neighbours(current).FindAll(n => !visited.Contains(n));
                if (next.Count == 0) {
                    stack.RemoveAt(stack.Count - 1);
                    continue;
                }
                var n2 = rnd.GetAtRandom(next);
                Connect(current, n2);
                visited.Add(n2);
                stack.Add(n2);
            }
        }
    }
}
