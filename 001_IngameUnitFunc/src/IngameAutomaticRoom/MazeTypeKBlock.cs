using System.Collections.Generic;

namespace IngameAutomaticRoom
{
    /// <summary>
    /// Maze by Kruskal's method: take the walls between cells in random order and open each one
    /// whose two sides are not joined yet. Gives many short dead ends.
    /// </summary>
    internal class MazeTypeKBlock : MazeBlock
    {
        public MazeTypeKBlock(
            int      id,
            int      x,
            int      y,
            int      size,
            int      max_size) : base(id, x, y, size, max_size) { }

        protected override void Generate() {
            var parent = new Dictionary<Vector2I, Vector2I>();
            foreach (var c in Cells()) parent[c] = c;

            var edges = new List<KeyValuePair<Vector2I, Vector2I>>();
            foreach (var c in Cells()) {
                var right = new Vector2I(c.x + 1, c.y);
                var down = new Vector2I(c.x, c.y + 1);
                if (IsCell(right)) edges.Add(new KeyValuePair<Vector2I, Vector2I>(c, right));
                if (IsCell(down)) edges.Add(new KeyValuePair<Vector2I, Vector2I>(c, down));
            }
            rnd.ShuffleList(edges);

            foreach (var e in edges) {
                var a = Find(parent, e.Key);
                var b = Find(parent, e.Value);
                if (a == b) continue;
                parent[a] = b;
                Connect(e.Key, e.Value);
            }
        }

        static Vector2I Find(Dictionary<Vector2I, Vector2I> parent, Vector2I c) {
            while (parent[c] != c) {
                parent[c] = parent[parent[c]];
                c = parent[c];
            }
            return c;
        }
    }
}
