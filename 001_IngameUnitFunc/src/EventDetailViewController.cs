/*
 * Shows the detail screen for one event picked earlier in the shared quest-selection model. It
 * looks up that event's master record, loads its banner image and builds a menu of up to four
 * items: event text, reward text, rankings, and a jump to the event's destination while the event
 * is open. A tap on the banner dialog and a tap on the jump item both go through
 * JumpByBannerParam, which checks map unlock and unit-box space and then switches navigation to
 * the linked screen or opens a web link. OnCreate depends on the sprite and touch handler that
 * Awake fetched. On its first activation the list plays its entry motion with input locked, and on
 * later activations the anchor just slides back in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class EventDetailViewController : MenuViewController
{
	[SerializeField]
	private GameObject listAnchor;

	[SerializeField]
	private tk2dUIScrollableArea scrollArea;

	/// <summary>
	/// Items added by CreateList. Their effects are reset on each activation and on every frame
	/// while a dialog is hiding.
	/// </summary>
	private List<MenuListItemController> menuListItems = new List<MenuListItemController>();

	/// <summary>
	/// Slide controller on listAnchor. It plays the cut-in on repeat activations and the cut-out on
	/// deactivation.
	/// </summary>
	private UISlideController slide;

	/// <summary>
	/// Set after the first list motion finishes, so later activations use the slide cut-in instead
	/// of replaying the motion.
	/// </summary>
	private bool isListSetupFinish;

	[SerializeField]
	private GameObject bannerObj;

	private tk2dSprite bannerSprite;

	private UITouchController bannerTouch;

	/// <summary>
	/// Master record for the event id in QuestSelect.selectEventDetail. It is set in OnCreate, and
	/// every handler below reads it.
	/// </summary>
	private EventDetailMasterModel eventDetailMaster;

	private void Awake()
	{
		// slide is fetched from listAnchor only if it has not already been assigned.
		if (slide == null)
		{
			slide = GameObjectHelper.GetComponent<UISlideController>(listAnchor);
		}
		GameObjectHelper.GetComponent<tk2dSprite>(bannerObj, out bannerSprite);
		GameObjectHelper.GetComponent<UITouchController>(bannerObj, out bannerTouch);
	}

	/// <summary>
	/// True only when the event has an end time and the current JST time is strictly before it. An
	/// event with no endAt counts as closed, so the jump item is not added and banner taps do
	/// nothing.
	/// </summary>
	private bool isEventOpen()
	{
		DateTime? endAt = eventDetailMaster.endAt;
		return endAt.HasValue && SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst < endAt.Value;
	}

	/// <summary>
	/// Handles a banner link. The map-unlock check runs first, unless the sector state equals 2,
	/// and then the unit-count check for the three quest-style links. If either check fails, a
	/// dialog is shown and the method returns. For quest links, a nonzero param is stored as the
	/// selected quest. If activeQuest is then non-null, its first sector is selected and the detail
	/// view is pushed; otherwise the quest list replaces the current view.
	/// </summary>
	private void JumpByBannerParam(string link, int param)
	{
		if (link == "map" && SingletonMonoBehaviour<UserManager>.Instance.User.GetQuestSectorState(SingletonMonoBehaviour<SettingManager>.Instance.Settings.root_QuestMapOpenTrigger) != 2)
		{
			SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(TextHelper.Get(14018), TextHelper.Get(14019), delegate
			{
			});
			return;
		}
		string[] array = new string[3]
		{
			"normal",
			"event",
			"map"
		};
		// Blocks normal, event and map jumps once the unit count has reached the box size, for
		// example 100 units in a box of 100.
		if (ArrayHelper.Contains(array, link) && UserHelper.GetUnitCount() >= UserHelper.GetUnitBox())
		{
			SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(TextHelper.Get(18033), TextHelper.Get(18034), delegate
			{
			});
			return;
		}
		switch (link)
		{
		case "gacha":
			MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.GlobalTab.GachaTrigger(param);
			return;
		case "normal":
		{
			QuestSelectSceneModel questSelect4 = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect;
			// Each quest case clears the shared QuestSelect model before filling it, so selections
			// from an earlier visit do not carry over.
			questSelect4.Clear();
			questSelect4.questList = QuestSelectSceneModel.CreateNormalQuest();
			questSelect4.questType = 1;
			MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.GlobalTab.ClearActiveTab();
			// A param of 0 names no quest, so the list view is shown directly.
			if (param != 0)
			{
				SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.selectQuest = param;
				if (SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.activeQuest != null)
				{
					SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.selectSector = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.activeQuest.sectors[0];
					navigation.PushView(MenuFactory.CreateQuestDetailNormalView);
				}
				else
				{
					navigation.SwapView(MenuFactory.CreateQuestSelectNormalView);
				}
			}
			else
			{
				navigation.SwapView(MenuFactory.CreateQuestSelectNormalView);
			}
			return;
		}
		case "event":
		{
			QuestSelectSceneModel questSelect3 = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect;
			questSelect3.Clear();
			questSelect3.questList = QuestSelectSceneModel.CreateEventQuest();
			questSelect3.questType = 2;
			MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.GlobalTab.ClearActiveTab();
			if (param != 0)
			{
				SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.selectQuest = param;
				if (SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.activeQuest != null)
				{
					SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.selectSector = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.activeQuest.sectors[0];
					navigation.PushView(MenuFactory.CreateQuestDetailEventView);
				}
				else
				{
					navigation.SwapView(MenuFactory.CreateQuestSelectEventView);
				}
			}
			else
			{
				navigation.SwapView(MenuFactory.CreateQuestSelectEventView);
			}
			return;
		}
		case "map":
		{
			QuestSelectSceneModel questSelect2 = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect;
			questSelect2.Clear();
			// The map case sets no quest list and ignores param.
			questSelect2.questType = 3;
			MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.GlobalTab.ClearActiveTab();
			navigation.SwapView(MenuFactory.CreateMapRootView);
			return;
		}
		case "shop":
			navigation.PushView(MenuFactory.CreateShopView);
			return;
		case "tech":
		{
			QuestSelectSceneModel questSelect = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect;
			questSelect.Clear();
			questSelect.questList = QuestSelectSceneModel.CreateTechQuest();
			questSelect.questType = 4;
			MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.GlobalTab.ClearActiveTab();
			if (param != 0)
			{
				SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.selectQuest = param;
				if (SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.activeQuest != null)
				{
					SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.selectSector = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.activeQuest.sectors[0];
					navigation.PushView(MenuFactory.CreateQuestDetailTechView);
				}
				else
				{
					navigation.SwapView(MenuFactory.CreateQuestSelectTechView);
				}
			}
			else
			{
				navigation.SwapView(MenuFactory.CreateQuestSelectTechView);
			}
			return;
		}
		}
		// A link that matches no case is opened in the browser if it contains "http" anywhere; any
		// other link does nothing.
		if (link.IndexOf("http") != -1)
		{
			Application.OpenURL(link);
		}
	}

	/// <summary>
	/// selectEventDetail must be set before this view is created. GetOrException throws, with the
	/// id in its message, if the master data has no such entry.
	/// </summary>
	public override void OnCreate()
	{
		int selectEventDetail = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.selectEventDetail;
		eventDetailMaster = DictionaryExtentions.GetOrException(SingletonMonoBehaviour<MasterManager>.Instance.eventDetailMasters, selectEventDetail, "Event Detail Notfount / id = " + selectEventDetail);
		BundleSpriteSwitcher bundleSpriteSwitcher = BundleSpriteSwitcher.AddComponentTo(bannerSprite);
		string eventBannerName = ResourceHelper.GetEventBannerName(eventDetailMaster.bannerId);
		bundleSpriteSwitcher.SwitchForSingleSprite(eventBannerName, null);
		// A banner tap opens the banner dialog with a single model built from this event's banner
		// fields, so the dialog shows one entry at index 0.
		bannerTouch.onClick += delegate
		{
			HomeOperation.EventBannerModel[] dummyModels = new HomeOperation.EventBannerModel[1]
			{
				new HomeOperation.EventBannerModel
				{
					bannerId = eventDetailMaster.bannerId,
					bannerLink = eventDetailMaster.bannerLink,
					bannerParam = eventDetailMaster.bannerParam
				}
			};
			SingletonMonoBehaviour<DialogManager>.Instance.ShowDialogWithName<EventBannerDialogController>("EventBannerDialog", delegate(EventBannerDialogController dialog)
			{
				dialog.Setup(dummyModels, 0, delegate(HomeOperation.EventBannerModel banner)
				{
					// Openness is checked again at tap time, so a dialog left open past the end
					// time does not jump.
					if (isEventOpen())
					{
						JumpByBannerParam(banner.bannerLink, banner.bannerParam);
					}
				}, false);
			}, null, true);
		};
		CreateList();
	}

	/// <summary>
	/// Adds an item only for each section that has content, numbering items with itemCount so their
	/// positions stay contiguous. The scroll length is 120 per item plus a fixed 540; with all four
	/// items that is 4 * 120 + 540 = 1020.
	/// </summary>
	private void CreateList()
	{
		int num = 540;
		int num2 = 120;
		int textWidth = 400;
		int itemCount = 0;
		if (eventDetailMaster.eventText.Length > 0)
		{
			menuListItems.Add(UIFactory.CreateMenuListItem(listAnchor, itemCount++, textWidth, TextHelper.Get(22043), delegate
			{
				SingletonMonoBehaviour<DialogManager>.Instance.ShowTextViewerDialog(TextHelper.Get(22043), eventDetailMaster.eventText, null, 22, false);
			}));
		}
		if (eventDetailMaster.rewardText.Length > 0)
		{
			menuListItems.Add(UIFactory.CreateMenuListItem(listAnchor, itemCount++, textWidth, TextHelper.Get(22044), delegate
			{
				SingletonMonoBehaviour<DialogManager>.Instance.ShowTextViewerDialog(TextHelper.Get(22044), eventDetailMaster.rewardText, null, 22, false);
			}));
		}
		if (eventDetailMaster.rankings.Length > 0)
		{
			menuListItems.Add(UIFactory.CreateMenuListItem(listAnchor, itemCount++, textWidth, TextHelper.Get(22045), delegate
			{
				navigation.PushView(MenuFactory.CreateRankingView, delegate(MenuViewController view)
				{
					int[] rankingIds = eventDetailMaster.RankingIds;
					// The ranking view gets one order per ranking id and starts on the smallest id
					// returned by GetMinItem.
					int minItem = ListHelper.GetMinItem(rankingIds, (int value) => value, 0);
					RankingViewController.RankingOrder[] arg = RankingViewController.CreateEventRankingOrders(rankingIds);
					((RankingViewController)view).Setup(arg, minItem);
				});
			}));
		}
		// The jump item is added only if the event is open at the moment the list is built.
		if (isEventOpen())
		{
			menuListItems.Add(UIFactory.CreateMenuListItem(listAnchor, itemCount++, textWidth, TextHelper.Get(22046), delegate
			{
				JumpByBannerParam(eventDetailMaster.bannerLink, eventDetailMaster.bannerParam);
			}));
		}
		scrollArea.ContentLength = itemCount * num2 + num;
	}

	public override void OnActivated(Action whenFinished)
	{
		// whenFinished is called as soon as base activation completes, and the list animation then
		// runs as a separate coroutine.
		base.OnActivated(delegate
		{
			Util.Invoke(whenFinished);
			Observable.FromCoroutine(Routine_AfterActivated, false).Subscribe();
		});
	}

	private IEnumerator Routine_AfterActivated()
	{
		// Resets effects left over from earlier taps before the list is shown again.
		foreach (MenuListItemController menuListItem in menuListItems)
		{
			menuListItem.ResetEffect(false);
		}
		if (isListSetupFinish)
		{
			// Repeat activations slide the anchor in with a 700-unit x offset over the standard
			// menu-in duration.
			slide.StartCutin(new Vector3(700f, 0f, 0f), Constants.MenuInDuration, null, 0f);
		}
		// The first activation locks input, steps through the list motion here so its yields pass
		// through this coroutine, and unlocks input only after the motion ends.
		if (!isListSetupFinish)
		{
			SingletonMonoBehaviour<InputManager>.Instance.LockInput();
			IEnumerator routine = Routine_MenuStart();
			while (routine.MoveNext())
			{
				yield return routine.Current;
			}
			isListSetupFinish = true;
			SingletonMonoBehaviour<InputManager>.Instance.UnlockInput();
		}
	}

	public override void OnDeactivated(Action whenFinished)
	{
		// Slides the list out with the same 700-unit offset before base deactivation runs.
		slide.StartCutout(new Vector3(700f, 0f, 0f), Constants.MenuOutDuration, null, 0f);
		base.OnDeactivated(whenFinished);
	}

	private void Update()
	{
		// Item effects are reset on every frame in which the dialog manager reports a dialog is
		// hiding.
		if (!SingletonMonoBehaviour<DialogManager>.Instance.IsHiding)
		{
			return;
		}
		foreach (MenuListItemController menuListItem in menuListItems)
		{
			menuListItem.ResetEffect(false);
		}
	}

	private IEnumerator Routine_MenuStart()
	{
		// Plays the list entry motion over the items under listAnchor with a -90 y offset.
		IEnumerator routine = Routine_ListMotion(menuListItems, listAnchor.transform, new Vector3(0f, -90f, 0f));
		while (routine.MoveNext())
		{
			yield return routine.Current;
		}
	}
}
