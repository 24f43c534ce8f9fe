/*
 * Shows swipeable rankings. Setup takes an array of ranking orders from the static factories,
 * makes one title banner per order and loads the first one. Each swipe calls SetList for the
 * banner that comes into view. SetList either reuses the result that banner already holds or
 * requests a new one, and CreateList then rebuilds the score banners under content. For rankings
 * that need it, two toggle buttons switch the current banner between the top list and the player's
 * own rank. They do this through closures that SetList stores.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;
using UniRx;

public class RankingViewController : MenuViewController
{
	/// <summary>
	/// Immutable description of one ranking to request: the ranking id, an extra parameter, an
	/// optional time and whether the player's own rank is wanted. The Techquest factories pass a
	/// Techquest id as the parameter; the others pass 0.
	/// </summary>
	public class RankingOrder
	{
		public readonly int rankingId;
		public readonly int param;
		public readonly bool isMyRank;
		public readonly DateTime? time;

		public RankingOrder(int _rankingId, int _param, DateTime? _time, bool _isMyRank) {
			this.rankingId = _rankingId;
			this.param = _param;
			this.isMyRank = _isMyRank;
			this.time = _time;
		}

		/// <summary>
		/// Looks up the ranking master for the id and stores the time its MoveDateTime returns for
		/// _time and periodDiffFromNow. The factories pass -1 for entries commented lastweek and 0
		/// otherwise.
		/// </summary>
		public static RankingOrder Create(int _rankingId, int _param, DateTime _time, int periodDiffFromNow, bool _isMyRank)
		{
			var _master = SingletonMonoBehaviour<MasterManager>.Instance.GetRankingMaster(_rankingId);
			return new RankingOrder(_rankingId, _param, _master.MoveDateTime(_time, periodDiffFromNow), _isMyRank);
		}
	}

	[SerializeField] private GameObject content;
	[SerializeField] private tk2dUIScrollableArea area;
	[SerializeField] private UISwipePrefabController swipes;
	[SerializeField] private GameObject titlePrefab;
	[SerializeField] private GameObject scorePrefab;

	// 左右への切り替えボタン.
	[SerializeField] private GameObject listToggleButtons;
	[SerializeField] private GameObject toggleLeftObj;
	[SerializeField] private GameObject toggleRightObj;
	private UITouchController toggleLeftTouch;
	private UITouchController toggleRightTouch;
	private UIBrightnessController toggleLeftBright;
	private UIBrightnessController toggleRightBright;
	private Action createTopRankingList;
	private Action createMyRankingList;
	/// <summary>
	/// Vertical step between score banners in CreateList; it grows by 30 when banners carry extra
	/// player information.
	/// </summary>
	const int bannerSize = 110;

	private void Awake()
	{
		// Each swipe to another title banner reloads the list for that banner through SetList.
		swipes.OnChanged += OnChangedObject;

		GameObjectHelper.GetComponent<UITouchController>(toggleLeftObj, out toggleLeftTouch);
		GameObjectHelper.GetComponent<UIBrightnessController>(toggleLeftObj, out toggleLeftBright);
		toggleLeftTouch.SetInputLockSecToShort();

		GameObjectHelper.GetComponent<UITouchController>(toggleRightObj, out toggleRightTouch);
		GameObjectHelper.GetComponent<UIBrightnessController>(toggleRightObj, out toggleRightBright);
		toggleRightTouch.SetInputLockSecToShort();

		// The left button shows the top ranking and the right one the player's own rank. SetList
		// and both handlers keep one of them bright and clickable and the other dimmed and
		// disabled.
		toggleLeftTouch.onClick += TriggerTopScoreRanking;
		toggleRightTouch.onClick += TriggerMyRanking;
	}

	public override void OnActivated(Action whenFinished)
	{
		// アニメーション再開.
		var banners = content.GetComponentsInChildren<RankingScoreBannerController>(true);
		banners.Foreach(banner => banner.AnimationRestart());

		base.OnActivated(whenFinished);
	}

	/// <summary>
	/// Collects the rankings for the default view in display order. The fixed entries come first,
	/// then map score entries if settings enable them, then four entries for each Techquest whose
	/// schedule contains the current time.
	/// </summary>
	public static RankingOrder[] CreateDefaultRankingOrders()
	{
		var now = SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst;
		var orders = new List<RankingOrder>();
		//-- TopPage.
		orders.Add(RankingOrder.Create(1, 0, now, -1, false));  	// lastweek.
		orders.Add(RankingOrder.Create(1, 0, now, 0, false));	// latest.
		orders.Add(RankingOrder.Create(2, 0, now, 0, false));	// prev.
		//-- MapHighScoreRange.
		if (SingletonMonoBehaviour<SettingManager>.Instance.Settings.map_IsEnableScoreRanking) {
			orders.Add(RankingOrder.Create(202, 0, now, -1, false));	// lastweek.
			orders.Add(RankingOrder.Create(202, 0, now, 0, false));		// latest.
			orders.Add(RankingOrder.Create(200, 0, now, 0, false));		// prev.
		}
		//-- Techquest.
		if (SingletonMonoBehaviour<SettingManager>.Instance.Settings.techquest_IsEnable) {
			var techquests = SingletonMonoBehaviour<MasterManager>.Instance.TechquestMasters.Values;
			foreach (var residentTech in techquests)
			{
				if (residentTech.Schedule.IsInRange(now) == false) continue;	// not resident.
				orders.Add(RankingOrder.Create(301, residentTech.id, now, 0, false));	// score, latest.
				orders.Add(RankingOrder.Create(302, residentTech.id, now, 0, false));	// score, prev.
				orders.Add(RankingOrder.Create(401, residentTech.id, now, 0, false));	// count, latest.
				orders.Add(RankingOrder.Create(402, residentTech.id, now, 0, false));	// count, prev.
			}
		}
		return orders.ToArray();
	}

	public static RankingOrder[] CreateMapPlayCountOrders()
	{
		var now = SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst;
		var orders = new List<RankingOrder>();
		orders.Add(RankingOrder.Create(1, 0, now, -1, false));	// lastweek.
		orders.Add(RankingOrder.Create(1, 0, now, 0, false));	// latest.
		orders.Add(RankingOrder.Create(2, 0, now, 0, false));	// prev.
		return orders.ToArray();
	}

	/// <summary>
	/// Unlike CreateDefaultRankingOrders, these map score entries are returned without the settings
	/// check.
	/// </summary>
	public static RankingOrder[] CreateMapScoreOrders()
	{
		var now = SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst;
		var orders = new List<RankingOrder>();
		orders.Add(RankingOrder.Create(202, 0, now, -1, false));	// lastweek.
		orders.Add(RankingOrder.Create(202, 0, now, 0, false));		// latest.
		orders.Add(RankingOrder.Create(200, 0, now, 0, false));		// prev.
		return orders.ToArray();
	}

	/// <summary>
	/// Returns an empty array when settings disable Techquest or no Techquest is scheduled now.
	/// </summary>
	public static RankingOrder[] CreateTechquestlatestRankingOrders()
	{
		var now = SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst;
		var orders = new List<RankingOrder>();
		if (SingletonMonoBehaviour<SettingManager>.Instance.Settings.techquest_IsEnable) {
			var techquests = SingletonMonoBehaviour<MasterManager>.Instance.TechquestMasters.Values;
			foreach (var residentTech in techquests)
			{
				if (residentTech.Schedule.IsInRange(now) == false) continue;	// not resident.
				orders.Add(RankingOrder.Create(301, residentTech.id, now, 0, false));	// score, latest.
				orders.Add(RankingOrder.Create(302, residentTech.id, now, 0, false));	// score, prev.
				orders.Add(RankingOrder.Create(401, residentTech.id, now, 0, false));	// count, latest.
				orders.Add(RankingOrder.Create(402, residentTech.id, now, 0, false));	// count, prev.
			}
		}
		return orders.ToArray();
	}

	/// <summary>
	/// Returns the Techquest with the latest end time at or before dt, or null if none has ended.
	/// ts is endAt minus dt, so ended ones have ts of zero or less, and the largest ts wins.
	/// Example: ends two and five days before dt give -2 and -5 days, and -2 is kept. When two ts
	/// values are equal, the first one seen stays.
	/// </summary>
	public static TechquestMasterModel FindNearEndedTechquest(DateTime dt)
	{
		// "techquest_rankstart_at より、前に終了した開催の集計結果を表示する".
		TechquestMasterModel retTq = null;
		TimeSpan retTs = TimeSpan.MinValue;
		var techquests = SingletonMonoBehaviour<MasterManager>.Instance.TechquestMasters.Values;
		foreach (var residentTech in techquests)
		{
			if (residentTech.Schedule.endAt == null) continue;
			var endAt = residentTech.Schedule.endAt.Value;
			var ts = endAt - dt;
			if (0 < ts.Ticks) continue;		// "techquest_rankstart_at より、前に終了".

			if (retTq == null || retTs.Ticks < ts.Ticks) {
				retTq = residentTech;
				retTs = ts;
			}
		}
		return retTq;
	}
	/// <summary>
	/// Builds two previous-result orders, score and count, for each Techquest that shares the end
	/// time of the one FindNearEndedTechquest picks. Each order's time is the start time of the
	/// picked Techquest, or now when it has none.
	/// </summary>
	public static RankingOrder[] CreateTechquestPrevRankingOrders()
	{
		var now = SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst;
		var orders = new List<RankingOrder>();
		// "techquest_rankstart_at より、前に終了した開催" を抽出.
		var currTq = FindNearEndedTechquest(now);
		if (currTq == null) {
			return EmptyCollections<RankingOrder>.Array;
		}
		// 直近で終わった開催と同じ終了日時の開催.
		var techquests = SingletonMonoBehaviour<MasterManager>.Instance.TechquestMasters.Values;
		foreach (var residentTech in techquests)
		{
			if (residentTech.Schedule.endAt == null) continue;
			var endAt = residentTech.Schedule.endAt.Value;
			if (currTq.Schedule.endAt.HasValue == false || currTq.Schedule.endAt.Value != endAt) continue;	// not curr end.

			var endJst = currTq.Schedule.startAt.GetValueOrDefault(now);
			orders.Add(RankingOrder.Create(302, residentTech.id, endJst, 0, false));	// score, prev.
			orders.Add(RankingOrder.Create(402, residentTech.id, endJst, 0, false));	// count, prev.
		}
		return orders.ToArray();
	}


	/// <summary>
	/// orders must hold at least one element, because orders[0] is read and its banner loads first.
	/// When viewTopRankingId is not negative and differs from the first order's id, the array is
	/// reordered starting from the first order with that id. A negative id or no match leaves the
	/// array as given.
	/// </summary>
	public void Setup(RankingOrder[] orders, int viewTopRankingId = 1)
	{
		var titleObjs = new List<GameObject>();
		for (int i = 0; i < orders.Length; ++i) {
			titleObjs.Add(titlePrefab);
		}
		// 初期表示ランキング 指定.
		var selected = ((orders[0].rankingId != viewTopRankingId) && (viewTopRankingId >= 0));
		if (selected) {
			var rotated = new RankingOrder[orders.Length];
			var n = 0;
			for (int i = 0; i < orders.Length; ++i) {
				if (orders[i].rankingId == viewTopRankingId) {
					n = i;
					break;
				}
			}
			if (n != 0) {
				for (int i = 0; i < orders.Length; ++i) {
					// Slot i reads index MathHelper.RotationInRange(n + i, 0, Length - 1),
					// starting from the first match n.
					var nn = MathHelper.RotationInRange(n + i, 0, orders.Length - 1);
					rotated[i] = orders[nn];
				}
				orders = rotated;
			}
		}
		// One title prefab per order goes to the swipe controller, and the returned objects are
		// matched to orders by index.
		var swipeObjs = swipes.SetSwipeObjects(titleObjs.ToArray());
		for (int i = 0; i < orders.Length; ++i) {
			GameObjectHelper.GetComponent<RankingTitleBannerController>(swipeObjs[i]).Setup(orders[i]);
		}
		this.SetList(GameObjectHelper.GetComponent<RankingTitleBannerController>(swipeObjs[0]));
	}

	private void OnChangedObject(GameObject obj)
	{
		RankingTitleBannerController titleBanner;
		GameObjectHelper.GetComponent<RankingTitleBannerController>(obj, out titleBanner);
		this.SetList(titleBanner);
	}

	private void OnCreateHeader(GameObject menuHeaderObj)
	{
		var header = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
		header.Setup("map_title_05", this.TriggerBack, -10f);
	}

	private void SetList(RankingTitleBannerController titleBanner)
	{
		var masterModel = SingletonMonoBehaviour<MasterManager>.Instance.GetRankingMaster(titleBanner.RankingOrder.rankingId);
		// The toggle is shown for both deck score types and for any ranking whose master sets
		// needToggle.
		var needsToggle = masterModel.dataType == (int)RankingMasterModel.RankingDataType.DeckScore
			            || masterModel.dataType == (int)RankingMasterModel.RankingDataType.DeckLeaderPowerScore
			            || masterModel.needToggle.ToBool();
		var order = titleBanner.RankingOrder;
		var targetOrder = order;
		var myRankingOrder = new RankingOrder(order.rankingId, order.param, order.time, true);
		var topRankingOrder = new RankingOrder(order.rankingId, order.param, order.time, false);

		// A my-rank order, such as those CreateEventRankingOrders makes for needToggle rankings,
		// is swapped for its top-ranking copy, so the first load shows the top list.
		if (order.isMyRank) {
			targetOrder = topRankingOrder;
			titleBanner.Setup(targetOrder);
		}
		
		// ランキング切り替えボタンの必要があるなら、表示.
		if (needsToggle) {
			// The closures capture this banner and its two copies, so the toggle buttons act on
			// the banner SetList handled last.
			this.createTopRankingList = () => {
				titleBanner.Setup(topRankingOrder);
				RequestRanking(titleBanner, topRankingOrder);
			};
			this.createMyRankingList = () => {
				titleBanner.Setup(myRankingOrder);
				RequestRanking(titleBanner, myRankingOrder);
			};

			if (targetOrder.isMyRank) {
				toggleLeftBright.SetBrightness(1f);
				toggleLeftObj.GetComponent<Collider>().enabled = true;
				toggleRightBright.SetBrightness(0.5f);
				toggleRightObj.GetComponent<Collider>().enabled = false;
			}
			else {
				toggleLeftBright.SetBrightness(0.5f);
				toggleLeftObj.GetComponent<Collider>().enabled = false;
				toggleRightBright.SetBrightness(1f);
				toggleRightObj.GetComponent<Collider>().enabled = true;
			}
			listToggleButtons.SetActive(true);
		}
		else {
			listToggleButtons.SetActive(false);
		}

		// Top スコア.
		if(titleBanner.RankingResult == null)
		{
			// A banner with no RankingResult yet is requested; otherwise its stored scores are
			// redrawn without a new request.
			RequestRanking(titleBanner, targetOrder);
		}
		else
		{
			// リストできてる.
			this.CreateList(targetOrder.rankingId, titleBanner.RankingResult.scores);
		}
	}

	private void RequestRanking(RankingTitleBannerController titleBanner, RankingOrder rankingOrder)
	{
		// Swiping is off while the request is outstanding and is turned back on in the Do step,
		// after the list is rebuilt.
		swipes.SetSwipeEnable(false);

		var obs = WWWHelper.RequestRanking(rankingOrder).Do(res => 
			{
				// リストを作成.
				titleBanner.Setup(res);
				this.CreateList(rankingOrder.rankingId, res.scores);
				swipes.SetSwipeEnable(true);
			}).Select(_ => UniRx.Unit.Default);
		
			// Subscribe runs the request; errors go to GameRuleManager's CatchForReboot.
			obs.Subscribe(_ => { }, SingletonMonoBehaviour<GameRuleManager>.Instance.CatchForReboot);
	}

	private void CreateList(int rankingId, RankingOperation.RankingScore[] scoreRecords)
	{
		// Old score banners are removed first; Unity destroys them at the end of the frame, after
		// the new ones are added.
		foreach (Transform child in content.transform)
		{
			Destroy(child.gameObject);
		}

		var i = 1;
		var ii = 1;
		var iii = 1;
		// pos is the top offset of the next banner and starts at 20. Three banners of size 110 sit
		// at 20, 130 and 240 and leave pos at 350, which becomes ContentLength.
		var pos = 20;
		var newBannerSize = bannerSize;

		//-- マスター.
		var rankMaster = SingletonMonoBehaviour<MasterManager>.Instance.GetRankingMaster(rankingId);
		var showUnit = rankMaster.dataType == (int)RankingMasterModel.RankingDataType.DeckScore ||
						rankMaster.dataType == (int)RankingMasterModel.RankingDataType.DeckLeaderPowerScore;

		var isShowMapScore = rankMaster.dataType == (int)RankingMasterModel.RankingDataType.MapHighScore ||
						rankMaster.dataType == (int)RankingMasterModel.RankingDataType.MapHighScoreQuestCount;
		
		// プレイヤー情報が出る場合はサイズ変更して出す.
		if (isShowMapScore) {
			//-- イベント、マップ/テクニカルハイスコアはサイズを変更して出す.
			newBannerSize += 30;
		}
		else if (scoreRecords.Length != 0 && scoreRecords[0].player.subName != string.Empty) {
			// Without map score data, the larger size is used only when the first record has a
			// non-empty subName, and it then applies to every record.
			newBannerSize += 30;
		}

		//-- リストを作成.
		foreach (var record in scoreRecords)
		{
			var banner = GameObjectHelper.Instantiate(scorePrefab, content.transform, new Vector3(0, -pos, 0), Vector3.one);

			RankingScoreBannerController rankingscoreBanner;
			GameObjectHelper.GetComponent<RankingScoreBannerController>(banner, out rankingscoreBanner);

			//-- 表示順位の取得.
			var rank = i;
			// rank falls back to i, the one-based position; ii holds the last new score and iii
			// its rank. Scores 50, 50 and 30 with no stored rank give ranks 1, 1 and 3. Records
			// with a stored rank leave ii and iii unchanged. Because ii starts at 1, a first
			// record scoring 1 also gets rank 1.
			if (record.rank != 0) {
				// DBにrank存在する場合は、それを表示.
				rank = record.rank;
			}
			else if (ii == record.score) {
				// 同点の場合は同順位.
				rank = iii;
			}
			else {
				// 順位.
				iii = rank;		// 表示順位.
				ii = record.score;	// 得点.
			}

			// ボタンをタッチしたときの処理を作る.
			Action<RankingOperation.RankingScore> action = null;
			// The two checks test different data types, so at most one of them sets action; other
			// types pass null.
			if (showUnit) {
				action = res => {
						TriggerShowUnitDeck(res);
					};
			}
			if (isShowMapScore) {
				action = res => {
						TriggerShowMapDetail(res);
					};
			}

			rankingscoreBanner.Setup(rank, rankingId, record, action);
			pos += newBannerSize;
			i++;
		}

		area.ContentLength = (float)Mathf.Max(0, pos);
	}

	private void TriggerShowMapDetail(RankingOperation.RankingScore res)
	{
		// Tapping does nothing when no map is attached. If the map's param is present, the detail
		// view opens with it at once. Otherwise the map is first fetched by id, and a null result
		// is ignored.
		if (res.playerMap == null) {
			return;
		}
		if (res.playerMap.param != null) {
			navigation.PushView(MenuFactory.CreateMapFullDetailView, menu =>
			{
				var mapDetailMenu = (menu as MapFullDetailViewController);
				mapDetailMenu.Setup(res.playerMap, MapFullDetailViewController.ButtonAction.None);
				return;
			});
		}
		else {
			var action = WWWHelper.RequestMapGet(res.playerMap.map.id).Subscribe(playerMap => {
				if (playerMap == null) {
					return;
				}
				navigation.PushView(MenuFactory.CreateMapFullDetailView, menu =>
				{
					var mapDetailMenu = (menu as MapFullDetailViewController);
					mapDetailMenu.Setup(playerMap, MapFullDetailViewController.ButtonAction.None);
					return;
				});
			}, SingletonMonoBehaviour<GameRuleManager>.Instance.CatchForReboot);
		}
	}

	private void TriggerShowUnitDeck(RankingOperation.RankingScore res)
	{
		var playerUnits = res.deck.GetPlayerUnits();
		SingletonMonoBehaviour<DialogManager>.Instance.ShowUnitDeckDialog(playerUnits);
	}

	/// <summary>
	/// Runs the stored top-list closure if SetList has set one. It then dims and disables the left
	/// button and lights and enables the right one, the same state SetList sets for a top-list
	/// order.
	/// </summary>
	private void TriggerTopScoreRanking()
	{
		if (this.createTopRankingList != null) {
			this.createTopRankingList();
		}
		toggleLeftBright.SetBrightness(0.5f);
		toggleLeftObj.GetComponent<Collider>().enabled = false;
		toggleRightBright.SetBrightness(1f);
		toggleRightObj.GetComponent<Collider>().enabled = true;
	}

	/// <summary>
	/// Mirror of TriggerTopScoreRanking for the player's own rank.
	/// </summary>
	private void TriggerMyRanking()
	{
		if (this.createMyRankingList != null) {
			this.createMyRankingList();
		}
		toggleLeftBright.SetBrightness(1f);
		toggleLeftObj.GetComponent<Collider>().enabled = true;
		toggleRightBright.SetBrightness(0.5f);
		toggleRightObj.GetComponent<Collider>().enabled = false;
	}




	//---------------------------------------------------------------------------------------
	//	イベント一覧専用.
	//---------------------------------------------------------------------------------------
	public static RankingOrder[] CreateLatestEventRankingOrders()
	{
		//-- 見れるイベント統合.
		var eventsByOpened = SingletonMonoBehaviour<MasterManager>.Instance.GetEventDetailsOpenNow();
		// Ranking ids of all open events are merged in event order, duplicates included.
		var rankings = new List<int>();
		eventsByOpened.ForEach(e => rankings.AddRange(e.RankingIds));
		
		return CreateEventRankingOrders(rankings.ToArray());
	}
	public static RankingOrder[] CreatePrevEventRankingOrders()
	{
		//-- 見れるイベント統合.
		var eventsByOpened = SingletonMonoBehaviour<MasterManager>.Instance.GetEventDetailsPrevNow();
		var rankings = new List<int>();
		eventsByOpened.ForEach(e => rankings.AddRange(e.RankingIds));
		
		return CreateEventRankingOrders(rankings.ToArray());
	}

	/// <summary>
	/// Makes one current-time order per id; each id must exist in RankingMasters. isMyRank comes
	/// from the master's needToggle, and SetList later turns such orders into a top-list load.
	/// </summary>
	public static RankingOrder[] CreateEventRankingOrders(int[] rankingIds)
	{
		var now = SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst;
		var orders = new List<RankingOrder>();

		// 対象にTopPageに出ていた対象ランキングをピックアップ.
		rankingIds.Foreach(id => {
				var master = SingletonMonoBehaviour<MasterManager>.Instance.RankingMasters.GetOrException(id, "rankingId Notfount / id = " + id);
				orders.Add(RankingOrder.Create(id, 0, now, 0, master.needToggle.ToBool()));
			}
		);
		return orders.ToArray();
	}
}
