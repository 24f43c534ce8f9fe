/// <summary>
/// Which ranking the ranking view opens at, given as the ranking id that RankingViewController.Setup
/// takes as viewTopRankingId: the tech quest score rankings, this period's and the previous one's
/// (the ids RankingViewController's tech quest orders use for them).
/// </summary>
public static class ViewCanvasIndex
{
	public const int techRankingLatest = Defs.RankingId.TECHQUEST_SCORE_DAY;
	public const int techRankingPrev = Defs.RankingId.TECHQUEST_SCORE_WEEK;
}
