namespace IngameAutomaticRoom
{
    /// <summary>
    /// The second room of the first tutorial floor: two enemies on the right and a treasure on the left
    /// of the center.
    /// </summary>
    internal class Tutorial1_2Block : TutorialBlock
    {
        public Tutorial1_2Block(
            int      id,
            int      x,
            int      y,
            int      size,
            int      max_size) : base(id, x, y, size, max_size) { }

        protected override void Layout(byte[,] field, byte[,] arrange) {
            Mark(field, arrange, 2, -1, IngameArrangeImage.ARRANGE_ENEMY);
            Mark(field, arrange, 2, 1, IngameArrangeImage.ARRANGE_ENEMY);
            Mark(field, arrange, -2, 0, IngameArrangeImage.ARRANGE_TREASURE);
        }
    }
}
