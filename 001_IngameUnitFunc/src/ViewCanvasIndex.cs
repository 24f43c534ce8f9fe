/// <summary>
/// Which ranking the ranking view opens at, given as the ranking id that RankingViewController.Setup
/// takes as viewTopRankingId: the tech quest score rankings, this period's and the previous one's.
/// </summary>
public static class ViewCanvasIndex
{
	public const int techRankingLatest = 301;
	public const int techRankingPrev = 302;
}
