namespace Defs
{
    /// <summary>
    /// Score quest items used on a failed run (the item kind of StagePrepareModel.UseItemModel).
    /// </summary>
    public static class ScoreBoostType
    {
        /// <summary>The rank-2 potion: recovers the party to continue.</summary>
        public const int POTION2 = 2;
    }
}
