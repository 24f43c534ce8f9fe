namespace Defs
{
    /// <summary>
    /// Kinds of the items a player takes into a run.
    /// </summary>
    public static class GameItemKind
    {
        /// <summary>A potion of status and ability: while it is taken, the fail dialog offers to sell it back.</summary>
        public const int STATUS_ABILITY_POTION = 1;
    }
}
