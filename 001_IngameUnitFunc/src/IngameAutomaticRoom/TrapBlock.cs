/*
 * Builds a standard room, then writes 2 into an arrange grid on trapPercent percent of the room's
 * free cells, rounded up, through _PercentWrite.
 */
namespace IngameAutomaticRoom
{
    /// <summary>
    /// trap 에 대한 room 을 화면에 그려냅니다.
    /// </summary>
    internal class TrapBlock : RectBlock
    {
        private int trapPercent;
        
        public TrapBlock(
            int percent,
            int      id,
            int      x,
            int      y,
            int      size,
            int      max_size) : base(id, x, y, size, max_size) {
            this.trapPercent = percent;
        }

        public override IngameTileImage roomImage() {
            var stairImg    = new byte[outSize, outSize];
            var trapImg = new byte[outSize, outSize];
            
            _Room(stairImg);
            _Road(stairImg);
            _SingleRiver(stairImg);
            _Stair(stairImg);
            
            // Runs after _Road, _SingleRiver and _Stair, so the cells those steps reserved are
            // left out of the trap cells.
            _PercentWrite(trapImg, this.trapPercent, 2);
            
            tileImage = IngameTileImage.Create(stairImg);
            arrangeImage = IngameArrangeImage.Create(trapImg, this.OutSide.position);

            return tileImage;
        }
    }
}
