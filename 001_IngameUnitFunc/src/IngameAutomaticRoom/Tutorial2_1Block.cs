namespace IngameAutomaticRoom
{
    /// <summary>
    /// The first room of the second tutorial floor: a treasure in the center guarded by an enemy on
    /// each side of it.
    /// </summary>
    internal class Tutorial2_1Block : TutorialBlock
    {
        public Tutorial2_1Block(
            int      id,
            int      x,
            int      y,
            int      size,
            int      max_size) : base(id, x, y, size, max_size) { }

        protected override void Layout(byte[,] field, byte[,] arrange) {
            Mark(field, arrange, 0, 0, IngameArrangeImage.ARRANGE_TREASURE);
            Mark(field, arrange, -1, 0, IngameArrangeImage.ARRANGE_ENEMY);
            Mark(field, arrange, 1, 0, IngameArrangeImage.ARRANGE_ENEMY);
        }
    }
}
