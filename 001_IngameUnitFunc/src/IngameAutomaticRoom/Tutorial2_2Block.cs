namespace IngameAutomaticRoom
{
    /// <summary>
    /// The second room of the second tutorial floor: a line of traps down the center column, with a
    /// treasure beyond it.
    /// </summary>
    internal class Tutorial2_2Block : TutorialBlock
    {
        public Tutorial2_2Block(
            int      id,
            int      x,
            int      y,
            int      size,
            int      max_size) : base(id, x, y, size, max_size) { }

        protected override void Layout(byte[,] field, byte[,] arrange) {
            for (var dy = -2; dy <= 2; dy++) {
                Mark(field, arrange, 0, dy, IngameArrangeImage.ARRANGE_TRAP);
            }
            Mark(field, arrange, 2, 0, IngameArrangeImage.ARRANGE_TREASURE);
        }
    }
}
