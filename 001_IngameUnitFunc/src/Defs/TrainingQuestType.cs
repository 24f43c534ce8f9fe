namespace Defs
{
    /// <summary>
    /// Clear conditions of a training wave (its conditionType).
    /// </summary>
    public static class TrainingQuestType
    {
        /// <summary>Use abilities a number of times.</summary>
        public const int ABILITY_ACTIVE_COUNT = 1;
        /// <summary>Use the abilities listed in conditionPrm3.</summary>
        public const int ACTIVE_ABILITY_IDENTIFICATION = 2;
    }
}
