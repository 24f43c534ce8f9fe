/*
 * Shows the player's actmission entries fetched from the server as a scrolling list, split by a
 * toggle button into entries with state below 5 and entries with state 5 or above, and grouped
 * under category header sprites. Activation clears the cache and draws an empty list; after the
 * base activation finishes, the list request fills playerActmissions, updates the unread count,
 * reveals the anchor and rebuilds the list. Tapping an entry with state 4 requests its reward,
 * merges the returned entries and then shows the entry dialog. CreateList lays out headers and
 * items top-down and then sizes the scroll bar from the resulting height.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class ActmissionListViewController : MenuViewController
{
    /// <summary>
    /// Vertical step taken by each item row; H2SizeY is the step taken by a category header, and
    /// ScrollBarBtnDefaultSize is the smallest thumb length allowed.
    /// </summary>
    const int UIItemSizeY = 120;
    const int H2SizeY = 64;
    const float ScrollBarBtnDefaultSize = 16;

    enum SortType
    {
        /// <summary>
        /// None keeps every entry; the toggle button never selects it, because TriggerSort only
        /// alternates between the other two values.
        /// </summary>
        None,
        RewardUnreceived,
        RewardReceived,
    }

    [SerializeField]
    GameObject anchorObj;

    [SerializeField]
    GameObject sortBtnObj;

    [SerializeField]
    GameObject sortBtnLabelObj;

    [SerializeField]
    GameObject listAnchor;

    [SerializeField]
    GameObject scrollBarObj;

    [SerializeField]
    tk2dUIScrollableArea scrollArea;

    [SerializeField]
    tk2dSlicedSprite scrollBarBtnSprite;

    [SerializeField]
    tk2dSlicedSprite scrollBarBackSprite;

    tk2dUIScrollbar scrollBar;

    List<UIActmissionItemController> uiActmissionItems;

    /// <summary>
    /// Total height of the rows laid out by the last CreateList, fed to the scroll area.
    /// </summary>
    float contentLength;

    /// <summary>
    /// Sprite heights captured once in OnCreate, so each RefleshScrollArea starts from the unscaled
    /// height instead of shrinking the thumb again by rate on every rebuild.
    /// </summary>
    Vector2 scrollBarBackBaseDimensions;

    Vector2 scrollBarBtnBaseDimensions;

    SortType selectedSortType;

    [SerializeField]
    Transform actmissionCategoryNameTr;

    /// <summary>
    /// Pool of category header transforms: Alloc activates a header and Free deactivates it, so
    /// headers are reused across rebuilds instead of being destroyed.
    /// </summary>
    ObjectPool<Transform> actmissionCategoryNameTrPool;

    /// <summary>
    /// Cache of entries keyed by actmission id; because the dictionary is sorted, its Values come
    /// out in ascending id order.
    /// </summary>
    SortedDictionary<int, ActmissionWihtPlayerModel> playerActmissions;

    public override void OnCreate()
    {
        base.OnCreate();
        actmissionCategoryNameTrPool = ObjectPool.CreateForGameObject<Transform>(
            3,
            actmissionCategoryNameTr,
            (tr) => { tr.gameObject.SetActive(true); },
            (tr) => { tr.gameObject.SetActive(false); });

        playerActmissions = new SortedDictionary<int, ActmissionWihtPlayerModel>();
        uiActmissionItems = new List<UIActmissionItemController>();

        UITouchController sortBtn = GameObjectHelper.GetComponentWithAssert<UITouchController>(sortBtnObj);
        sortBtn.onClick += this.TriggerSort;
        sortBtn.SetInputLockSecToShort();

        selectedSortType = SortType.RewardUnreceived;

        scrollBar = scrollBarObj.GetComponent<tk2dUIScrollbar>();
        scrollBarBackBaseDimensions = scrollBarBackSprite.dimensions;
        scrollBarBtnBaseDimensions = scrollBarBtnSprite.dimensions;

        // Kept hidden until the first list response arrives in OnActivated.
        anchorObj.SetActive(false);
    }

    public override void OnActivated(Action whenFinished)
    {
        // Clearing first makes this immediate rebuild show an empty list; it also resets the
        // filter, and the scroll bar returns to the top if the previous filter differed.
        playerActmissions.Clear();
        SetSortType(SortType.RewardUnreceived);
        DebugManager.Instance.AddPage(this.gameObject, "Actmission", DrawDebugMenu());
        DebugManager.Instance.SelectLastAddPage();
        base.OnActivated(() =>
        {
            IObservable<Unit> o = UniRxHelper.ReturnUnitDefault();
            o = o.SelectMany(WWWHelper.RequestActmissionList()).Select((res) =>
            {
                // Clearing before merging drops any cached entry that is absent from the new
                // response.
                playerActmissions.Clear();
                AddList(playerActmissions, res.playerActmissions);
                RefleshUnreadCount();
                return Unit.Default;
            });
            o = o.Do((_) =>
            {
                anchorObj.SetActive(true);
                // Passing the current filter rebuilds the list without resetting the scroll
                // position.
                SetSortType(selectedSortType);
                Util.Invoke(whenFinished);
            });
            o.Subscribe((_) => { }, SingletonMonoBehaviour<GameRuleManager>.Instance.CatchForReboot);
        });
    }

    public override void OnDeactivated(Action _onDeactivatedComplete)
    {
        IObservable<Unit> o = UniRxHelper.ReturnUnitDefault();
        o.Subscribe(
            (_) =>
            {
                // Debug pages are removed only after the base deactivation reports completion, and
                // before the caller's callback runs.
                base.OnDeactivated(() =>
                {
                    DebugManager.Instance.RemovePages(this.gameObject);
                    Util.Invoke(_onDeactivatedComplete);
                });
            },
            SingletonMonoBehaviour<GameRuleManager>.Instance.CatchForReboot);
    }

    void OnCreateHeader(GameObject menuHeaderObj)
    {
        var menuTitle = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
        menuTitle.Setup("menu_sub_title_actmission_01", TriggerBack, -10);
    }

    void ClearItems()
    {
        // Destroys every item GameObject and then empties the list; the headers are not touched
        // here, because they belong to the pool.
        for (int i = uiActmissionItems.Count - 1; 0 <= i; i--)
        {
            var c = uiActmissionItems[i];
            UnityEngine.Object.Destroy(c.gameObject);
        }
        uiActmissionItems.Clear();
    }

    /// <summary>
    /// Filters rather than orders, and returns a new list in every case, so the caller's Sort never
    /// reorders its input; for example, states 3, 4, 5 and 6 give [3, 4] for RewardUnreceived and
    /// [5, 6] for RewardReceived.
    /// </summary>
    static List<ActmissionWihtPlayerModel> SortList(List<ActmissionWihtPlayerModel> list, SortType sortType)
    {
        switch (sortType)
        {
            case SortType.RewardReceived:
                return list.FindAll(m => 5 <= m.playerActmission.state);
            case SortType.RewardUnreceived:
                return list.FindAll(m => m.playerActmission.state < 5);
            default:
                return CollectionHelper.ToList(list);
        }
    }

    void CreateList()
    {
        ClearItems();
        actmissionCategoryNameTrPool.FreeAll();

        List<ActmissionWihtPlayerModel> sortedList = SortList(CollectionHelper.ToList(playerActmissions.Values), selectedSortType);
        // Orders by category and then by id, so that entries of one category are adjacent, which
        // the header check below depends on; for example, (cat 2, id 5), (cat 1, id 9), (cat 1, id
        // 3) becomes (1, 3), (1, 9), (2, 5).
        sortedList.Sort((a, b) =>
        {
            int catCompare = a.actmission.actmissionCategoryId.CompareTo(b.actmission.actmissionCategoryId);
            if (catCompare != 0)
            {
                return catCompare;
            }
            return a.actmission.id.CompareTo(b.actmission.id);
        });

        // Starting at 0 means the first entry gets a header unless its category id is 0, and
        // entries with category 0 never get one.
        int currentActmissionCategoryId = 0;
        float sizeY = 0;
        for (int i = 0; i < sortedList.Count; i++)
        {
            var playerActmission = sortedList[i];
            var actmission = playerActmission.actmission;
            if (currentActmissionCategoryId != actmission.actmissionCategoryId)
            {
                var actmissionCategoryNameObj = actmissionCategoryNameTrPool.Alloc();
                var b = actmissionCategoryNameObj.FindChild("label").GetComponent<tk2dBaseSprite>();
                string spriteName = $"actmission_category_name_{actmission.actmissionCategoryId:D2}";
                // When the header sprite is missing, the header goes back to the pool and this
                // entry is skipped too; since the current category id is left unchanged, the next
                // entry of that category tries the header again.
                if (b.SetSprite(spriteName) == false)
                {
                    actmissionCategoryNameTrPool.Free(actmissionCategoryNameObj);
                    continue;
                }
                currentActmissionCategoryId = actmission.actmissionCategoryId;
                actmissionCategoryNameObj.transform.parent = listAnchor.transform;
                GameObjectHelper.SetSortingLayerRecursively(actmissionCategoryNameObj.gameObject, "Menu");
                GameObjectHelper.SetLayerRecursively(actmissionCategoryNameObj.gameObject, this.gameObject.layer);
                // Rows stack downward: a header at 0 moves sizeY to 64, the first item sits at -64
                // and moves it to 184, the second at -184, and the next header at -304.
                actmissionCategoryNameObj.transform.localPosition = Vector3.down * sizeY;
                sizeY += H2SizeY;
            }

            var itemC = UIFactory.CreateActmissionItem(playerActmission, () =>
            {
                IObservable<Unit> o = UniRxHelper.ReturnUnitDefault();
                // The follow-up stream is swapped for the info-dialog stream only when a reward
                // response carries dialogs; the lambda on the later SelectMany reads the captured
                // variable when it runs, so it sees that replacement.
                IObservable<Unit> dialogAfterStream = UniRxHelper.ReturnUnitDefault();
                // Only state 4 sends the reward request; every other state just opens the dialog.
                bool isReceive = playerActmission.playerActmission.state == 4;
                if (isReceive)
                {
                    o = o.SelectMany(WWWHelper.RequestActmissionRewardReceive(playerActmission.actmission.id)).Select((res) =>
                    {
                        SubInstanceOf<MenuSceneController, MenuManager>.Instance.homeResult.clear();
                        // Merges rather than clears, overwriting cached entries that have the same
                        // id and keeping all the others.
                        AddList(playerActmissions, res.playerActmissions);
                        RefleshUnreadCount();
                        if (res.infoDialogs != null)
                        {
                            dialogAfterStream = SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialogsStream(res.infoDialogs);
                        }
                        return Unit.Default;
                    });
                }

                o = o.SelectMany(SingletonMonoBehaviour<DialogManager>.Instance.ShowActmissionDialog(playerActmission, isReceive)).Select((_) =>
                {
                    // Reads the entry captured when the list was built, so a tapped state-4 entry
                    // always triggers a rebuild, while entries below 4 leave the list as it is.
                    if (4 <= playerActmission.playerActmission.state)
                    {
                        CreateList();
                    }
                    return Unit.Default;
                });

                o = o.SelectMany((_) => dialogAfterStream);

                o.Subscribe(
                    (_) => { },
                   SingletonMonoBehaviour<GameRuleManager>.Instance.CatchForReboot);
            });

            itemC.transform.parent = listAnchor.transform;
            GameObjectHelper.SetSortingLayerRecursively(itemC.gameObject, "Menu");
            GameObjectHelper.SetLayerRecursively(itemC.gameObject, this.gameObject.layer);
            itemC.transform.localPosition = Vector3.down * sizeY;
            uiActmissionItems.Add(itemC);
            sizeY += UIItemSizeY;
        }

        // Stored for RefleshScrollArea, which runs next and compares this height with the visible
        // area.
        contentLength = sizeY;

        RefleshScrollArea();
    }

    static void AddList(IDictionary<int, ActmissionWihtPlayerModel> dict, IList<ActmissionWihtPlayerModel> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            var playerActmission = list[i];
            // A duplicate id replaces the earlier entry, so the last occurrence in the list wins.
            dict[playerActmission.actmission.id] = playerActmission;
        }
    }

    void TriggerSort()
    {
        SortType newSortType = selectedSortType;
        // Toggles between the two filters; any other current value, including None, switches to
        // RewardReceived.
        if(selectedSortType == SortType.RewardReceived)
        {
            newSortType = SortType.RewardUnreceived;
        }
        else
        {
            newSortType = SortType.RewardReceived;
        }
        SetSortType(newSortType);
    }

    void SetSortType(SortType sortType)
    {
        // The scroll bar resets only on an actual filter change, so rebuilding with the same
        // filter keeps the scroll position.
        if (sortType != selectedSortType)
        {
            scrollBar.Value = 0;
        }

        selectedSortType = sortType;
        CreateList();

        if (selectedSortType == SortType.RewardUnreceived)
        {
            GameObjectHelper.GetComponentWithAssert<tk2dBaseSprite>(sortBtnLabelObj).SetSprite("actmission_filter_btn_01");
        }
        else
        {
            GameObjectHelper.GetComponentWithAssert<tk2dBaseSprite>(sortBtnLabelObj).SetSprite("actmission_filter_btn_02");
        }
    }

    void RefleshScrollArea()
    {
        scrollArea.ContentLength = contentLength;

        // For example, with a visible length of 600 and content of 1200, rate is 0.5; a base thumb
        // height of 100 plus an IncreasedHeight of 20 gives 120, which is scaled to 60 and then
        // raised to 16 if it comes out smaller.
        if (scrollArea.ContentLength > scrollArea.VisibleAreaLength)
        {
            scrollBarObj.SetActive(true);
            float rate = scrollArea.VisibleAreaLength / scrollArea.ContentLength;

            // Both sprites are grown from their base heights by the extra screen height before the
            // thumb is scaled by rate.
            scrollBarBackSprite.dimensions = new Vector2(
            scrollBarBackSprite.dimensions.x,
            scrollBarBackBaseDimensions.y + SingletonMonoBehaviour<ScreenManager>.Instance.IncreasedHeight
            );

            scrollBarBtnSprite.dimensions = new Vector2(
                scrollBarBtnSprite.dimensions.x,
                scrollBarBtnBaseDimensions.y + SingletonMonoBehaviour<ScreenManager>.Instance.IncreasedHeight
                );

            scrollBar.scrollBarLength = scrollArea.VisibleAreaLength;

            scrollBarBtnSprite.dimensions = new Vector2(
                scrollBarBtnSprite.dimensions.x,
                scrollBarBtnSprite.dimensions.y * rate);

            scrollBar.thumbLength = scrollBarBtnSprite.dimensions.y;

            if (scrollBar.thumbLength <= ScrollBarBtnDefaultSize)
            {
                scrollBar.thumbLength = ScrollBarBtnDefaultSize;
                scrollBarBtnSprite.dimensions = new Vector2(scrollBarBtnSprite.dimensions.x,
                    ScrollBarBtnDefaultSize
                    );
            }
        }
        else
        {
            // Content that fits the visible area, including an empty list, hides the scroll bar.
            scrollBarObj.SetActive(false);
        }
    }


    void RefleshUnreadCount()
    {
        int unreadCount = 0;
        // Counts every cached entry with state below 5, whatever filter is selected, then stores
        // the count on the user and refreshes the global tab.
        foreach(var playerActmission in playerActmissions.Values)
        {
            if(playerActmission.playerActmission.state < 5)
            {
                ++unreadCount;
            }
        }
        SingletonMonoBehaviour<UserManager>.Instance.User.unreadActmissionCount = unreadCount;
        Util.Invoke(SubInstanceOf<MenuSceneController, MenuManager>.Instance.UpdateGlobalTab);
    }

    Action DrawDebugMenu()
    {
        return () =>
        {
            if (InputManager.Instance.IsInputEnable == false)
            {
                return;
            }
        };
    }
}
