using UnityEngine;

/// <summary>
/// The title page of one ranking in the ranking screen's swipe: the ranking's title, which list it
/// shows (top ranks or around the player) and, once loaded, the server's note. It keeps the order
/// it shows and the result loaded for it.
/// </summary>
public class RankingTitleBannerController : MonoBehaviour
{
	[SerializeField]
	private GameObject titleTextObj;
	[SerializeField]
	private GameObject noteTextObj;
	[SerializeField]
	private GameObject myRankMarkObj;

	public RankingViewController.RankingOrder RankingOrder { get; private set; }
	public RankingOperation.RankingOperationResult RankingResult { get; private set; }

	/// <summary>
	/// Shows the order; a result loaded for an earlier order is dropped.
	/// </summary>
	public void Setup(RankingViewController.RankingOrder order)
	{
		RankingOrder = order;
		RankingResult = null;
		var master = SingletonMonoBehaviour<MasterManager>.Instance.GetRankingMaster(order.rankingId);
		AnyTextMeshController.GetOrAddComponent(titleTextObj).Text = master.title;
		if (noteTextObj != null)
		{
			AnyTextMeshController.GetOrAddComponent(noteTextObj).Text = string.Empty;
		}
		if (myRankMarkObj != null)
		{
			myRankMarkObj.SetActive(order.isMyRank);
		}
	}

	/// <summary>
	/// Keeps the result loaded for the current order and shows its note.
	/// </summary>
	public void Setup(RankingOperation.RankingOperationResult result)
	{
		RankingResult = result;
		if (noteTextObj != null)
		{
			AnyTextMeshController.GetOrAddComponent(noteTextObj).Text = result.note ?? string.Empty;
		}
	}
}
