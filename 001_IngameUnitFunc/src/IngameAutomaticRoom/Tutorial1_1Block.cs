namespace IngameAutomaticRoom
{
    /// <summary>
    /// The first room of the first tutorial floor: one enemy two tiles right of the center, so a step
    /// right brings it next to the party.
    /// </summary>
    internal class Tutorial1_1Block : TutorialBlock
    {
        public Tutorial1_1Block(
            int      id,
            int      x,
            int      y,
            int      size,
            int      max_size) : base(id, x, y, size, max_size) { }

        protected override void Layout(byte[,] field, byte[,] arrange) {
            Mark(field, arrange, 2, 0, IngameArrangeImage.ARRANGE_ENEMY);
        }
    }
}
