using System;
using UniRx;

/// <summary>
/// State of the menu scene, made by MenuSceneController: the home and friend list replies held for
/// a while, the badge counts of the global tab, and choices carried between menu screens.
/// </summary>
public class MenuManager : SubInstanceOf<MenuSceneController, MenuManager>
{
	public DataHoldHelper<HomeOperation.HomeResult> homeResult;
	public DataHoldHelper<FriendOperation.ListResult> friendResult;

	/// <summary>Last home reply, even when older than the hold time; null before the first.</summary>
	public HomeOperation.HomeResult HomeResult { get { return homeResult.getData; } }

	/// <summary>Set by the global tab: shows the counts below again.</summary>
	public Action UpdateGlobalTab { get; set; }

	public int HomeCount { get; set; }
	public int UnitCount { get; set; }
	public int GachaCount { get; set; }
	public int FriendCount { get; set; }
	public int UnreadEmblemCount { get; set; }

	/// <summary>The Etc tab counts unread emblems and unread act missions.</summary>
	public int EtcCount
	{
		get
		{
			var user = SingletonMonoBehaviour<UserManager>.Instance.User;
			return UnreadEmblemCount + (user != null ? user.unreadActmissionCount : 0);
		}
	}

	/// <summary>Friend chosen to rescue, and the deck of the rescue; 0 for none.</summary>
	public int RescueFriendId { get; set; }
	public int RescueDeck { get; set; }

	/// <summary>Base unit picked last on the compound screen.</summary>
	public long LastSelectedCompoundUid { get; set; }

	public MenuManager()
	{
		Initialize();
	}

	/// <summary>
	/// Back to the state of a new menu scene.
	/// </summary>
	public void Initialize()
	{
		homeResult = new DataHoldHelper<HomeOperation.HomeResult>();
		friendResult = new DataHoldHelper<FriendOperation.ListResult>();
		HomeCount = 0;
		UnitCount = 0;
		GachaCount = 0;
		FriendCount = 0;
		UnreadEmblemCount = 0;
		RescueFriendId = 0;
		RescueDeck = 0;
		LastSelectedCompoundUid = Constants.INVALID_UNIT_UID;
	}

	/// <summary>
	/// The friend list: the held reply while it is fresh, else a new request whose reply is held.
	/// </summary>
	public IObservable<FriendOperation.ListResult> GetFriendResult()
	{
		var held = friendResult.holdData;
		if (held != null)
		{
			return Observable.Return(held);
		}
		return WWWHelper.RequestFriendList().Do(res => friendResult.holdData = res);
	}

	/// <summary>
	/// Loads the sprite collection that every menu screen uses, then runs onComplete.
	/// </summary>
	public void PreLoadSpriteCollectionData(Action onComplete)
	{
		ResourceHelper.LoadCommonSpriteCollectionData();
		Util.Invoke(onComplete);
	}
}
