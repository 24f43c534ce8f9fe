/*
 * Switches the main menu view when a global tab button is pressed, and keeps the tab highlight and
 * badge counts in step. Awake caches the navigation, badge and button components and registers
 * MenuManager.UpdateGlobalTab to refresh the badges. Start marks Home as the active tab. Each
 * trigger calls OnClick, which checks the lock and navigation state, moves the highlight and swaps
 * to the view made by the matching MenuCreators entry. The new active tab is recorded once the
 * swap finishes.
 */
using UnityEngine;
using System;
using Extensions;

public class GlobalTabController : MonoBehaviour
{
    /// <summary>グローバルタブ用のIdと配列index</summary>
    public enum TabId
    {
        /// <summary>
        /// None is -1 and is not a valid index. The other values are used directly as indices into
        /// MenuCreators and tabButtons, so buttonObjs must be in the same order.
        /// </summary>
        None = -1,

        Home = 0,
        Unit,
        Gacha,
        Friend,
        Etc,
    }

    /// <summary>
    /// The order must match TabId; for example, entry (int)TabId.Gacha, which is 2, creates the
    /// gacha view.
    /// </summary>
    static readonly Func<MenuViewController>[] MenuCreators =
    {
        MenuFactory.CreateHomeView,
        MenuFactory.CreateUnitRootView,
        MenuFactory.CreateGachaView,
        MenuFactory.CreateFriendRootView,
        MenuFactory.CreateEtcRootView,
    };

    #region Inspector 

    [SerializeField]
    private GameObject navigationObj;
    private MenuViewNavigation navigation;

    [SerializeField]
    private GameObject homeCountObj;

    [SerializeField]
    private GameObject unitCountObj;

    [SerializeField]
    private GameObject gachaCountObj;

    [SerializeField]
    private GameObject friendCountObj;

    [SerializeField]
    private GameObject etcCountObj;

    private UICountJumpController homeCountJump;
    private UICountJumpController unitCountJump;
    private UICountJumpController gachaCountJump;
    private UICountJumpController friendCountJump;
    private UICountJumpController etcCountJump;
    #endregion

    [SerializeField]
    private GameObject[] buttonObjs;
    private GlobalTabButtonController[] tabButtons;

    /// <summary>
    /// While this is true, OnClick ignores every tab press.
    /// </summary>
    private bool isLockGlobalTab = false;
    public void GlobalTabLock(bool tabLock)
    {
        this.isLockGlobalTab = tabLock;
    }

    private TabId activeTab = TabId.None;

    private void Awake()
    {
        ////取得
        navigation = GameObjectHelper.GetComponent<MenuViewNavigation>(this.navigationObj);
        ////表示更新処理
        homeCountJump = homeCountObj.GetComponentInChildren<UICountJumpController>();
        unitCountJump = unitCountObj.GetComponentInChildren<UICountJumpController>();
        gachaCountJump = gachaCountObj.GetComponentInChildren<UICountJumpController>();
        friendCountJump = friendCountObj.GetComponentInChildren<UICountJumpController>();
        etcCountJump = etcCountObj.GetComponentInChildren<UICountJumpController>();
        //////タブのボタン取得
        tabButtons = new GlobalTabButtonController[this.buttonObjs.Length];
        for (int i = 0; i < this.buttonObjs.Length; i++)
        {
            tabButtons[i] = GameObjectHelper.GetComponent<GlobalTabButtonController>(this.buttonObjs[i]);
        }
        MenuManager.Instance.UpdateGlobalTab = () =>
            {
                homeCountJump.Setup(MenuManager.Instance.HomeCount);
                unitCountJump.Setup(MenuManager.Instance.UnitCount);
                gachaCountJump.Setup(MenuManager.Instance.GachaCount);
                friendCountJump.Setup(MenuManager.Instance.FriendCount);
                //イベントがない時のことを考えると赤丸で表示する
                if (MenuManager.Instance.EtcCount == 0 && MasterManager.Instance.GetEventDetailsOpenNow().Count > 0)
                {
                    etcCountJump.Setup("!");
                }
                else
                {
                    etcCountJump.Setup(MenuManager.Instance.EtcCount);
                }
            };
    }

    void Start()
    {
        var initTarget = TabId.Home;

        this.SetActiveTab(initTarget);

        for (var i = 0; i < tabButtons.Length; i++)
        {
            // Only the button at index 0, Home, is highlighted, and no view is swapped here.
            tabButtons[i].SetActive(i == (int)initTarget);
        }
    }

    private void OnClick(TabId id, bool playSe = true)
    {
        if (this.isLockGlobalTab)
        {
            // ロック中なのでボタンは動かない
            return;
        }

        // gachaResult で push している画面を消したい時のため, 仕方なく isNoStack でも通しているが, うまい方法があれば思い出したい.
        if (activeTab == id && navigation.IsNoStack)
        {
            return;
        }
        // A press made while the navigation is still swapping views is dropped.
        if (navigation.IsNavigationg)
        {
            return;
        }

        if (playSe)
        {
            SoundManager.Instance.PlayOK();
        }

        // The highlight moves right away, but activeTab changes only in the SwapView callback, so
        // it still names the old tab until the swap finishes.
        if (activeTab != TabId.None)
        {
            tabButtons[(int)activeTab].SetActive(false);
        }

        tabButtons[(int)id].SetActive(true);
        tabButtons[(int)id].StartAnimation();

        navigation.SwapView(MenuCreators[(int)id], (MenuViewController view) =>
            {
                SetActiveTab(id);
            });
    }

    private void SetActiveTab(TabId id)
    {
        activeTab = id;
    }

    public void ClearActiveTab()
    {
        // Clears both the highlight and the record of the active tab, so the next press of any
        // tab, including the last one, is not stopped by the same-tab check.
        if (activeTab != TabId.None)
        {
            tabButtons[(int)activeTab].SetActive(false);
            activeTab = TabId.None;
        }
    }
    #pragma warning disable 0169
    public void HomeTriggerNoSe()
    {
        OnClick(TabId.Home, false);
    }
    #pragma warning restore 0169

    public void HomeTrigger()
    {
        OnClick(TabId.Home);
    }

    public void UnitTrigger()
    {
        OnClick(TabId.Unit);
    }

    public void GachaTrigger()
    {
        GachaResultManager manager;
        GameRuleManager.Instance.GetInstance(out manager);
        // Overwrites any banner id saved by an earlier draw; CreateBanners reads this value and
        // then sets it back to 0.
        manager.StartBannerId = 0;
        OnClick(TabId.Gacha);
    }

    //options bannerIdはスタートから始めるバナーのID
    public void GachaTrigger(int bannerId)
    {
        GachaResultManager manager;
        GameRuleManager.Instance.GetInstance(out manager);
        manager.StartBannerId = bannerId;
        OnClick(TabId.Gacha);
    }

    public void FriendTrigger()
    {
        OnClick(TabId.Friend);
    }

    public void EtcTrigger()
    {
        OnClick(TabId.Etc);
    }

    public GlobalTabButtonController GetTabButton(TabId tabId)
    {
        return this.tabButtons.GetOrWithAssert((int)tabId);
    }
}
