namespace Defs
{
    /// <summary>
    /// How an end room's bonus box looks (BattleManager.BonusButton.visual).
    /// </summary>
    public static class BonusBoxVisual
    {
        /// <summary>The richer box, for a bonus that can be taken or a safety chest.</summary>
        public const int PLUSV = 1;
    }
}
