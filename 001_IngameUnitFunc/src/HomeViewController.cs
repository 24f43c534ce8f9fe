/*
 * Drives the home menu screen. On each activation it lays out the active deck as a leader
 * thumbnail plus sub slots, slides them in, runs any pending tutorial step, then loads or reuses
 * the home data and applies it to the user, the menu counters and the footer badges. OnActivated
 * runs Init once, positions the buttons and, after the base activation finishes, runs
 * Routine_AfterActivated as an observable whose errors go to
 * GameRuleManager.Instance.CatchForReboot. After the data is applied, the login bonus view, the
 * actmission dialog and the emblem notice can each navigate away and end the routine; otherwise it
 * goes on to event banners, theater stories and the back-key quit prompt. Home banner taps, event
 * banners and the shortcut dialog's banner all end in JumpByBannerParam, which maps a link string
 * to a view.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using UniRx;
using IxvoBexUI;
using Tutorial;
using Types;

using TutorialStepStory = Tutorial.TutorialStepStory;

using Exceptions;

/// <summary>
/// View: メニュートップ＝ロゴ/ボタン 管理クラス
/// </summary>
public class HomeViewController : MenuViewController
{
    /// <summary>
    /// Sprite object for the leader unit. Init treats its parent as the object that slides in, and
    /// Routine_AfterActivated positions and scales this child for each unit.
    /// </summary>
    [SerializeField]
    private GameObject leaderThumbnailObj = null;

    /// <summary>
    /// Parent of leaderThumbnailObj, set in Init and moved from x = -400 to the origin on each
    /// activation.
    /// </summary>
    private GameObject leaderUnitObj = null;

    private tk2dBaseSprite leaderThumbnail = null;

    /// <summary>
    /// Sub slot objects in deck order: element i shows deck slot i + 1. The first three also
    /// receive the slide-in starting positions, so the array needs at least three entries and at
    /// least DECK_SLOT_MAX - 1.
    /// </summary>
    [SerializeField]
    private GameObject[] subSlotObjs = null;

    /// <summary>
    /// Controllers taken from subSlotObjs with the same indices.
    /// </summary>
    private HomeSubSlotController[] subSlots = null;



    /// <summary>
    /// Footer object whose child UICountJumpController shows the message count from the home
    /// result.
    /// </summary>
    [SerializeField]
    private GameObject messageCountObj = null;

    /// <summary>
    /// Object whose child UIInfoJumpController shows "!" when the server's homeInfoVer is newer
    /// than the saved one.
    /// </summary>
    [SerializeField]
    private GameObject infoObj = null;

    private UICountJumpController messageCountJump = null;

    private UIInfoJumpController infoJump = null;

    //アクミッションボタン
    [SerializeField]
    private GameObject actmissionButtonObj = null;

    /// <summary>
    /// Button that opens the shortcut dialog; OnActivated places it relative to the user status
    /// panel.
    /// </summary>
    [SerializeField]
    private GameObject shortcutButtonObj = null;

    /// <summary>
    /// Holds the UICountJumpController for the unread actmission count. It is only set up when
    /// actmission is enabled in settings.
    /// </summary>
    [SerializeField]
    private PrefabInPrefab actmissionCountJumpPrefab = null;


    //ダンジョンボタン
    [SerializeField]
    private GameObject dungeonButtonObj = null;

    /// <summary>
    /// Set at the end of Init so that repeat activations of the same instance skip it.
    /// </summary>
    private bool isInitialized = false;

    /// <summary>
    /// Collects the slide-in move subscriptions. It is recreated in Routine_AfterActivated and
    /// disposed in OnDeactivated, and its disposed state also keeps delayed sub slot moves from
    /// starting.
    /// </summary>
    private CompositeDisposable animationCancel = null;

    /// <summary>
    /// Home banner widget: a swappable sprite, a touch button, and an anchor that the outer
    /// coroutines scale in and out.
    /// </summary>
    [Serializable]
    private class UIHomeBanner
    {
        [SerializeField]
        private GameObject bannerBtnObj = null;
        /// <summary>
        /// Enabled only after a scale-in completes, and disabled on hide and before each switch, so
        /// a tap targets the banner currently shown.
        /// </summary>
        public UITouchController bannerBtn = null;

        [SerializeField]
        private GameObject bannerSpriteObj = null;
        private tk2dBaseSprite bannerSprite = null;
        private BundleSpriteSwitcher bannerSpriteSwitcher = null;

        /// <summary>
        /// Scaled by Routine_ShowBanner and Routine_ShowNextBanner.
        /// </summary>
        [SerializeField]
        public GameObject bannerAnchorObj = null;

        /// <summary>
        /// Model of the banner now shown; TriggerBanner reads its link and param.
        /// </summary>
        public HomeOperation.HomeBannerModel bannerModel = null;

        /// <summary>
        /// Index of bannerModel in HomeResult.banners. ShowBanner picks it at random and
        /// ShowNextBanner steps it.
        /// </summary>
        public int BannerIndex = 0;

        /// <summary>
        /// Must run before any show or hide call, since those use the button and the sprite
        /// switcher fetched here.
        /// </summary>
        public void Init(HomeViewController parent)
        {
            this.bannerBtn = GameObjectHelper.GetComponentWithAssert<UITouchController>(this.bannerBtnObj);
            // Taps are forwarded to the parent, which jumps by the current bannerModel.
            this.bannerBtn.onClick += () =>
            {
                parent.TriggerBanner();
            };
            this.bannerBtn.enabled = false;

            this.bannerSprite = GameObjectHelper.GetComponentWithAssert<tk2dBaseSprite>(this.bannerSpriteObj);
            this.bannerSpriteSwitcher = BundleSpriteSwitcher.AddComponentTo(this.bannerSprite);

            // Starts empty; the sprite only appears once ShowBanner succeeds.
            this.HideBanner();

            //レコメンド画面取得
            CaptureSdkHelper.GetRecommendPage(CaptureCodeModel.getCodeFromSectoreId(0));
        }

        /// <summary>
        /// Picks a random banner and switches the sprite. whenShow runs only when there is at least
        /// one banner and the chosen one has a non-zero bannerId; otherwise the scale-in and
        /// rotation coroutines never start.
        /// </summary>
        public void ShowBanner(Action whenShow)
        {
            HomeOperation.HomeBannerModel[] banners = SubInstanceOf<MenuSceneController, MenuManager>.Instance.HomeResult.banners;
            if (banners == null || banners.Length == 0) { return; }
            int idx = RandomWrapper.DefaultInstance.GetRandomIndex(CollectionHelper.ToList(banners));
            this.BannerIndex = idx;

            this.bannerModel = banners[this.BannerIndex];

            if (this.bannerModel.bannerId == 0) { return; }

            string bannerSpriteName = ResourceHelper.GetHomeBannerName(this.bannerModel.bannerId);

            this.bannerSpriteSwitcher.SwitchForSingleSprite(bannerSpriteName);

            whenShow();
        }

        /// <summary>
        /// Advances to the next banner with wrap-around. For example, with 3 banners index 2
        /// becomes 3 and is reset to 0. On null or empty data it returns without calling whenShow.
        /// </summary>
        public void ShowNextBanner(Action whenShow)
        {
            HomeOperation.HomeBannerModel[] banners = SubInstanceOf<MenuSceneController, MenuManager>.Instance.HomeResult.banners;
            if (banners == null || banners.Length == 0) { return; }

            this.BannerIndex++;
            if (this.BannerIndex >= banners.Length)
            {
                this.BannerIndex = 0;
            }

            this.bannerModel = banners[this.BannerIndex]; 

            string bannerSpriteName = ResourceHelper.GetHomeBannerName(this.bannerModel.bannerId);

            this.bannerSpriteSwitcher.SwitchForSingleSprite(bannerSpriteName);

            whenShow();
        }

        /// <summary>
        /// Clears the sprite and disables taps; the anchor scale is left as it is.
        /// </summary>
        public void HideBanner()
        {
            this.bannerSpriteSwitcher.SwitchEmpty();

            this.bannerBtn.enabled = false;
        }
    }

    [SerializeField]
    private UIHomeBanner uiHomeBanner = null;

    /// <summary>
    /// Event banners are shown in a dialog rather than on the home screen.
    /// </summary>
    [Serializable]
    private class UIEventBanner
    {
        public void ShowBanner(Action<HomeOperation.EventBannerModel> TriggerEventBanner)
        {
            HomeOperation.EventBannerModel[] banners = SubInstanceOf<MenuSceneController, MenuManager>.Instance.HomeResult.event_banners;

            if (banners == null || banners.Length == 0) { return; }

            // The dialog starts viewing at startIdx. When getViewStartIndex returns banners.Length
            // or more, there is nothing to view and no dialog opens.
            int startIdx = EventBannerDialogController.getViewStartIndex(banners);

            if (startIdx < banners.Length)
            {
                DialogManager.Instance.ShowDialogWithName<EventBannerDialogController>("EventBannerDialog", dialog =>
                {
                    // The dialog gets the whole array plus the start index, and calls
                    // TriggerEventBanner with the chosen banner's model.
                    dialog.Setup(banners,startIdx,TriggerEventBanner);

                }, null, true);
            }
            
        }
    }

    [SerializeField]
    private UIEventBanner uiEventBanner = null;

    // 追加分

    public IEnumerator Routine_ShowBanner(Action onComplete, float waitTime = 0.8f)
    {
        // Hides the anchor at zero scale, waits waitTime seconds, then grows it linearly over
        // maxTime seconds. With 0.2 s and a 0.05 s frame the scales are 0.25, 0.5, 0.75 and 1.0,
        // and the Min clamp makes the frame that crosses maxTime land on exactly 1. Taps are
        // enabled and onComplete runs only after that.
        float totalTime = 0;
        float maxTime = 0.2f;
        this.uiHomeBanner.bannerAnchorObj.transform.localScale = Vector3.zero;
        while (totalTime < waitTime)
        {
            totalTime += Time.deltaTime;
            yield return null;
        }

        totalTime = 0;

        while (totalTime < maxTime)
        {
            totalTime += Time.deltaTime;
            float scale = Mathf.Min(1.0f, totalTime / maxTime);
            this.uiHomeBanner.bannerAnchorObj.transform.localScale = new Vector3(scale, scale, 1.0f);
            yield return null;
        }
        this.uiHomeBanner.bannerBtn.enabled = true;
        onComplete();
    }

    public IEnumerator Routine_ShowNextBanner()
    {
        // With one banner there is nothing to rotate to. In the activation chain this starts only
        // after ShowBanner found a non-empty array.
        if (SubInstanceOf<MenuSceneController, MenuManager>.Instance.HomeResult.banners.Length <= 1)
        {
            yield break;
        }

        // The loop has no exit of its own; it ends only when the coroutine is stopped.
        while (true)
        {
            float totalTime = 0;
            float maxTime = 0.2f;
            float waitTime = 6.0f;
            // Each cycle shows the banner at full size for 6 seconds, then shrinks it to zero over
            // 0.2 seconds; the clamp makes the last shrink frame reach scale 0.
            this.uiHomeBanner.bannerAnchorObj.transform.localScale = Vector3.one;
            while (totalTime < waitTime)
            {
                totalTime += Time.deltaTime;
                yield return null;
            }

            totalTime = 0;

            while (totalTime < maxTime)
            {
                totalTime += Time.deltaTime;
                float scale = 1.0f - Mathf.Min(1.0f, totalTime / maxTime);
                this.uiHomeBanner.bannerAnchorObj.transform.localScale = new Vector3(scale, scale, 1.0f);
                yield return null;
            }

            // Taps stay off while the banner is hidden and switching.
            this.uiHomeBanner.bannerBtn.enabled = false;

            bool isNeedWait = true;

            // The next banner scales in after a 0.2 second pause. isNeedWait holds this loop until
            // that scale-in ends, so two cycles never overlap.
            this.uiHomeBanner.ShowNextBanner(() =>
            {
                this.StartCoroutine(this.Routine_ShowBanner(() =>
                {
                    isNeedWait = false;
                }, 0.2f));
            });

            while (isNeedWait)
            {
                yield return null;
            }
        }

    }


    /// <summary>
    /// Resolves components from the serialized objects and wires the buttons. OnActivated calls it
    /// once, before anything else uses these references.
    /// </summary>
    private void Init()
    {
        this.leaderUnitObj = this.leaderThumbnailObj.transform.parent.gameObject;
        this.leaderThumbnail = GameObjectHelper.GetComponentWithAssert<tk2dBaseSprite>(this.leaderThumbnailObj);

        this.subSlots = new HomeSubSlotController[this.subSlotObjs.Length];

        for (int i = 0; i < this.subSlots.Length; ++i)
        {
            // Index i of subSlots matches subSlotObjs[i].
            this.subSlots[i] = GameObjectHelper.GetComponent< HomeSubSlotController>(subSlotObjs[i]);
        }

        this.messageCountJump = this.messageCountObj.GetComponentInChildren< UICountJumpController>();

        //アナウンスボタン
        this.infoJump = this.infoObj.GetComponentInChildren< UIInfoJumpController>();

        this.uiHomeBanner.Init(this);

        // With actmission off, the button is moved far outside the view instead of being
        // deactivated, and no click handler is attached. OnActivated also skips positioning it in
        // that case, so it stays off screen.
        if (SettingManager.Instance.Settings.root_IsEnableActmission == false)
        {
            actmissionButtonObj.transform.localPosition = new Vector3(-10000,-10000,-10000);
        }
        else
        {
            //アクミッションボタン
            actmissionButtonObj.GetComponentWithAssert<UITouchController>().onClick += TriggerActmission;
        }

        this.shortcutButtonObj.GetComponentWithAssert<UITouchController>().onClick += TriggerShortcut;

        //ダンジョンボタン
        this.dungeonButtonObj.GetComponentWithAssert<UITouchController>().onClick += () =>
        {
            // The dungeon button goes through TriggerGame without a shortcut action, so it ends at
            // the quest select view.
            this.TriggerGame(this.dungeonButtonObj);
        };

        this.isInitialized = true;
    }

    /// <summary>
    /// Init runs on the first activation only; the debug page is registered every time.
    /// </summary>
    public override void OnActivated(Action whenFinished)
    {
        if (this.isInitialized == false)
        {
            this.Init();
        }

        DebugManager.Instance.AddPage(gameObject, "home", this.DrawDebugMenu_Home());

        if (SettingManager.Instance.Settings.root_IsEnableActmission)
        {
            // Offsets are applied relative to the user status panel. The actmission button is
            // placed only when enabled.
            MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.SetUIPositionByUserStatusPanel(this.actmissionButtonObj, new Vector3(-260.0f, -160.0f, -4.0f));
        }
        MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.SetUIPositionByUserStatusPanel(this.shortcutButtonObj, new Vector3(-120.0f, -160.0f, -4.0f));

        MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.MenuHeader.SetTitle("home_header_title_01");

        MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.MenuBgInOut.Set(true);

        // whenFinished is called first, so navigation can proceed while the home data load runs
        // afterwards in Routine_AfterActivated.
        base.OnActivated(() =>
        {
            Util.Invoke(whenFinished);

            Observable.FromCoroutine(this.Routine_AfterActivated)
                .Subscribe(
                _ => { },
                GameRuleManager.Instance.CatchForReboot
            );
        });

        return;
    }

    /// <summary>
    /// Runs the tutorial steps for the user's current tutorialId. It reports through onComplete
    /// whether tutorialId is at or above Defs.TutorialStepId.Finish afterwards, and
    /// Routine_AfterActivated stops when it reports false.
    /// </summary>
    private IEnumerator Routine_Tutorial(Action<bool> onComplete)
    {
        if (UserManager.Instance.User.tutorialId < Defs.TutorialStepId.Finish)
        {
            if (UserManager.Instance.User.tutorialId == 2000)
            {
                // Step 2000 is an iterator that ends by pushing the gacha view, so it is awaited
                // directly.
                yield return this.Routine_TutorialGacha2000();
            }
            else if (UserManager.Instance.User.tutorialId == 3000)
            {
                bool isNeedWait = true;

                // The two steps are chained as observables: when the first finishes, the screen
                // fades in and the second step runs. The completion callback releases the wait
                // loop below.
                this.Routine_TutorialDeckEdit3000().ToObservable()
                    .Do(_ => { FadeManager.Instance.Fadein();})
                    .SelectMany(this.Routine_TutorialDeckEdit3100().ToObservable())
                    .Subscribe(
                        _ =>
                        {
                            // 何もしない
                        },
                        () =>
                        {
                            isNeedWait = false;
                        }
                    );

                while (isNeedWait)
                {
                    yield return null;
                }
            }
            else if (UserManager.Instance.User.tutorialId == 4000)
            {
                bool isNeedWait = true;

                this.Routine_TutorialQuest4000().ToObservable()
                    .Do(_ => { FadeManager.Instance.Fadein(); })
                    .SelectMany(this.Routine_TutorialQuest4100().ToObservable())
                    .Subscribe(
                        _ =>
                        {
                            // 何もしない
                        },
                        () =>
                        {
                            isNeedWait = false;
                        }
                    );

                while (isNeedWait)
                {
                    yield return null;
                }
            }
            else if (UserManager.Instance.User.tutorialId == 6000)
            {
                bool isNeedWait = true;

                // Three steps run back to back, and the fade-in comes only before the last one,
                // the tap on the gacha tab.
                this.Routine_TutorialGacha6000().ToObservable()
                    .SelectMany(this.Routine_TutorialGacha6100().ToObservable())
                    .SelectMany(this.Routine_TutorialGacha6110().ToObservable())
                    .Do(_ => { FadeManager.Instance.Fadein(); })
                    .SelectMany(this.Routine_TutorialGacha6120().ToObservable())
                    .Subscribe(
                        _ =>
                        {
                            // 何もしない
                        },
                        () =>
                        {
                            isNeedWait = false;
                        }
                    );

                while (isNeedWait)
                {
                    yield return null;
                }
            }
            else if (UserManager.Instance.User.tutorialId == 7000)
            {
                bool isNeedWait = true;

                this.Routine_TutorialHome7000().ToObservable()
                    .Do(_ => { FadeManager.Instance.Fadein(); })
                    .Subscribe(
                        _ =>
                        {
                            // 何もしない
                        },
                        () =>
                        {
                            isNeedWait = false;
                        }
                    );

                while (isNeedWait)
                {
                    yield return null;
                }
            }

            // When tutorialId equals Finish, the SDK is told, the server is sent the tutorialId,
            // and the coroutine waits until the request completes or fails.
            if (UserManager.Instance.User.tutorialId == Defs.TutorialStepId.Finish)
            {
                //チュートリアルステップを最後までプレイした場合にチュートリアル完了させる
                Exception ex = null;
                bool isNeedWait = true;
                UserManager.Instance.User.tutorialId = Defs.TutorialStepId.Finish;
                FoxSdkHelper.TutorialFinish();
                WWWHelper.RequestTutorial(UserManager.Instance.User.tutorialId)
                    .Subscribe(
                        _ => { },
                        ex2 =>
                        {
                            isNeedWait = false;
                            ex = ex2;
                        },
                        () =>
                        {
                            isNeedWait = false;
                        }
                    );

                while (isNeedWait)
                {
                    yield return null;
                }

                // A server failure is rethrown, so this coroutine ends with the exception instead
                // of reaching onComplete.
                if (ex != null)
                {
                    throw ex;
                }
            }
        }

        // tutorialId is read after the steps, so a step that raised it to Finish or beyond counts
        // as finished.
        onComplete(Defs.TutorialStepId.Finish <= UserManager.Instance.User.tutorialId);
    }

    /// <summary>
    /// Starts slot idx's move from pos to the origin over 0.3 s once an update-time counter passes
    /// 0.5 + 0.1 * idx seconds. Slots 0, 1 and 2 therefore start at 0.5, 0.6 and 0.7 s.
    /// </summary>
    private void startSubSlotAnimation(int idx, Vector3 pos)
    {
        IObservable<float> stream = UniRxHelper.UpdateTimeCounter().Publish().RefCount();
        stream.SkipWhile(time => time < 0.5f + 0.1f * idx).First()
            .Subscribe(
                _ =>
                {
                    // The delay subscription is not held by animationCancel, so this disposed
                    // check keeps a move from starting after deactivation. The move itself is
                    // added so OnDeactivated can stop it.
                    if (this.animationCancel.IsDisposed == false)
                    {
                        this.subSlotObjs[idx].transform.StartMoveOutSine(pos, Vector3.zero, 0.3f).Subscribe().AddTo(this.animationCancel);
                    }
                }
            );
    }

    // UI初期化後、データ送受信↓→データ受信後UI更新↓とする

    private IEnumerator Routine_AfterActivated()
    {
        // The holder caches the home result across activations; a null holdData triggers a fresh
        // home request further down.
        DataHoldHelper<HomeOperation.HomeResult> homeResult = SubInstanceOf<MenuSceneController, MenuManager>.Instance.homeResult;

        bool isGotoLoginBonus = false;

        // A non-zero requestId marks a saved request still to be settled. It is passed to the home
        // request and settled from incompletedRequestResult.
        int incompletedRequestId = SaveManager.Instance.RequestSaveData.requestId;
        bool hasIncompletedRequestId = incompletedRequestId != 0;

        // During the tutorial a pending request is finished at once, and it no longer forces a
        // home request.
        if (hasIncompletedRequestId && UserManager.Instance.User.IsInTutorial)
        {
            SaveManager.Instance.FinishRequest();
            hasIncompletedRequestId = false;
        }

        // The flag is cleared before the request so the reload is not repeated. On failure the
        // game reboots and the routine stops.
        if (GameRuleManager.Instance.IsNeedPlayerDataReload)
        {
            GameRuleManager.Instance.IsNeedPlayerDataReload = false;
            
            bool isNeedWait = true;

            AppException ex = null;

            GameRuleManager.Instance.RequestUserData()
                .Subscribe(_ =>
                    {
                        isNeedWait = false;
                    },
                    baseEx =>
                    {
                        isNeedWait = false;
                        ex = AppException.Get(baseEx);
                    }
                ).AddTo(this.gameObject);

            while (isNeedWait)
            {
                yield return null;
            }

            if (ex != null)
            {
                GameRuleManager.Instance.Reboot();
                yield break;
            }
        }

        // Waits until the incomplete purchase check has ended; Finally releases the wait on both
        // completion and failure.
        if (PurchaseManager.Instance.isNeedCheckIncompletePurchase)
        {
            bool isNeedWait = true;

            Exception ex = null;

            PurchaseManager.Instance.CheckIncompletePurchase()
                .Finally(() =>
                {
                    isNeedWait = false;
                })
                .Subscribe(
                _ =>
                {

                },
                ex2 =>
                {
                    ex = ex2;
                }).AddTo(this.gameObject);

            while (isNeedWait)
            {
                yield return null;
            }
        }



        UserModel user = UserManager.Instance.User;

        UnitDeckModel active_deck = user.ActiveDeck;
        // An empty leader slot (uid 0) falls back to deck id 1, which is assumed to exist.
        if (active_deck.Uids[0] == 0)
        {
            //ActiveDeckが初期化しちゃっていたら
            user.activeDeckId = 1; //１班一は存在するものと信じて
            active_deck = user.ActiveDeck;

        }

        // While in the tutorial, the tutorial deck for the current step replaces the active deck.
        if (user.IsInTutorial)
        {
            active_deck = user.GetTutorialDeck(user.tutorialId);
        }

        // Slot 0 feeds the leader thumbnail, and slot ii (1 and above) feeds sub slot ii - 1. A
        // slot whose unit lookup gives null is hidden.
        for (int ii = 0; ii < Constants.DECK_SLOT_MAX; ii++)
        {

            PlayerUnitModel unit = user.GetUnit(active_deck.Uids[ii]);

            if (unit != null)
            {
                if (ii == 0)
                {
                    this.leaderThumbnailObj.SetActive(true);

                    string scdName = ResourceHelper.GetUnitThumbnailSpriteCollectionName(unit.Master.Img.imageId);
                    string spriteName = ResourceHelper.GetUnitThumbnailName(unit.Master.Img.imageId);

                    BundleSpriteSwitcher.AddComponentTo(this.leaderThumbnail).SwitchJust(scdName, spriteName);


                    // The offset is multiplied by the scale before use. For example, HomeOffset
                    // (10, 20) with HomeScale 1.5 puts the thumbnail at (15, 30) at 1.5 times its
                    // size.
                    float scale = unit.Master.Img.HomeScale;

                    TransformHelper.SetLocalPositionXY(this.leaderThumbnailObj.transform, unit.Master.Img.HomeOffset * scale);
                    TransformHelper.SetLocalScale(this.leaderThumbnailObj.transform, scale);

                }
                else
                {
                    this.subSlotObjs[ii-1].SetActive(true);

                    this.subSlots[ii-1].Setup(unit.Master);

                }
            }
            else
            {
                if (ii == 0)
                {
                    this.leaderThumbnailObj.SetActive(false);
                }
                else
                {
                    this.subSlotObjs[ii-1].SetActive(false);
                }
            }

        }

        // The leader starts 400 units to the left and moves to its rest position over 0.4 s.
        Vector3 LeaderStartingPosition = new Vector3(-400, 0.0f, 0.0f);

        float distance = 500.0f;

        // Sub slots start on a 500-unit radius at angles +rad, 0 and -rad. cos(0.21991149) * 500 ≈
        // 488 and sin(0.21991149) * 500 ≈ 109, giving (488, 109), (500, 0) and (488, -109).
        float rad = 0.21991149f;

        float pos_x = Mathf.Cos(rad) * distance;
        float pos_y = Mathf.Sin(rad) * distance;

        Vector3[] SubStartingPosition =
            {
                new Vector3(pos_x, pos_y, 0.0f),
                new Vector3(distance, 0.0f, 0.0f),
                new Vector3(pos_x, -pos_y, 0.0f)
            };

        // A fresh container per activation; OnDeactivated disposes it.
        this.animationCancel = new CompositeDisposable();

        this.leaderUnitObj.transform.StartMoveOutSine(LeaderStartingPosition, Vector3.zero, 0.4f).Subscribe().AddTo(this.animationCancel);


        for (int i = 0; i < SubStartingPosition.Length; i++)
        {
            int idx = i;
            // The slot is placed at its start first, so it waits there during its delay before
            // moving.
            this.subSlotObjs[idx].transform.localPosition = SubStartingPosition[idx];
            this.startSubSlotAnimation(idx, SubStartingPosition[idx]);
        }

        bool isComplete = false;
        // The tutorial runs after the deck layout and animations begin. While the tutorial is
        // unfinished, the routine ends here and skips the home request, banners and fade-in below.
        yield return this.Routine_Tutorial((b) =>
        {
            isComplete = b;
        });

        if (isComplete == false) { yield break; }

        {
            bool isNeedWait = true;

            // The theater story update is awaited, but its failure is ignored; either outcome
            // releases the wait.
            IList<PlayerTheaterStoryBaseModel> plTheaterStoriesForUpdate = UserManager.Instance.User.GetTheaterStoriesForUpdate();

            WWWHelper.RequestTheaterStoryUpdate(plTheaterStoriesForUpdate)
                .Subscribe(
                _ =>
                {
                    isNeedWait = false;
                },
                baseEx =>
                {
                    isNeedWait = false;
                });

            while (isNeedWait)
            {
                yield return null;
            }

        }

        HomeOperation.HomeResult homeResultData = homeResult.holdData;



        // Home data is requested when nothing is cached or a pending request must be settled.
        // Otherwise the cached result is reused and the user fields below are not reapplied, so a
        // cached result never leads to the login bonus view.
        if (homeResultData == null || hasIncompletedRequestId)
        {
            if (UserManager.Instance.User.tutorialId < Defs.TutorialStepId.Finish)
            {
                // An empty result with a zero-length bonus array gives the rest of the routine
                // something to read and makes isGotoLoginBonus false.
                homeResultData = new HomeOperation.HomeResult();
                homeResultData.bonus = new HomeOperation.LoginBonusModel[0];
            }
            else
            {
                EeafSdkHelper.DAU();

                bool isNeedWait = true;

                AppException ex = null;



                // incompletedRequestId is 0 when nothing is pending. The response is stored in the
                // holder so later activations reuse it.
                WWWHelper.RequestHome(incompletedRequestId)
                    .Subscribe(res =>
                    {
                        isNeedWait = false;
                        homeResult.holdData = res;

                        homeResultData = res;

                        // Each deck id listed as rescued is marked RescueDone on the user's deck.
                        homeResultData.rescuedDecks.Foreach(deckId =>
                        {
                            UserManager.Instance.User.GetDeck(deckId).Rescue = RescueType.RescueDone;
                        });

                        UserManager.Instance.SetAchievements(res.achievements);
                    },
                    baseEx =>
                    {
                        isNeedWait = false;
                        ex = AppException.Get(baseEx);
                    });

                while (isNeedWait)
                {
                    yield return null;
                }

                // A failed home request reboots the game instead of showing a partial screen.
                if (ex != null)
                {
                    GameRuleManager.Instance.Reboot();
                    yield break;
                }
            }

            isGotoLoginBonus = (homeResultData.bonus.Length > 0);

            // The friend count sums both values; for example, 2 requests and 1 rescue give 3.
            SubInstanceOf<MenuSceneController, MenuManager>.Instance.FriendCount = homeResultData.frequest + homeResultData.frescue;


            // Refreshes the global tab so the new friend count shows.
            Util.Invoke(SubInstanceOf<MenuSceneController, MenuManager>.Instance.UpdateGlobalTab);

            UserManager.Instance.User.stamina = homeResultData.stamina;
            UserManager.Instance.User.staminaUpdateAt = homeResultData.staminaUpdateAt;

            GameRuleManager.Instance.IsNeedEmblemNotice = homeResultData.isNeedEmblemNotice.ToBool();

            UserManager.Instance.User.unreadEmblemCount = homeResultData.receivedEmblemCount;
            // A returned player emblem is loaded into the user's emblems and made the current
            // emblem.
            if (homeResultData.playerEmblem != null)
            {
                UserManager.Instance.User.LoadEmblems(new PlayerEmblemBaseModel[] { homeResultData.playerEmblem });
                UserManager.Instance.User.emblemId = homeResultData.playerEmblem.emblemId;
            }

            UserManager.Instance.User.unreadActmissionCount = homeResultData.unreadActmissionCount;
            // A dialog sent by the server is stored and offered once, after the login bonus check
            // below.
            if (homeResultData.actmissionDialog != null)
            {
                GameRuleManager.Instance.ActmissionDialog = homeResultData.actmissionDialog;
            }
        }

        // The banner shows after the default 0.8 s wait and scale-in, and only then does the
        // rotation coroutine start.
        this.uiHomeBanner.ShowBanner(() => {
            this.StartCoroutine(this.Routine_ShowBanner(()=>{
                this.StartCoroutine(this.Routine_ShowNextBanner());
            }));
        });


        //UI初期化完了

        FadeManager.Instance.Fadein();

        // When present, the pending request's player data replaces the user data before the save
        // below, so the saved display id and level reflect it.
        HomeOperation.HomeResult.IncompletedRequestResult incompletedRequestResult = homeResultData.incompletedRequestResult;
        if (incompletedRequestResult != null && incompletedRequestResult.player != null)
        {
            UserManager.Instance.SetUserData(incompletedRequestResult.player);
        }

        SaveManager.Instance.SaveData.userDisplayId = UserManager.Instance.DisplayId;
        SaveManager.Instance.SaveData.userLv = UserManager.Instance.GetLevel();
        SaveManager.Instance.Save();

        // The text dialog is awaited, then the pending request is marked finished and the result
        // is cleared from the home result, so a later activation does not process it again.
        if (incompletedRequestResult != null)
        {
            if (!string.IsNullOrEmpty(incompletedRequestResult.text))
            {
                yield return DialogManager.Instance.Routine_ShowCommonDialog(string.Empty, incompletedRequestResult.text);
            }
            SaveManager.Instance.FinishRequest();
            homeResultData.incompletedRequestResult = null;
        }


        /// Footerの各Jumpの数を設定

        this.messageCountJump.Setup(homeResultData.message);

        // Only when actmission is enabled, matching the button handling in Init.
        if (SettingManager.Instance.Settings.root_IsEnableActmission)
        {
            this.actmissionCountJumpPrefab.GetComponentFromChild<UICountJumpController>().Setup(UserManager.Instance.User.unreadActmissionCount);
        }

        SubInstanceOf<MenuSceneController, MenuManager>.Instance.HomeCount = homeResultData.message;

        SubInstanceOf<MenuSceneController, MenuManager>.Instance.UnitCount = UserManager.Instance.User.GetStockUnitList().Count;

        SubInstanceOf<MenuSceneController, MenuManager>.Instance.UnreadEmblemCount = UserManager.Instance.User.CountUnreadEmblems();

        // For example, a saved homeInfoVer of 3 and a server value of 4 shows "!". TriggerInfo
        // saves the server version so the badge is not raised again for it.
        if (SaveManager.Instance.SaveData.homeInfoVer < homeResultData.homeInfoVer)
        {
            this.infoJump.Setup("!");
        }
        else
        {
            this.infoJump.IsActive = false;
        }

        // Called again so the tab picks up HomeCount, UnitCount and UnreadEmblemCount set just
        // above.
        Util.Invoke(SubInstanceOf<MenuSceneController, MenuManager>.Instance.UpdateGlobalTab);

        ///各ダイアログ処理系

        if (isGotoLoginBonus)
        {
            // A login bonus takes the user to its view and ends the routine, so the dialogs, event
            // banners and back-key handling below are not reached on this activation.
            base.navigation.PushView(MenuFactory.CreateLoginBonusView);

            yield break;
        }

        if (GameRuleManager.Instance.ActmissionDialog != null)
        {
            // The dialog is cleared before showing, so it appears once. A yes opens the actmission
            // list and ends the routine.
            TextDialogDataModel dialog = GameRuleManager.Instance.ActmissionDialog;
            GameRuleManager.Instance.ActmissionDialog = null;

            bool isNeedWait = true;
            bool isYes = false;
            DialogManager.Instance.ShowYesNoDialog(dialog.title, dialog.body, b =>
            {
                isNeedWait = false;
                isYes = b;
            });

            while (isNeedWait)
            {
                yield return null;
            }

            if (isYes)
            {
                base.navigation.PushView(MenuFactory.CreateActmissionListView);
                yield break;
            }
        }

        if (GameRuleManager.Instance.IsNeedEmblemNotice)
        {
            // Cleared before asking, so the notice is shown once. A yes opens the emblem list and
            // ends the routine.
            GameRuleManager.Instance.IsNeedEmblemNotice = false;

            string title = TextHelper.Get(24001);
            string body = TextHelper.Get(24002);

            bool isNeedWait = true;
            bool isYes = false;
            DialogManager.Instance.ShowYesNoDialog(title, body, b =>
            {
                isNeedWait = false;
                isYes = b;
            });

            while (isNeedWait)
            {
                yield return null;
            }

            if (isYes)
            {
                base.navigation.PushView(MenuFactory.CreateEmblemListView);
                yield break;
            }
        }

        //Bannerの取得と表示
        //Eventは空でくる時のほうが多いのでフィルタリング

        uiEventBanner.ShowBanner((bannerData) =>
        {
            // Chosen event banners go through the same link handling as home banners.
            this.TriggerEventBanner(bannerData);
        });

        // Theater stories with trigger 101 play when the sector in triggerPrm1 is playable. Those
        // with trigger 102 play when GetQuestSectorState for it returns 2, the same value the map
        // link requires.
        TheaterStoryTriggerChecker[] checkers =
        {
            new TheaterStoryTriggerChecker(101, (story) =>
        {
            int blockId = story.triggerPrm1;
            return GameRuleManager.Instance.QuestSelect.IsPlayableSector(blockId);
        }),
            new TheaterStoryTriggerChecker(102, (story) =>
        {
            int blockId = story.triggerPrm1;
            return UserManager.Instance.User.GetQuestSectorState(blockId) == 2;
        })
        };

        yield return MasterManager.Instance.CheckAndPlayTheaterStory(checkers);

        // The back key asks whether to quit the app, but only outside the tutorial. The
        // subscription is removed on the first deactivation and also when the game object is
        // destroyed.
        IDisposable disposable = InputManager.Instance.BackKeyUpStream()
            .Where(_ => UserManager.Instance.User.IsInTutorial == false)
            .Subscribe(_ =>
            {
                string title = TextHelper.Get(10021);
                string message = TextHelper.Get(10022);
                DialogManager.Instance.ShowYesNoDialogAsync( title, message, true)
                    .Subscribe(isYes =>
                    {
                        if (isYes)
                        {
                            Application.Quit();
                        }
                    });
            }).AddTo(this.gameObject);

        this.DeactivateStream.First().Subscribe(_ => {
            disposable.Dispose();
        });

        yield break;
    }

    

    /// <summary>
    /// An iterator, so nothing runs until it is enumerated. The step is entered, and after it ends
    /// the gacha view is pushed.
    /// </summary>
    private IEnumerator Routine_TutorialGacha2000()
    {
        GameRuleManager.Instance.tutorialStep = new TutorialStepStory(UserManager.Instance.User.tutorialId, 0.0f, 12000);
        yield return GameRuleManager.Instance.tutorialStep.Enter();

        //チュートリアル中にガチャシーンに移動する
        this.navigation.PushView(MenuFactory.CreateGachaStageView, (baseView) => {
            // The pushed view is set up with one unit, the user's units[1]; then music stops and
            // the screen fades in.
            GachaStageViewController view = (GachaStageViewController)baseView;
            PlayerUnitBaseModel basePlUnit = UserManager.Instance.User.units[1]; //初期ユニットリエナ
            view.Setup(new PlayerUnitBaseModel[] {basePlUnit}, true, 0);
            SoundManager.Instance.StopMusic();
            FadeManager.Instance.Fadein();

        });
    }

    /// <summary>
    /// Not an iterator: the step is created and stored in GameRuleManager as soon as this is
    /// called, and the returned enumerator is the one from Enter.
    /// </summary>
    private IEnumerator Routine_TutorialDeckEdit3000()
    {
        GameRuleManager.Instance.tutorialStep = new TutorialStepStory(UserManager.Instance.User.tutorialId, 0.0f, 13000);
        return GameRuleManager.Instance.tutorialStep.Enter();
    }

    /// <summary>
    /// Waits for a tap on the Unit global tab button, passed with the UI camera. Leaving the view
    /// exits the step on the first DeactivateStream event.
    /// </summary>
    private IEnumerator Routine_TutorialDeckEdit3100()
    {
        GlobalTabButtonController btn = MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.GlobalTab.GetTabButton(GlobalTabController.TabId.Unit);
        GameRuleManager.Instance.tutorialStep = new TutorialStepAnyButtonTap(UserManager.Instance.User.tutorialId, 0.0f, MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.UICamera.GetComponent<Camera>(), btn.gameObject);
        this.DeactivateStream.First().Subscribe(_ =>
        {
            GameRuleManager.Instance.ExitTutorialStep();
        });
        return GameRuleManager.Instance.tutorialStep.Enter();
    }

    private IEnumerator Routine_TutorialQuest4000()
    {
        GameRuleManager.Instance.tutorialStep = new TutorialStepStory(UserManager.Instance.User.tutorialId, 0.0f, 14000);
        return GameRuleManager.Instance.tutorialStep.Enter();
    }

    /// <summary>
    /// Waits for a tap on the dungeon button, passed with the view camera rather than the UI camera
    /// used for global tab buttons. Leaving the view exits the step.
    /// </summary>
    private IEnumerator Routine_TutorialQuest4100()
    {
        GameObject btn = this.dungeonButtonObj;
        GameRuleManager.Instance.tutorialStep = new TutorialStepAnyButtonTap(UserManager.Instance.User.tutorialId, 0.0f, MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ViewCamera.GetComponent<Camera>(), btn.gameObject);
        this.DeactivateStream.First().Subscribe(_ =>
        {
            GameRuleManager.Instance.ExitTutorialStep();
        });
        return GameRuleManager.Instance.tutorialStep.Enter();
    }

    private IEnumerator Routine_TutorialGacha6000()
    {
        GameRuleManager.Instance.tutorialStep = new TutorialStepStory(UserManager.Instance.User.tutorialId, 0.0f, 16000);
        return GameRuleManager.Instance.tutorialStep.Enter();
    }

    private IEnumerator Routine_TutorialGacha6100()
    {
        GameRuleManager.Instance.tutorialStep = new TutorialStepStory(UserManager.Instance.User.tutorialId, 0.0f, 16100);
        return GameRuleManager.Instance.tutorialStep.Enter();
    }

    private IEnumerator Routine_TutorialGacha6110()
    {
        // Unlike the story and tap steps, this step is built from the tutorialId alone.
        GameRuleManager.Instance.tutorialStep = new TutorialStepGetGem(UserManager.Instance.User.tutorialId);
        return GameRuleManager.Instance.tutorialStep.Enter();
    }

    private IEnumerator Routine_TutorialGacha6120()
    {
        // Waits for a tap on the Gacha global tab button; leaving the view exits the step.
        GlobalTabButtonController btn = MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.GlobalTab.GetTabButton(GlobalTabController.TabId.Gacha);
        GameRuleManager.Instance.tutorialStep = new TutorialStepAnyButtonTap(UserManager.Instance.User.tutorialId, 0.0f, MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.UICamera.GetComponent<Camera>(), btn.gameObject);
        this.DeactivateStream.First().Subscribe(_ =>
        {
            GameRuleManager.Instance.ExitTutorialStep();
        });
        return GameRuleManager.Instance.tutorialStep.Enter();
    }

    private IEnumerator Routine_TutorialHome7000()
    {
        GameRuleManager.Instance.tutorialStep = new TutorialStepStory(UserManager.Instance.User.tutorialId, 0.0f, 17000);
        return GameRuleManager.Instance.tutorialStep.Enter();
    }

    /// <summary>
    /// The background is switched out at once. The animations are disposed and the banner hidden
    /// only after the base deactivation finishes, just before whenFinished runs.
    /// </summary>
    public override void OnDeactivated(Action whenFinished)
    {
        MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.MenuBgInOut.Set(false);

        base.OnDeactivated(() =>
        {
            this.animationCancel.Dispose();
            this.uiHomeBanner.HideBanner();

            Util.Invoke(whenFinished);
        });
    }

    ///////コールバック群↓

    private void TriggerGame(GameObject a, Action whenShortcut=null)
    {
        // In the tutorial, the box and restart checks are skipped and quest select opens directly.
        if (UserManager.Instance.User.IsInTutorial)
        {
            MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.GlobalTab.ClearActiveTab();
            this.navigation.PushView(MenuFactory.CreateQuestSelectView);
            return;
        }

        // Each gate either passes a value on or returns an observable that emits nothing. An empty
        // result ends the chain without reaching the Do step, so no navigation happens.
        Observable.Return(Unit.Default)
            .SelectMany(_ =>
            {
                // When the unit count has reached the unit box size, a dialog is shown and no
                // value passes on, so nothing opens.
                if (UserHelper.GetUnitCount() >= UserHelper.GetUnitBox())
                {
                    return DialogManager.Instance.ShowCommonDialogAsync(
                        TextHelper.Get(18033),
                        TextHelper.Get(18034)).SelectMany(__ => Observable.Empty<Unit>());
                }

                return Observable.Return(Unit.Default);
            })
            .SelectMany(_ =>
            {
                // クエスト進行中チェック(クエスト進行中だったら再開する)
                UnitDeckModel restartableDeck = UserManager.Instance.User.FindRestartableDeck();

                // A restartable quest is offered first. Yes selects its deck, sets the restart
                // route and opens the quest start view, ending the chain; no continues to the
                // normal navigation.
                if (restartableDeck != null)
                {
                    string title = "再開確認";
                    string message = "進行中のクエストがあります。\n再開しますか？";
                    return DialogManager.Instance.ShowYesNoDialogAsync(title, message).SelectMany(isYes =>
                    {
                        if (isYes)
                        {
                            // Yes
                            UserManager.Instance.User.activeDeckId = restartableDeck.deckId;
                            GameRuleManager.Instance.QuestSelect.Clear();
                            GameRuleManager.Instance.QuestSelect.questStartRoute = QuestStartRoute.Restart;
                            MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.GlobalTab.ClearActiveTab();
                            this.navigation.PushView(MenuFactory.CreateQuestStartView);
                            return Observable.Empty<Unit>();
                        }
                        return Observable.Return(Unit.Default);
                    });
                }

                return Observable.Return(Unit.Default);
            })
            .Do(_ =>
            {
            
                MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.GlobalTab.ClearActiveTab();

                // whenShortcut replaces the default quest select push, so shortcuts reach their
                // own view after the same checks.
                if (whenShortcut != null)
                {
                    whenShortcut();
                }
                else
                {
                    this.navigation.PushView(MenuFactory.CreateQuestSelectView);
                }
            })
            .Subscribe(_ => { }, () => { });
    }

    /// <summary>
    /// Uses the banner currently shown, so it relies on ShowBanner having set bannerModel; taps
    /// stay disabled until then.
    /// </summary>
    private void TriggerBanner()
    {
        string link = this.uiHomeBanner.bannerModel.bannerLink;
        int param = this.uiHomeBanner.bannerModel.bannerParam;

        this.JumpByBannerParam(link,param);
    }

    /// <summary>
    /// Takes the banner model directly, for the shortcut dialog's banner, which is picked
    /// separately.
    /// </summary>
    private void TriggerBannerSetModel(HomeOperation.HomeBannerModel bannerModel)
    {
        string link = bannerModel.bannerLink;
        int param = bannerModel.bannerParam;

        this.JumpByBannerParam(link, param);
    }


    private void TriggerEventBanner(HomeOperation.EventBannerModel bannerData)
    {
        string link = bannerData.bannerLink;
        int param = bannerData.bannerParam;

        this.JumpByBannerParam(link, param);

    }

    /// <summary>
    /// Maps a link name to a view. param goes to GachaTrigger for gacha, to selectQuest for quest
    /// links and to selectEventDetail for eventDetail. questType is set to 1, 2, 3 or 4 for normal,
    /// event, map and tech, the same values the shortcut actions use.
    /// </summary>
    private void JumpByBannerParam(string link,int param)
    {
        switch (link)
        {
            case "gacha":
                MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.GlobalTab.GachaTrigger(param);
                break;

            case "normal":
                {
                    // A full unit box stops the jump with a dialog; the tech link has no such
                    // check.
                    if (UserHelper.GetUnitCount() >= UserHelper.GetUnitBox())
                    {
                        DialogManager.Instance.ShowCommonDialog(TextHelper.Get(18033), TextHelper.Get(18034), () => { });
                        return;
                    }

                    QuestSelectSceneModel model = GameRuleManager.Instance.QuestSelect;
                    model.Clear();
                    model.questList = QuestSelectSceneModel.CreateNormalQuest();
                    model.questType = 1;

                    // param 0 opens the list. Otherwise the quest is selected; if that gives no
                    // active quest the list opens too, else the quest's first sector is selected
                    // and the detail view opens.
                    if (param == 0) //パラメータ不正ならクエスト一覧へ
                    {

                        this.navigation.PushView(MenuFactory.CreateQuestSelectNormalView);
                    }
                    else
                    {
                        GameRuleManager.Instance.QuestSelect.selectQuest = param;
                        if (GameRuleManager.Instance.QuestSelect.activeQuest == null)
                        {
                            this.navigation.PushView(MenuFactory.CreateQuestSelectNormalView);
                        }
                        else
                        {
                            GameRuleManager.Instance.QuestSelect.selectSector = GameRuleManager.Instance.QuestSelect.activeQuest.sectors[0]; //とりあえずSector[0]でいいんだ（本来はExtPlayerBlockModelなどからプレイ済Sectorなどを考察する
                            this.navigation.PushView(MenuFactory.CreateQuestDetailNormalView);
                        }
                    }
                }
                break;

            case "event":
                {
                    if (UserHelper.GetUnitCount() >= UserHelper.GetUnitBox())
                    {
                        DialogManager.Instance.ShowCommonDialog(TextHelper.Get(18033), TextHelper.Get(18034), () => { });
                        return;
                    }

                    QuestSelectSceneModel model = GameRuleManager.Instance.QuestSelect;
                    model.Clear();
                    model.questList = QuestSelectSceneModel.CreateEventQuest();
                    model.questType = 2;

                        if (param == 0) //パラメータ不正ならクエスト一覧へ 
                    {

                        this.navigation.PushView(MenuFactory.CreateQuestSelectEventView);
                    }
                    else
                    {
                        GameRuleManager.Instance.QuestSelect.selectQuest = param;
                        if (GameRuleManager.Instance.QuestSelect.activeQuest == null)
                        {
                            this.navigation.PushView(MenuFactory.CreateQuestSelectEventView);
                        }
                        else
                        {
                            GameRuleManager.Instance.QuestSelect.selectSector = GameRuleManager.Instance.QuestSelect.activeQuest.sectors[0]; //とりあえずSector[0]でいいんだ（本来はExtPlayerBlockModelなどからプレイ済Sectorなどを考察する
                            this.navigation.PushView(MenuFactory.CreateQuestDetailEventView);
                        }
                    }
                }
                break;

            // The map opens only when the sector named by root_QuestMapOpenTrigger has state 2.
            // That check comes before the unit box check.
            case "map":
                {
                    //マップ開放トリガークエスト未クリアの場合ゲートは開かない
                    if (UserManager.Instance.User.GetQuestSectorState(SettingManager.Instance.Settings.root_QuestMapOpenTrigger) != 2)
                    {
                        DialogManager.Instance.ShowCommonDialog(TextHelper.Get(14018), TextHelper.Get(14019), () => { });
                        return;
                    }

                    if (UserHelper.GetUnitCount() >= UserHelper.GetUnitBox())
                    {
                        DialogManager.Instance.ShowCommonDialog(TextHelper.Get(18033), TextHelper.Get(18034), () => { });
                        return;
                    }
                    QuestSelectSceneModel model = GameRuleManager.Instance.QuestSelect;
                    model.Clear();
                    model.questType = 3;
                    this.navigation.PushView(MenuFactory.CreateMapRootView);
                }
                break;

            case "shop":
                {
                    this.navigation.PushView(MenuFactory.CreateShopView);
                    
                }
                break;

            case "tech":
                {

                    QuestSelectSceneModel model = GameRuleManager.Instance.QuestSelect;
                    model.Clear();
                    model.questList = QuestSelectSceneModel.CreateTechQuest();
                    model.questType = 4;

                        if (param == 0) //パラメータ不正ならクエスト一覧へ
                    {

                        this.navigation.PushView(MenuFactory.CreateQuestSelectTechView);
                    }
                    else
                    {
                        GameRuleManager.Instance.QuestSelect.selectQuest = param;
                        if (GameRuleManager.Instance.QuestSelect.activeQuest == null)
                        {
                            this.navigation.PushView(MenuFactory.CreateQuestSelectTechView);
                        }
                        else
                        {
                            GameRuleManager.Instance.QuestSelect.selectSector = GameRuleManager.Instance.QuestSelect.activeQuest.sectors[0];
                            this.navigation.PushView(MenuFactory.CreateQuestDetailTechView);
                        }
                    }
                }
                break;

            case "eventDetail":
                {
                    if (param == 0) //パラメータ不正ならクエスト一覧へ
                    {

                        this.navigation.PushView(MenuFactory.CreateEventListView);
                    }
                    else
                    {
                        GameRuleManager.Instance.QuestSelect.selectEventDetail = param;
                        this.navigation.PushView(MenuFactory.CreateEventDetailView);
                    }
                }
                break;

            default:
                {
                    // Any other link containing "http" anywhere is opened with
                    // Application.OpenURL; a link that matches nothing does nothing.
                    if (link.IndexOf("http") != -1)
                    {
                        Application.OpenURL(link);
                    }
                }
                break;
        }
    }

    private void TriggerMessage()
    {
        this.navigation.PushView(MenuFactory.CreateHomeMessageView);
    }

    /// <summary>
    /// The badge clears when the info dialog closes. The saved homeInfoVer is updated right away
    /// from the cached home result, which must be loaded by then.
    /// </summary>
    private void TriggerInfo()
    {
        DialogManager.Instance.ShowInfoDialog(() =>
        {
            this.infoJump.IsActive = false;

        });

        SaveManager.Instance.SaveData.homeInfoVer = SubInstanceOf<MenuSceneController, MenuManager>.Instance.homeResult.holdData.homeInfoVer;
        SaveManager.Instance.Save();
    }

    private void TriggerActmission()
    {
        this.navigation.PushView(MenuFactory.CreateActmissionListView);
    }

    /// <summary>
    /// The shortcut dialog gets a random home banner, picked separately from the one rotating on
    /// the home screen. With no banners it opens without one.
    /// </summary>
    private void TriggerShortcut()
    {
        HomeShortcutDialogController dialog = DialogManager.Instance.ShowHomeShortcutDialog();

        this.CreateShortcut(dialog);

        //バナー設定
        HomeOperation.HomeBannerModel[] banners = SubInstanceOf<MenuSceneController, MenuManager>.Instance.HomeResult.banners;
        if (banners == null || banners.Length == 0) { return; }
        int idx = RandomWrapper.DefaultInstance.GetRandomIndex(CollectionHelper.ToList(banners));
        HomeOperation.HomeBannerModel bannerModel = banners[idx];

        dialog.SetBanner(bannerModel, () =>
        {
            this.TriggerBannerSetModel(bannerModel);
        });


    }

    /// <summary>
    /// Dungeon and map shortcuts go through TriggerGame, so the box-full and restart checks apply
    /// before their own navigation. The other shortcuts push their view or open a dialog directly.
    /// </summary>
    private void CreateShortcut(HomeShortcutDialogController ctrl)
    {
        ctrl.AddShortcutAction("ショップ", () =>
        {
            Navigation.PushView(MenuFactory.CreateShopView);
        });

        ctrl.AddShortcutAction("イベント", () =>
        {
            Navigation.PushView(MenuFactory.CreateEventListView);
        });

        ctrl.AddShortcutAction("ランキング", () =>
        {
            Navigation.PushView(MenuFactory.CreateCommonListView<RankingTopViewController>);
        });

        ctrl.AddShortcutAction("称号", () =>
        {
            Navigation.PushView(MenuFactory.CreateEmblemListView);
        });

        ctrl.AddShortcutAction("アイテム", () =>
        {
            Navigation.PushView(MenuFactory.CreateAllUserItemBoxView);
        });

        ctrl.AddShortcutAction("イベント\nダンジョン", () =>
        {
            this.TriggerGame(ctrl.gameObject,() =>
            {
                // Clears the selection before filling in the event quest list, as
                // JumpByBannerParam does for event links.
                GameRuleManager.Instance.QuestSelect.Clear();
                QuestSelectSceneModel model = GameRuleManager.Instance.QuestSelect;
                model.questList = QuestSelectSceneModel.CreateEventQuest();
                model.questType = 2;
                this.navigation.PushView(MenuFactory.CreateQuestSelectEventView);
            });
        });

        ctrl.AddShortcutAction("テクニカル\nダンジョン", () =>
        {
            this.TriggerGame(ctrl.gameObject, () =>
            {
                GameRuleManager.Instance.QuestSelect.Clear();
                QuestSelectSceneModel model = GameRuleManager.Instance.QuestSelect;
                model.questList = QuestSelectSceneModel.CreateTechQuest();
                model.questType = 4;
                this.navigation.PushView(MenuFactory.CreateQuestSelectTechView);
            });
        });

        ctrl.AddShortcutAction("迷宮の地図", () =>
        {
            this.TriggerGame(ctrl.gameObject, () =>
            {
                GameRuleManager.Instance.QuestSelect.Clear();
                QuestSelectSceneModel model = GameRuleManager.Instance.QuestSelect;
                model.questType = 3;
                this.navigation.PushView(MenuFactory.CreateMapRootView);
            });
        });

        ctrl.AddShortcutAction("編成", () =>
        {
            Navigation.PushView(MenuFactory.CreateUnitDeckView);
        });

        ctrl.AddShortcutAction("強化", () =>
        {
            Navigation.PushView(MenuFactory.CreateUnitCompoundView);
        });

        ctrl.AddShortcutAction("売却", () =>
        {
            Navigation.PushView(MenuFactory.CreateSellView);
        });

        ctrl.AddShortcutAction("オプション", () =>
        {
            DialogManager.Instance.ShowOptionDialog(() => {  });
        });
    }

    /// <summary>
    /// Returns the drawing callback for the home debug page; it draws nothing while input is
    /// disabled.
    /// </summary>
    private Action DrawDebugMenu_Home()
    {
        return () =>
        {
            if (InputManager.Instance.IsInputEnable == false) { return; }

            if (GUILayout.Button("EmblemNotice: " + GameRuleManager.Instance.IsNeedEmblemNotice))
            {
                GameRuleManager.Instance.IsNeedEmblemNotice = !GameRuleManager.Instance.IsNeedEmblemNotice;

            }

            // Clears the cached home result holder, so the next activation sends the home request
            // again if holdData is then null.
            if (GUILayout.Button("homeResult.clear"))
            {
                SubInstanceOf<MenuSceneController, MenuManager>.Instance.homeResult.clear();
            }

            // Toggles WWWHelper.IsEnableDummyActmissionApi through its reference.
            GUILayoutHelper.BoolChanger("IsEnableDummyActmissionApi", ref WWWHelper.IsEnableDummyActmissionApi);


            if (GUILayout.Button("goto Actmission"))
            {
                this.navigation.PushView(MenuFactory.CreateActmissionListView);
            }
        };
    }
}
