namespace Defs
{
    /// <summary>
    /// The period a ranking adds up: the day (当日集計), seven days (7日間集計) or all time (累計).
    /// </summary>
    public static class RankingPeriodType
    {
        public const int TOTAL = 0;
        public const int DAY = 1;
        public const int WEEK = 2;

        /// <summary>
        /// The days that periodDiff periods of the type span (a negative diff goes back); 0 for an
        /// all-time ranking, which has no periods.
        /// </summary>
        public static int GetDiffDays(int periodType, int periodDiff)
        {
            switch (periodType)
            {
                case DAY: return periodDiff;
                case WEEK: return periodDiff * 7;
                default: return 0;
            }
        }
    }
}
