/*
 * Divides a rectangular room into equal cells of partitionSize, each followed by a one-tile gap.
 * It keeps the cells' start points relative to roomRect in one shuffled list, so subclasses can
 * draw random cells from it through getPartition.
 */
using System.Collections.Generic;

namespace IngameAutomaticRoom {
    internal class PartitionBlock : RectBlock {
        protected Vector2I partitionSize;
        protected List<Vector2I> partitionStarts;

        public PartitionBlock(
            Vector2I _partitionSize,
            int      id,
            int      x,
            int      y,
            int      size,
            int      max_size)
            : base(id, x, y, size, max_size) {
            this.partitionStarts = new List<Vector2I>();
            this.partitionSize   = _partitionSize;

            // A width of 9 with cells 3 wide gives 9 / 4 = 2 columns starting at x 1 and 5. Every
            // cell is shifted 1, so the first sits off the room border.
            var partitionCountX =
                roomRect.width / (partitionSize.x + 1);
            var partitionCountY =
                roomRect.height / (partitionSize.y + 1);

            for (int y2 = 0; y2 < partitionCountY; ++y2) {
                for (int x2 = 0; x2 < partitionCountX; ++x2) {
                    this.partitionStarts.Add(
                        new Vector2I(x2 * (partitionSize.x + 1) +
                                    1,
                                     y2 * (partitionSize.y + 1) +
                                    1));
                }
            }

            // Because the list is shuffled once here, successive getPartition calls return
            // different cells in random order.
            rnd.ShuffleList(this.partitionStarts);
        }

        /// <summary>
        /// The returned start is relative to roomRect, so callers add roomRect.position before
        /// indexing the outSize grid.
        /// </summary>
        protected Vector2I getPartition() => this.partitionStarts.PopOr(default(Vector2I));
    }
}
