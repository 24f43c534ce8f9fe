namespace IngameAutomaticRoom
{
    /// <summary>
    /// The last room of the second tutorial floor: enemies at the four corners one tile inside the
    /// walls.
    /// </summary>
    internal class Tutorial2_3Block : TutorialBlock
    {
        public Tutorial2_3Block(
            int      id,
            int      x,
            int      y,
            int      size,
            int      max_size) : base(id, x, y, size, max_size) { }

        protected override void Layout(byte[,] field, byte[,] arrange) {
            for (var dy = -2; dy <= 2; dy += 4) {
                for (var dx = -2; dx <= 2; dx += 4) {
                    Mark(field, arrange, dx, dy, IngameArrangeImage.ARRANGE_ENEMY);
                }
            }
        }
    }
}
