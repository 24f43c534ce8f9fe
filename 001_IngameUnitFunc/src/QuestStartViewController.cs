/*
 * Runs the quest-start screen, where the player picks a deck by swiping, checks the deck and
 * friend unit, and then starts, resumes, skips or retires a quest. Awake wires components and
 * touch handlers. OnActivated reads the current quest selection and user from singletons and sets
 * up the swipe. For the active deck it calls SetupDeckWindow, SetupWaitingWindow and
 * SetupStartButton, and it calls them again after every completed swipe. Each action handler is
 * blocked while isInFlow or isSceneTransition is set; otherwise it sets isInFlow and subscribes to
 * a UniRx stream that validates, shows dialogs, saves progress, calls the server, fades out and
 * changes scene. A CancelException or an empty stream ends a flow early, and Finally clears
 * isInFlow. SetupStartButton chooses what the right button does by storing it in rightButtonFunc.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using LitJson;
using UniRx;

public class QuestStartViewController : MenuViewController
{
  /// <summary>
  /// Main and Sub index both deckWindowObjs and deckWindows: Main shows the deck whose id equals
  /// the user's activeDeckId, and Sub shows any other deck revealed during a swipe.
  /// </summary>
  private const int Main = 0;
  private const int Sub = 1;

  //--------------------------------

  [SerializeField]
  private GameObject startBtnObj;

  [SerializeField]
  private GameObject deckWindowObj;

  [SerializeField]
  private GameObject deckWindowRoot;
  /// <summary>
  /// Always two entries: index 0 is the serialized deckWindowObj and index 1 is a clone created in
  /// Awake.
  /// </summary>
  private GameObject[] deckWindowObjs;
  private QuestSelect.QuestDeckController[] deckWindows;

  [SerializeField]
  private GameObject editButtonObj;
  private tk2dSlicedSprite editButton;

  [SerializeField]
  private GameObject swipeObj;
  private UISwipeController swipe;

  [SerializeField]
  private GameObject mapGrowObj;
  private TextMesh mapGrowLabel;

  [SerializeField]
  private GameObject startFontObj;
  private tk2dSprite startFont;

  [SerializeField]
  private GameObject rightFontObj;
  private tk2dSprite rightFont;

  [SerializeField]
  private GameObject startButtonObj;
  private UIButtonGrayout startButtonGrayout;

  [SerializeField]
  private GameObject leftButtonObj;

  [SerializeField]
  private GameObject rightButtonObj;
  private tk2dSprite rightButton;
  /// <summary>
  /// Disabled whenever rightButtonFunc is null, so the right button cannot be touched while it has
  /// no action.
  /// </summary>
  private BoxCollider rightButtonCillider;

  [SerializeField]
  private GameObject ruleBtnObj;
  private UITouchController ruleBtn;

  [SerializeField]
  private GameObject noteObj;
  private TextMesh noteLabel;

  [SerializeField]
  private GameObject waitingWindowObj;
  private QuestStartWaitingController waitingWindow;

  [SerializeField]
  private GameObject countRemainObj;

  [SerializeField]
  private GameObject countRemainParent;
  private tk2dSprite countRemain;

  [SerializeField]
  private GameObject recommendObj;

  [SerializeField]
  private GameObject recommendParent;
  private TextMesh recommendLabel;

  //--------------------------------

  private int activeDeckOriginal;

  /// <summary>
  /// Built from the quest selection's friend in OnActivated and passed to deck windows, the detail
  /// dialog, pre-start info and the skip estimate; null means no friend unit is shown or added.
  /// </summary>
  private PlayerUnitModel selectedFriendUnit;

  /// <summary>
  /// True while a start, restart, skip or retire stream is running; it blocks the other handlers
  /// and OnBack, and the stream's Finally resets it.
  /// </summary>
  private bool isInFlow;

  /// <summary>
  /// Set once a flow has faded out and begun a scene change; no code here sets it back to false, so
  /// the screen stays locked from then on.
  /// </summary>
  private bool isSceneTransition;

  /// <summary>
  /// Zero unless the debug menu sets it to 1; it is passed unchanged to the start and skip requests
  /// and is never reset afterwards.
  /// </summary>
  private byte debugStart;

  //--------------------------------
  #region Setup

  void Awake() {
    // Two windows are enough because a swipe shows at most the current deck and the one it moves
    // toward.
    deckWindowObjs = new GameObject[2]; 
    deckWindowObjs[0] = deckWindowObj;
    // Starts at 1 because slot 0 already holds the serialized original; every later slot is a
    // clone.
    for (int i = 1; i < deckWindowObjs.Length; i++) {
      deckWindowObjs[i] = CreateDeckWindow();
    }

    deckWindows = new QuestSelect.QuestDeckController[deckWindowObjs.Length];
    for (int i = 0; i < deckWindows.Length; i++) {
      // Each controller sits at the same index as its GameObject, so one Main/Sub index addresses
      // both arrays.
      deckWindows[i] = GameObjectHelper.GetComponent<QuestSelect.QuestDeckController>(deckWindowObjs[i]);
    }

    editButton = GameObjectHelper.GetComponent<tk2dSlicedSprite>(editButtonObj);
    swipe = GameObjectHelper.GetComponent<UISwipeController>(swipeObj);
    // The map-growth label is shown only when isMapGrow equals 1; that same flag makes the start
    // and skip flows charge map_GrowCost gems.
    if (SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.isMapGrow == 1) {
      mapGrowObj.SetActive(true);
    }
    else {
      mapGrowObj.SetActive(false);
    }

    GameObjectHelper.GetComponent<tk2dSprite>(startFontObj, out startFont);
    GameObjectHelper.GetComponent<tk2dSprite>(rightFontObj, out rightFont);
    GameObjectHelper.GetComponent<UIButtonGrayout>(startButtonObj, out startButtonGrayout);
    GameObjectHelper.GetComponent<tk2dSprite>(rightButtonObj, out rightButton);
    GameObjectHelper.GetComponent<BoxCollider>(rightButtonObj, out rightButtonCillider);
    GameObjectHelper.GetComponent<QuestStartWaitingController>(waitingWindowObj, out waitingWindow);
    GameObjectHelper.GetComponent<TextMesh>(noteObj, out noteLabel);
  GameObjectHelper.GetComponent<tk2dSprite>(countRemainObj, out countRemain);

    GameObjectHelper.GetComponent<TextMesh>(mapGrowObj, out mapGrowLabel);
    GameObjectHelper.GetComponent<TextMesh>(recommendObj, out recommendLabel);

    // The right button is bound to TriggerRight rather than to a fixed action, because its action
    // changes with deck state through rightButtonFunc.
    var trigger = GameObjectHelper.GetComponentWithAssert<UITouchController>(startButtonObj);
    trigger.onClick += TriggerStart;

    trigger = GameObjectHelper.GetComponentWithAssert<UITouchController>(leftButtonObj);
    trigger.onClick += TriggerDetail;

    trigger = GameObjectHelper.GetComponentWithAssert<UITouchController>(rightButtonObj);
    trigger.onClick += TriggerRight;

    ruleBtn = GameObjectHelper.GetComponentWithAssert<UITouchController>(ruleBtnObj);
    ruleBtn.onClick += TriggerRule;


    // The skip label starts empty and its box hidden; SetupStartButton fills them later through
    // SetSkipLabelBox.
    skipLabelTm = AnyTextMeshController.GetOrAddComponent(skipLabelObj);
    skipLabelTm.Text = string.Empty;
    skipLabelBoxObj.SetActive(false);

    noteLabel.text = TextHelper.Get(16029);
  }

  /// <summary>
  /// Rebuilds the whole screen for the current active deck every time the view is activated, and
  /// hands whenFinished to the base class only after setup is done.
  /// </summary>
  public override void OnActivated(Action whenFinished) {
    SingletonMonoBehaviour<DebugManager>.Instance.AddPage(
      this.gameObject,
      "Deck",
      IngameProgressManager.DrawDebugMenu_Deck()
    );

    var user = SingletonMonoBehaviour<UserManager>.Instance.User;
    var qselFriend = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.SelectedFriend;
    // selectedFriendUnit is only overwritten when a friend is selected; otherwise it keeps
    // whatever value it had before.
    if (qselFriend != null) {
      selectedFriendUnit = PlayerUnitModel.CreateFromFriend(qselFriend);
    }

    countRemainParent.SetActive(false);
    // The remaining-count badge appears only for a map owned by another player; map_CountRemain is
    // used as an index into FriendMapCountRemain_SpriteNames, so it must lie within that array.
    if (SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.activeMapData != null
      && SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.activeMapData.map.playerId != SingletonMonoBehaviour<UserManager>.Instance.User.id)
    {
      countRemain.SetSprite(Constants.FriendMapCountRemain_SpriteNames[SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.map_CountRemain]);
      countRemainParent.SetActive(true);
    }

    recommendParent.SetActive(false);
    // The recommended level is shown only on a fresh start of a quest with no active map and a set
    // activeQuest; a recommend of zero or less keeps it hidden.
    if (SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.questStartRoute != Types.QuestStartRoute.Restart)
    {
      if(SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.activeMapData == null
      && SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.activeQuest != null)
      {
        int RecommendLevel = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.selectSector.recommend;
        if(RecommendLevel > 0){
          recommendLabel.text = string.Format(TextHelper.Get(16032), RecommendLevel);
          recommendParent.SetActive(true);
        }
      }
    }

    mapGrowLabel.text = TextHelper.Get(16030);
    // Records the deck active on entry so OnDeactivated can compare it with the deck active on
    // exit.
    activeDeckOriginal = user.ActiveDeckId;
    // Swipe items are zero-based and deck ids are one-based, so deck id 3 is item 2; every
    // conversion below adds or subtracts 1.
    swipe.Setup(Constants.DECK_NUM_MAX, user.ActiveDeckId - 1);
    swipe.OnActivate += SwipeActivate;
    swipe.OnDeactivate += SwipeDeactivate;
    swipe.OnUpdate += SwipeUpdate;
    // After a swipe from item before to item after, Main shows the new deck and Sub the old one.
    // activeDeckId is then updated, so SwipeActivate, SwipeUpdate and the start flows all follow
    // the new deck. For example, swiping from item 0 to item 1 makes deck 2 active, with deck 1 in
    // Sub.
    swipe.OnChanged += (before, after) => {
      var changedDeckModel = user.GetDeck(after + 1);
      SetupDeckWindow(Main, changedDeckModel);
      SetupDeckWindow(Sub, user.GetDeck(before + 1));
      SingletonMonoBehaviour<UserManager>.Instance.User.activeDeckId = swipe.ItemIndex + 1;
      swipeView.SetPage(SingletonMonoBehaviour<UserManager>.Instance.User.activeDeckId);
      SetupWaitingWindow(changedDeckModel);
      SetupStartButton(changedDeckModel);
    };

    // Initial fill for the active deck, using the same three setup calls as the swipe handler.
    var deckModel = user.GetDeck(user.ActiveDeckId);
    SetupDeckWindow(Main, deckModel);

    swipeView.SetPage(SingletonMonoBehaviour<UserManager>.Instance.User.activeDeckId);

    SingletonMonoBehaviour<DebugManager>.Instance.AddPageWithSelect(this.gameObject, DrawDebugMenu);
    SetupWaitingWindow(deckModel);
    SetupStartButton(deckModel);

    // When tutorialId equals 4150, a tutorial step points at the start button; the step is exited
    // on the first deactivation only, through DeactivateStream.First.
    if(SingletonMonoBehaviour<UserManager>.Instance.User.tutorialId == 4150)
    {
      SingletonMonoBehaviour<GameRuleManager>.Instance.tutorialStep = new Tutorial.TutorialStepAnyButtonTap(
        SingletonMonoBehaviour<UserManager>.Instance.User.tutorialId, 0.5f,
        MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ViewCamera.GetComponent<Camera>(),
        startBtnObj
      );
      // Enter() returns an enumerator; converting it with ToObservable and subscribing is what
      // actually runs it.
      SingletonMonoBehaviour<GameRuleManager>.Instance.tutorialStep.Enter().ToObservable().Subscribe();

      DeactivateStream.First().Subscribe(_ => {
        SingletonMonoBehaviour<GameRuleManager>.Instance.ExitTutorialStep();
      });
    }
    // The rule button replaces the note only when questType equals 4 and the route is not Restart.
    // TriggerRule reads activeQuest.id, so activeQuest must be set in that case.
    var isTech = (SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.questType == 4
                                   && SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.questStartRoute != Types.QuestStartRoute.Restart);
    ruleBtnObj.SetActive(isTech);
    noteObj.SetActive(!isTech);
    base.OnActivated(whenFinished);
  }

  public override void OnDeactivated(Action whenFinished) {
    swipeView.NowPage = -1;
    int decknum = SingletonMonoBehaviour<UserManager>.Instance.User.ActiveDeckId;
    if(activeDeckOriginal != decknum)
    {
      base.OnDeactivated(whenFinished);
    }
    else
    {
      base.OnDeactivated(whenFinished);
    }
  }

  /// <summary>
  /// The clone shares the original's parent root and waits at local x -1000 until SwipeUpdate
  /// positions it.
  /// </summary>
  private GameObject CreateDeckWindow() {
    GameObject w = GameObjectHelper.Clone(deckWindowObj);
    w.transform.parent = deckWindowRoot.transform;
    w.transform.localPosition = new Vector3(-1000, 0, 0);
    return w;
  }
  #endregion
  //--------------------------------
  #region Triggers

  private void TriggerEdit() {
    // Same guard as every action handler: nothing opens while a flow runs or a scene change has
    // begun.
    if (isInFlow || isSceneTransition) {
      return;
    }

    navigation.PushView(MenuFactory.CreateUnitDeckView, view => {});
  }

  #region Swipe
  /// <summary>
  /// Picks Main if the revealed item is the active deck, otherwise Sub; it then enables that window
  /// and fills it with selectedFriendUnit, which SetupDeckWindow may override from saved progress.
  /// </summary>
  private void SwipeActivate(int index) {
    var deckId = index + 1;
    var i = (deckId == SingletonMonoBehaviour<UserManager>.Instance.User.activeDeckId) ? Main : Sub;
    deckWindowObjs[i].SetActive(true);
    var deckModel = SingletonMonoBehaviour<UserManager>.Instance.User.GetDeck(deckId);
    PlayerUnitModel friendUnit = selectedFriendUnit;
    SetupDeckWindow(i, deckModel, friendUnit);
  }

  private void SwipeDeactivate(int index)
  {
    // Only Sub is hidden when the swipe ends; Main always stays visible.
    deckWindowObjs[Sub].SetActive(false);
  }

  private void SwipeUpdate(int index, float posX) {
    // Uses the same Main/Sub rule as SwipeActivate, so the window being moved is the one that was
    // just filled.
    var i = (SingletonMonoBehaviour<UserManager>.Instance.User.activeDeckId == index + 1) ? Main : Sub;
    TransformHelper.SetLocalPositionX(deckWindows[i].gameObject.transform, posX);
  }

  /// <summary>
  /// For a deck with a quest in progress, the friend and deck come from saved progress rather than
  /// the current selection, so the window shows what the deck actually took into the quest. If the
  /// progress has no friend, none is shown. If no progress is found, the friendUnit passed in is
  /// kept.
  /// </summary>
  private void SetupDeckWindow(int deckWindowIndex, UnitDeckModel deckModel, PlayerUnitModel friendUnit) {
    var deckWindow = deckWindows[deckWindowIndex];

    FixedDeckModel fixedDeck = null;
    if (deckModel.IsPlaying) {
      var progress = SubInstanceOf<GameRuleManager, IngameProgressManager>.Instance.GetByDeckId(deckModel.deckId);
      if (progress != null) {
        QuestList.FriendModel progressFriend = progress.preStartInfo.activeFriend;
        if (progressFriend != null) {
          friendUnit = new PlayerUnitModel(
            progressFriend.id,
            progressFriend.leaderId,
            progressFriend.leaderLevel,
            progressFriend.leaderFusion
          );
        }
        else {
          friendUnit = null;
        }
        if (progress.preStartInfo.questType == 4) {
          fixedDeck = progress.GetFixedDeckForTechquest(); // Technique quest has fixed deck
        }
      }
    }

    if (fixedDeck != null) {
      deckWindow.Setup(fixedDeck);
    } else {
      deckWindow.Setup(deckModel, friendUnit);
    }
  }

  /// <summary>
  /// Convenience overload that always uses selectedFriendUnit as the friend.
  /// </summary>
  private void SetupDeckWindow(int index, UnitDeckModel deckModel) {
    var friendUnit = selectedFriendUnit;
    SetupDeckWindow(index, deckModel, friendUnit);
  }
  #endregion

  /// <summary>
  /// With isGem, the user needs at least stamina_RecoverGem gems or an error dialog is shown;
  /// without isGem, an item count of 14 or less than 1 returns with no dialog. Only after a Yes on
  /// the confirmation is the recovery request sent, and its callback hides the loading overlay and
  /// shows the completion dialog.
  /// </summary>
  private void RecoverStamina(bool isGem) {
    if(isGem){
      if(SingletonMonoBehaviour<UserManager>.Instance.User.gem < SingletonMonoBehaviour<SettingManager>.Instance.Settings.stamina_RecoverGem){
        SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(TextHelper.Get(16021), TextHelper.Get(16022), null);
        return;
      }
    }
    else if(SingletonMonoBehaviour<UserManager>.Instance.User.GetItemCount(14) <= 0)
    {
      return;
    }
    var regenMessage = isGem ? TextHelper.Get(21009)  : TextHelper.Get(21025);
    // The gem warning is formatted with the gem cost, and the item warning with the literal 1.
    var WarningMessage = isGem ?  string.Format(TextHelper.Get(21010), SingletonMonoBehaviour<SettingManager>.Instance.Settings.stamina_RecoverGem) : string.Format(TextHelper.Get(21026),1);
    SingletonMonoBehaviour<DialogManager>.Instance.ShowYesNoDialog(regenMessage, WarningMessage, (isYes) => {
      if (isYes) {
        WWWHelper.RequestRecoverStamina(isGem, () => {
          SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();
          SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(
              TextHelper.Get(16018),
              TextHelper.Get(16020),
              null);
        });
      }
    }, true);
  }
  #region BottomButtons
  /// <summary>
  /// A Restart route resumes saved progress; every other route starts a new quest. Errors from
  /// either stream go to CatchForReboot, and Finally clears isInFlow whether the stream completes,
  /// errors or is cut short.
  /// </summary>
  private void TriggerStart() {
    if (isInFlow || isSceneTransition) {
      return;
    }

    isInFlow = true;
    // The initial Return value is replaced in both branches below.
    IObservable<Unit> flow = Observable.Return(Unit.Default);
    if (SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.questStartRoute == Types.QuestStartRoute.Restart) {
      flow = QuestRestartStream();
    } else {
      flow = QuestStartStream();
    }
    flow.Finally(() => {
      isInFlow = false;
    }).Subscribe(_ => {
    }, SingletonMonoBehaviour<GameRuleManager>.Instance.CatchForReboot);
  }

  /// <summary>
  /// Reached from rightButtonFunc only when SetupStartButton_DefaultRoot found IsEnableQuestSkip
  /// true, or from the debug menu.
  /// </summary>
  private void TriggerSkip()
  {
    if (isInFlow || isSceneTransition) {
      return;
    }

    isInFlow = true;

    IObservable<Unit> flow = SkipStream();

    flow.Finally(() => {
      isInFlow = false;
    }).Subscribe(_ => {
    }, SingletonMonoBehaviour<GameRuleManager>.Instance.CatchForReboot);
  }

  /// <summary>
  /// Order: validation dialogs, then the skip dialog (which also yields itemId), then saving
  /// pre-start info, then the skip request. After a response, local costs are applied, a
  /// skipped-clear result is built, the screen fades and the Result scene starts. Stamina cost and
  /// format type are captured once, when the stream is built.
  /// </summary>
  private IObservable<Unit> SkipStream()
  {
    int sectorStamina = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.selectSector.stamina;
    Types.QuestFormatType questFormatType = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.QuestFormatType;

    IObservable<Unit> flow = UniRxHelper.ReturnUnitDefault()
      .SelectMany(ValidateSkipStream(sectorStamina))
      .SelectMany(SingletonMonoBehaviour<DialogManager>.Instance.ShowQuestSkipDialog())
      .SelectMany(dlgResult => {
        if(dlgResult.isYes == false)
        {
          // Declining ends the flow before anything is saved or sent.
          throw new Exceptions.CancelException();
        }

        int itemId = dlgResult.itemId;
        
        // はじめに開始情報を保存。保存しないと再開はできない。
        SavePreStartInfo(questFormatType, true, itemId);

        IObservable<QuestResult.ResultOperationResult> API_Stream = null;

        // StoryOrEvent uses the quest skip request and marks the sector's local state as 1 first.
        // Any other format, in practice Map since IsEnableQuestSkip allows only these two, uses
        // the map skip request.
        if (questFormatType == Types.QuestFormatType.StoryOrEvent)
        {
          // Reads back the record SavePreStartInfo just stored, so the request carries exactly the
          // saved values, including activeFriend.id, which therefore needs a selected friend.
          var startinfo = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.preStartInfo;
          SingletonMonoBehaviour<UserManager>.Instance.User.SetQuestSectorState(startinfo.sectorId, 1);
          API_Stream = WWWHelper.RequestQuestSkip(
            startinfo.sectorId,
            startinfo.activeFriend.id,
            startinfo.deckId,
            startinfo.rescueTargetPlayerId,
            startinfo.rescueTargetDeckId,
            startinfo.activeFriend,
            itemId,
            debugStart
          );
        }
        else
        {
          var startinfo = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.preStartInfo;

          API_Stream = WWWHelper.RequestMapSkip(
            startinfo.activeFriend.id,
            startinfo.deckId,
            startinfo.mapId,
            startinfo.sectorId,
            SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.isMapGrow,
            startinfo.activeFriend,
            itemId,
            debugStart
            );
        }
        return API_Stream;
      })
      .Do(res =>
      {
        // Map-only costs, identical to QuestStartStream: gems for growth, and for a map with
        // nonzero originalId one play is used up. For example, playCount 1 becomes 0, and the map
        // is removed from user.maps.
        if(questFormatType == Types.QuestFormatType.Map)
        {
          if(SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.isMapGrow == 1)
          {
            SingletonMonoBehaviour<UserManager>.Instance.User.gem -= SingletonMonoBehaviour<SettingManager>.Instance.Settings.map_GrowCost;
          }

          PlayerMapBaseModel map = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.activeMapData.map;
          if (map.originalId != 0)
          {
            if (--map.playCount <= 0)
            {
              SingletonMonoBehaviour<UserManager>.Instance.User.maps.RemoveAll(m => m.map.id == map.id);
            }
          }
        }
        // Stamina is deducted locally only after the server has answered.
        SingletonMonoBehaviour<UserManager>.Instance.ConsumeStamina(sectorStamina);

        // 終了
        var result = new StageResultModel();
        // Stored on GameRuleManager as a cleared and skipped result carrying the API response,
        // before the Result scene is started.
        result.isCleared = true;
        result.isSkiped = true;
        result.apiResult = res;
        SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult = result;
      })
      .SelectMany(SingletonMonoBehaviour<FadeManager>.Instance.FadeoutStream())
      .Do(_ => {
        // Set after the fade so no button or back press can act while the scene changes.
        isSceneTransition = true;
        SubInstanceOf<MenuSceneController, MenuManager>.Instance.homeResult.clear();
        SingletonMonoBehaviour<SceneManager>.Instance.StartScene(Constants.Scene.Result);
      });
    return flow;
  }

  /// <summary>
  /// Offers item-based and gem-based recovery through the two callbacks, which map to
  /// RecoverStamina(false) and RecoverStamina(true); the stream yields the dialog's bool.
  /// </summary>
  private IObservable<bool> ShowStaminaRecoverDialogAsync()
    {
    var title = TextHelper.Get(16018);
    var itemMaster = SingletonMonoBehaviour<MasterManager>.Instance.ItemMasters.getOr(14, null);
    var message = TextHelper.Get(16046);
    return SingletonMonoBehaviour<DialogManager>.Instance.ShowRecoverStaminaDialogAsync(title, message, () => RecoverStamina(false), () => RecoverStamina(true))
	  .Do(isYes => {});
  }

  /// <summary>
  /// Each failing check appends a dialog followed by a throw, so the flow stops with
  /// CancelException once that dialog closes. Example: cost 10 with curStamina 8 shows the recovery
  /// dialog and then cancels even if stamina was recovered, so the player must press again. If both
  /// checks fail, only the stamina dialog appears, because the throw ends the stream first.
  /// </summary>
  private IObservable<Unit> ValidateSkipStream(int sectorStamina)
  {
    IObservable<Unit> stream = UniRxHelper.ReturnUnitDefault();
    // スタミナ確認
    if (sectorStamina > SingletonMonoBehaviour<UserManager>.Instance.User.curStamina) {
      stream = stream
        .SelectMany(ShowStaminaRecoverDialogAsync())
        .Select(_ => Unit.Default)
        .Do(_ => {
          throw new Exceptions.CancelException();
        });
    }

    // 編成が無い
    UserModel user = SingletonMonoBehaviour<UserManager>.Instance.User;
    UnitDeckModel thisDeck = user.GetDeck(SingletonMonoBehaviour<UserManager>.Instance.User.ActiveDeckId);
    // A deck whose unit0 is 0 counts as having no formation.
    if (thisDeck.unit0 == 0)
    {
      stream = stream
        .SelectMany(SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialogAsync(TextHelper.Get(16014), TextHelper.Get(16015)))
        .Do(_ => {
          throw new Exceptions.CancelException();
        });
    }
    return stream;
  }

  /// <summary>
  /// Same two checks as ValidateSkipStream plus a final Yes/No confirmation; No throws
  /// CancelException. Because QuestStartStream calls this inside a SelectMany lambda, the
  /// conditions are read at subscription time.
  /// </summary>
  private IObservable<Unit> ValidateStartStream(int sectorStamina)
  {
    IObservable<Unit> stream = UniRxHelper.ReturnUnitDefault();
      // スタミナ確認
      if (sectorStamina > SingletonMonoBehaviour<UserManager>.Instance.User.curStamina) {
        stream = stream
          .SelectMany(ShowStaminaRecoverDialogAsync())
          .Select(_ => Unit.Default)
          .Do(_ => {
            throw new Exceptions.CancelException();
          });
      }

      // 編成が無い
      UserModel user = SingletonMonoBehaviour<UserManager>.Instance.User;
      UnitDeckModel thisDeck = user.GetDeck(SingletonMonoBehaviour<UserManager>.Instance.User.ActiveDeckId);
      if (thisDeck.unit0 == 0) {
        stream = stream
          .SelectMany(SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialogAsync(TextHelper.Get(16014), TextHelper.Get(16015)))
          .Do(_ => {
            throw new Exceptions.CancelException();
          });
      }

      // 進行するか確認する
      stream = stream
        .SelectMany(SingletonMonoBehaviour<DialogManager>.Instance.ShowYesNoDialogAsync(TextHelper.Get(16012), TextHelper.Get(16013), true))
        .Select(isYes => {
          if (isYes == false) {
            throw new Exceptions.CancelException();
          }
          return Unit.Default;
        });
      return stream;
  }

  /// <summary>
  /// Three stages. First, a missing progress record triggers a reset. Second, the player confirms.
  /// Third, the restart request is sent. After that the screen fades and enters the ingame scene
  /// with the saved progress.
  /// </summary>
  private IObservable<Unit> QuestRestartStream() {
    IObservable<Unit> flow = Observable.Return(Unit.Default)
      .SelectMany(_ => {
        UnitDeckModel activeDeck = SingletonMonoBehaviour<UserManager>.Instance.User.ActiveDeck;
        IngameProgressModel progress = SubInstanceOf<GameRuleManager, IngameProgressManager>.Instance.GetByDeckId(activeDeck.deckId);
        // With no record for the active deck, the player is told and the server progress is reset.
        // The local record is removed and the buttons are rebuilt. IgnoreElements then completes
        // the stream without a value, so the later stages never run.
        if (progress == null) {
          // 再開しようにもデータが残ってない
          string title = "エラー";
          string message = "再開データが壊れています。\n進行状態を初期化します。";
          return SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialogAsync(title, message)
            .SelectMany(__ => WWWHelper.RequestQuestReset(activeDeck.deckId))
            .Select(__ => Unit.Default)
            .Do( __ => {
              SubInstanceOf<GameRuleManager, IngameProgressManager>.Instance.RemoveByDeckId(activeDeck.deckId);
              SetupWaitingWindow(activeDeck);
              SetupStartButton(activeDeck);
            })
            .IgnoreElements();
        }

        return Observable.Return(Unit.Default);
      })
      .SelectMany(_ => {
        string title = "再開確認";
        string message = "クエストを再開しますか？";
        
        return SingletonMonoBehaviour<DialogManager>.Instance.ShowYesNoDialogAsync(title, message, true)
          .SelectMany(isYes => {
            // Answering No completes the flow through an empty stream instead of an exception.
            return isYes ? Observable.Return(Unit.Default) : Observable.Empty<Unit>();
          });
      })
      .SelectMany(_ => {
        UnitDeckModel deck = SingletonMonoBehaviour<UserManager>.Instance.User.ActiveDeck;
        IngameProgressModel progress = SubInstanceOf<GameRuleManager, IngameProgressManager>.Instance.GetByDeckId(deck.deckId);
        PlayerQuestStateModel questState = deck.QuestState;

        // Only when progress.state equals 2 is the restart response kept, through SaveStartBlock.
        var isNeedData = progress.state == 2;

        var startinfo = progress.preStartInfo;

        if (deck.Rescue == Types.RescueType.RescueDone) // 救助復帰後の再開ならクライアント側で救助済にしておく
        {
          // The rescued state is copied into progress and saved before the deck is reset to
          // Normal, so the saved record keeps RescueDone.
          progress.rescueState = (int) deck.Rescue;
          SubInstanceOf<GameRuleManager, IngameProgressManager>.Instance.Save();
          deck.Rescue = Types.RescueType.Normal;
        }

        IObservable<QuestIngameConcepts.StartOperationResult> API_Stream = null;
        // The quest-state kind chooses the request; a state that is none of the three throws,
        // which reaches CatchForReboot.
        if( questState.IsNormalQuest ){ API_Stream = WWWHelper.RequestQuestRestart(startinfo.deckId, isNeedData); }
        else if (questState.IsMapQuest){ API_Stream = WWWHelper.RequestMapRestart(startinfo.deckId, isNeedData); }
        else if (questState.IsTechQuest){ API_Stream = WWWHelper.RequestTechquestRestart(startinfo.deckId, isNeedData); } else throw new Exception("unsupported questState case");

        return API_Stream.Select(r => {
          if (isNeedData) {
            SaveStartBlock(progress, r);
          }
          return Unit.Default;
        });
      })
      .SelectMany(SingletonMonoBehaviour<FadeManager>.Instance.FadeoutStream())
      .Do(_ => {
        // Progress is looked up again for the active deck after the fade, then installed in a
        // freshly cleared StagePrepare before GotoIngame.
        isSceneTransition = true;

        var stagePrepare = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare;
        UnitDeckModel deck = SingletonMonoBehaviour<UserManager>.Instance.User.ActiveDeck;
        IngameProgressModel progress = SubInstanceOf<GameRuleManager, IngameProgressManager>.Instance.GetByDeckId(deck.deckId);

        stagePrepare.Clear();
        stagePrepare.progress = progress;

        SubInstanceOf<MenuSceneController, MenuManager>.Instance.homeResult.clear();
        SingletonMonoBehaviour<GameRuleManager>.Instance.GotoIngame();
      });

    return flow;
  }

  /// <summary>
  /// Without a progress record, the start button is restored as for a free deck and an empty stream
  /// ends the flow. Otherwise StagePrepare is pointed at the progress with isRetire set, and a Yes
  /// leads through a fade to a Result scene built by CreateResultForStartView(false).
  /// </summary>
  private IObservable<Unit> QuestRetireStream() {
    UnitDeckModel deck = SingletonMonoBehaviour<UserManager>.Instance.User.ActiveDeck;
    IngameProgressModel progress = SubInstanceOf<GameRuleManager, IngameProgressManager>.Instance.GetByDeckId(deck.deckId);
    if (progress == null) {
      startButtonGrayout.Grayout(false);
      startFont.SetSprite("infiltrate_icon_05"); // 潜入
      startFontObj.SetActive(true);
      return Observable.Empty<Unit>();
    }

    var stagePrepare = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare;
    stagePrepare.Clear();
    stagePrepare.progress = progress;
    stagePrepare.isRetire = true;

    string title = TextHelper.Get(2030);
    string message = TextHelper.Get(2031);
    IObservable<Unit> flow = SingletonMonoBehaviour<DialogManager>.Instance.ShowYesNoDialogAsync(title, message, true)
      .SelectMany(isYes => {
        if (isYes == false) {
          return Observable.Empty<Unit>();
        }
        return Observable.Return(Unit.Default);
      })
      .SelectMany(SingletonMonoBehaviour<FadeManager>.Instance.FadeoutStream())
      .Do(_ => {
        isSceneTransition = true;
        SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult = IngameSceneController.CreateResultForStartView(false);
        SingletonMonoBehaviour<SceneManager>.Instance.StartScene(Constants.Scene.Result);
      });
    return flow;
  }

  private void SavePreStartInfo(Types.QuestFormatType questFormatType, Boolean isSkip, Int32 skipItemId)
  {
    // Assigning ActiveDeckId back into activeDeckId keeps the field in step with the property
    // before the id is used.
    UserModel user = SingletonMonoBehaviour<UserManager>.Instance.User;
    int deckId = (user.activeDeckId = user.ActiveDeckId);

    UnitDeckModel deck = user.GetDeck(deckId);

    // ownUnits holds the deck's units plus, if present, a copy of the friend unit with its level
    // capped by GetCorrectedFriendUnit.
    List<PlayerUnitBaseModel> ownUnits = new List<PlayerUnitBaseModel>();
    foreach (var eachPlayerUnitModel in user.GetUnitListByDeck(deck))
    {
      ownUnits.Add(eachPlayerUnitModel.ToBaseModel());
    }

    if (selectedFriendUnit != null)
    {
      var correctedFriendUnit = GetCorrectedFriendUnit(selectedFriendUnit, deck);
      ownUnits.Add(correctedFriendUnit.ToBaseModel());
    }

    var progress = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare;
    progress.Clear();
    IngameProgressModel progressModel = SubInstanceOf<GameRuleManager, IngameProgressManager>.Instance.Create(deckId);
    progressModel.SetState(IngameProgressStates.PreStart);
    // activeFriend is the raw selected friend from QuestSelect, not the level-corrected copy added
    // to ownUnits.
    progressModel.preStartInfo.activeFriend = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.SelectedFriend;
    progressModel.preStartInfo.deckId = deckId;

    progressModel.preStartInfo.isSkip = isSkip;
    progressModel.preStartInfo.skipItemId = skipItemId;

    progressModel.preStartInfo.ownUnits = ownUnits;
    progressModel.preStartInfo.questFormatType = questFormatType;
    progressModel.preStartInfo.questType = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.questType;
    // sectorId and mapId are zeroed first, so any format that the switch does not handle keeps 0
    // for both.
    progressModel.preStartInfo.sectorId = 0;
    progressModel.preStartInfo.mapId = 0;

    switch (questFormatType)
    {
      case Types.QuestFormatType.StoryOrEvent:
        progressModel.preStartInfo.sectorId = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.selectSector.id;
        // Rescue target ids are recorded only for StoryOrEvent, and Tech additionally stores its
        // techquest id.
        progressModel.preStartInfo.rescueTargetPlayerId = SubInstanceOf<MenuSceneController,MenuManager>.Instance.RescueFriendId;
        progressModel.preStartInfo.rescueTargetDeckId = SubInstanceOf<MenuSceneController, MenuManager>.Instance.RescueDeck;
        break;
      case Types.QuestFormatType.Map:
        progressModel.preStartInfo.mapId = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.activeMapData.map.id;
        progressModel.preStartInfo.sectorId = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.selectSector.id;
        progressModel.preStartInfo.activeMapData = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.activeMapData;
        break;
      case  Types.QuestFormatType.Tech:
        progressModel.preStartInfo.techQuestId = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.selectSector.GetXquestSectorId().GetTechquestId();
        progressModel.preStartInfo.sectorId = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.selectSector.id;
        break;
    }
    // The record becomes StagePrepare.progress and is persisted before any request, so it already
    // exists while the request is in flight.
    progress.progress = progressModel;
    SubInstanceOf<GameRuleManager, IngameProgressManager>.Instance.Save();
  }

  /// <summary>
  /// Moves progress to the StartBlock state, stores the server's start result as playSector, and
  /// persists it; used by both a new start and a restart that needs data.
  /// </summary>
  private void SaveStartBlock(IngameProgressModel progress, QuestIngameConcepts.StartOperationResult startOperationResult) {
    progress.SetState(IngameProgressStates.StartBlock);

    progress.playSector = startOperationResult;

    SubInstanceOf<GameRuleManager, IngameProgressManager>.Instance.Save();
  }

  /// <summary>
  /// When selectQuest equals 999, validation and the server are bypassed. A story start then loads
  /// its response from the text asset tutorial/tutorial_quest_sector_{sectorId}; for example,
  /// sector 12 reads tutorial/tutorial_quest_sector_12.
  /// </summary>
  private IObservable<Unit> QuestStartStream() {
    int sectorStamina = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.selectSector.stamina;
    Types.QuestFormatType questFormatType = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.QuestFormatType;

    IObservable<Unit> flow = UniRxHelper.ReturnUnitDefault()
      .SelectMany(_ => {
      if(SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.selectQuest == 999)
            return UniRx.Observable.Return(UniRx.Unit.Default);

          return ValidateStartStream(sectorStamina);
      })
      .SelectMany(_ => {
        SavePreStartInfo(questFormatType, false, 0);
        IObservable<QuestIngameConcepts.StartOperationResult> API_Stream = null;
        if (questFormatType == Types.QuestFormatType.StoryOrEvent) {
          var startinfo = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.preStartInfo;

          if(SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.selectQuest == 999)
          {
            TextAsset data = ResourceHelper.LoadTextAsset (string.Format("tutorial/tutorial_quest_sector_{0}", startinfo.sectorId));
            QuestIngameConcepts.StartOperationResult response;
            response = JsonMapper.ToObject<QuestIngameConcepts.StartOperationResult> (data.text);
            // The local response has no quest state of its own, so one is built from the saved
            // sector and deck for QuestState_AddWithAssert below.
            response.playerQuestState = new PlayerQuestStateModel {
              sectorId = startinfo.sectorId,
              deckId = startinfo.deckId,
            };
            API_Stream = Observable.Return(response);
          }
          else
          {
            // As in SkipStream, the sector's local state is set to 1 before the request goes out.
            SingletonMonoBehaviour<UserManager>.Instance.User.SetQuestSectorState(startinfo.sectorId, 1);
            API_Stream = WWWHelper.RequestQuestStart(
              startinfo.sectorId,
              startinfo.activeFriend.id,
              startinfo.deckId,
              startinfo.rescueTargetPlayerId,
              startinfo.rescueTargetDeckId,
              debugStart
            );
          }

        }
        else if (questFormatType == Types.QuestFormatType.Map)
        {
          var startInfo = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.preStartInfo;

          API_Stream = WWWHelper.RequestMapStart(
            startInfo.activeFriend.id,
            startInfo.deckId,
            startInfo.mapId,
            startInfo.sectorId,
            SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.isMapGrow,
            debugStart
          );
        }
        else if (questFormatType == Types.QuestFormatType.Tech)
        {
          var startInfo = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.preStartInfo;

          API_Stream = WWWHelper.RequestTechQuestStart(
            startInfo.deckId,
            startInfo.techQuestId
          );
        }
        return API_Stream;
      })
      .Do(res =>
      {
        // A non-empty textViewMessage in the response shows that text and cancels the flow before
        // any cost is applied.
        if(StringHelper.isNullOrEmpty(res.textViewMessage) == false)
        {
          SingletonMonoBehaviour<DialogManager>.Instance.ShowTextViewerDialog(TextHelper.Get(16038), res.textViewMessage, null, 22, false);
          throw new Exceptions.CancelException();
        }

        if(questFormatType == Types.QuestFormatType.Map)
        {
          if(SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.isMapGrow == 1)
          {
            SingletonMonoBehaviour<UserManager>.Instance.User.gem -= SingletonMonoBehaviour<SettingManager>.Instance.Settings.map_GrowCost;
          }

          PlayerMapBaseModel map = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.activeMapData.map;
          if (map.originalId != 0)
          {
            if (--map.playCount <= 0)
            {
              SingletonMonoBehaviour<UserManager>.Instance.User.maps.RemoveAll(m => m.map.id == map.id);
            }
          }
        }

        if(questFormatType == Types.QuestFormatType.StoryOrEvent)
        {
          // StoryOrEvent starts also lower the play count for the selected quest.
          SingletonMonoBehaviour<UserManager>.Instance.User.ReduceQuestBlockState_PlayCount(SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.selectQuest);
        }
        SingletonMonoBehaviour<UserManager>.Instance.ConsumeStamina(sectorStamina);

        var progress = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress;
        // The response is saved as the start block before the quest state is added and before the
        // fade begins.
        SaveStartBlock(progress, res);

        SingletonMonoBehaviour<UserManager>.Instance.User.QuestState_AddWithAssert(res.playerQuestState);
      })
      .SelectMany(_ => SingletonMonoBehaviour<FadeManager>.Instance.FadeoutStream())
      .Do(_ => {
        isSceneTransition = true;
        SubInstanceOf<MenuSceneController, MenuManager>.Instance.homeResult.clear();
        SingletonMonoBehaviour<GameRuleManager>.Instance.GotoIngame();
      });
    return flow;
  }

  /// <summary>
  /// Integer average, so the result is truncated; for example, levels 10, 11 and 13 give 34 / 3 =
  /// 11. An empty list returns 0 instead of dividing by zero.
  /// </summary>
  private static int CalcAverageLv<E>(IList<E> units) where E : PlayerUnitBaseModel {
    if (units.Count == 0) {
      return 0;
    }

    int sumLv = 0;
    foreach (E u in units) {
      sumLv+= u.level;
    }
    return sumLv / units.Count;
  }

  /// <summary>
  /// 他プレイヤーのユニットは、自身の編成中のユニットのレベルの平均を超えないレベルに補正する
  /// </summary>
  private static int CalcFriendUnitLv<E>(E friendUnit, IList<E> ownUnits) where E : PlayerUnitBaseModel
  {
    // With no own units the friend level is left unchanged; otherwise, for example, a level-50
    // friend with an own average of 11 becomes 11.
    if (ownUnits.IsNullOrEmpty())
    {
      return friendUnit.level;
    }

    int averageLvOwnUnits = CalcAverageLv(ownUnits);
    return Mathf.Min(friendUnit.level, averageLvOwnUnits);
  }

  /// <summary>
  /// Returns a new PlayerUnitModel so selectedFriendUnit keeps its real level; a null friend gives
  /// null.
  /// </summary>
  private static PlayerUnitModel GetCorrectedFriendUnit(PlayerUnitModel beforeFriendUnit, UnitDeckModel deck)
  {
    if (beforeFriendUnit == null)
    {
      return null;
    }
    var ownUnits = SingletonMonoBehaviour<UserManager>.Instance.User.GetUnitListByDeck(deck);

    PlayerUnitModel correctedFriendUnit = new PlayerUnitModel(beforeFriendUnit);
    correctedFriendUnit.level = CalcFriendUnitLv(beforeFriendUnit, ownUnits);
    return correctedFriendUnit;
  }
  /// <summary>
  /// Averages the active deck's units with the capped friend. Since the friend can never exceed the
  /// own average, adding it keeps or lowers that average. For example, 10, 11, 13 and a level-50
  /// friend capped to 11 give 45 / 4 = 11.
  /// </summary>
  private int CalcUnitsAverageLvWithFriend()
  {
    var user = SingletonMonoBehaviour<UserManager>.Instance.User;


    var tmpUnits = new List<PlayerUnitModel>();
    var deck = user.GetDeck(user.activeDeckId);
    tmpUnits.AddRange(user.GetUnitListByDeck(deck));
    if (selectedFriendUnit != null)
    {
      tmpUnits.Add(GetCorrectedFriendUnit(selectedFriendUnit, deck));
    }
    return CalcAverageLv(tmpUnits);
  }
  #endregion

  public override bool OnBack() {
    // Back is refused while a flow runs or after a scene change has begun.
    return !isInFlow && !isSceneTransition;
  }

  private void DrawDebugMenu() {
    // Clears only selectedFriendUnit; the pre-start info still takes activeFriend from
    // QuestSelect.SelectedFriend.
    if (GUILayout.Button("start with no friend")) {
      selectedFriendUnit = null;
      TriggerStart();
    }
    if (GUILayout.Button("start with a same seed level")) {
      debugStart = 1;
      TriggerStart();
    }
    if (GUILayout.Button("skip")) {
      selectedFriendUnit = null;
      TriggerSkip();
    }
  }
  #endregion

  private void TriggerDetail() {
    if (isInFlow || isSceneTransition) {
      return;
    }

    // Shows the deck at the current swipe item with selectedFriendUnit, not the friend stored in
    // saved progress that SetupDeckWindow may show.
    SingletonMonoBehaviour<DialogManager>.Instance.ShowQuestDeckDetailDialog(ctrl => {
        ctrl.Setup(
          SingletonMonoBehaviour<UserManager>.Instance.User.GetDeck(swipe.ItemIndex + 1),
          selectedFriendUnit);
    });
  }

  /// <summary>
  /// Set by the SetupStartButton variants to TriggerRetire, TriggerSkip or null; null makes
  /// TriggerRight do nothing.
  /// </summary>
  private System.Action rightButtonFunc;

  private void TriggerRight() {
    if (rightButtonFunc != null) {
      rightButtonFunc();
    }
  }

  private void TriggerRetire() {
    if (isInFlow || isSceneTransition) {
      return;
    }

    isInFlow = true;
    IObservable<Unit> flow = QuestRetireStream();
    flow.Finally(() => {
      isInFlow = false;
    }).Subscribe(_ => {
    }, SingletonMonoBehaviour<GameRuleManager>.Instance.CatchForReboot);
  }

  private void SetupWaitingWindow(UnitDeckModel deck) {
    // A playing deck maps RescueDone to Rescued, WaitingForRescue to Rescue and anything else to
    // Saved; a deck that is not playing maps to None. The progress passed along may be null.
    if (deck.IsPlaying) {
      if (deck.Rescue == Types.RescueType.RescueDone) {
        waitingWindow.Setup(QuestStartWaitingController.DeckType.Rescued,  deck.QuestState, SubInstanceOf<GameRuleManager, IngameProgressManager>.Instance.GetByDeckId(deck.deckId));
      } else if (deck.Rescue == Types.RescueType.WaitingForRescue) {
        waitingWindow.Setup(QuestStartWaitingController.DeckType.Rescue, deck.QuestState, SubInstanceOf<GameRuleManager, IngameProgressManager>.Instance.GetByDeckId(deck.deckId));
      } else {
        waitingWindow.Setup(QuestStartWaitingController.DeckType.Saved, deck.QuestState, SubInstanceOf<GameRuleManager, IngameProgressManager>.Instance.GetByDeckId(deck.deckId));
      }
    } else {
      waitingWindow.Setup(QuestStartWaitingController.DeckType.None, deck.QuestState, SubInstanceOf<GameRuleManager, IngameProgressManager>.Instance.GetByDeckId(deck.deckId));
    }
  }

  private void SetupStartButton(UnitDeckModel deck) {
    // Only FirstStart and Restart are handled; any other route leaves the buttons as they were.
    switch (SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.questStartRoute) {
      case Types.QuestStartRoute.FirstStart:
        SetupStartButton_DefaultRoot(deck);
        break;
      case Types.QuestStartRoute.Restart:
        SetupStartButton_RestartRoot(deck);
        break;
    }
  }
  private void SetupStartButton_RestartRoot(UnitDeckModel deck) {
    // In the restart route only a playing deck with a Normal or RescueDone rescue state can
    // resume. Every playing deck gets retire on the right button with one of two labels, and a
    // deck that is not playing has both buttons disabled.
    if (deck.IsPlaying) {
      if (deck.Rescue == Types.RescueType.RescueDone || deck.Rescue == Types.RescueType.Normal) {
        // 救助済みなら復帰ボタン（≒普通にスタートボタン）

        startButtonGrayout.Grayout(false);
        startFont.SetSprite("infiltrate_icon_06"); // 再開
        startFontObj.SetActive(true);

        rightButton.SetSprite("infiltrate_icon_07");
        rightButtonCillider.enabled = true;
        rightFont.SetSprite("infiltrate_icon_02"); // 諦める
        rightFontObj.SetActive(true);
        rightButtonFunc = TriggerRetire;
        SetSkipLabelBox(string.Empty);
      }
      else {
        // 救助要請か救助確定待ちの場合は灰色のままでグレーアウト
        startButtonGrayout.Grayout(true);
        startFontObj.SetActive(false);

        rightButton.SetSprite("infiltrate_icon_07");
        rightButtonCillider.enabled = true;
        rightFont.SetSprite("infiltrate_icon_03"); // 中止する
        rightFontObj.SetActive(true);
        rightButtonFunc = TriggerRetire;
        SetSkipLabelBox(string.Empty);
      }
    } else {
      // 別のデッキの進行子だが、進行してないデッキに関してはすべてグレーアウトなので区別してない
      startButtonGrayout.Grayout(true);
      startFontObj.SetActive(false);

      rightFontObj.SetActive(false);
      rightButton.SetSprite("infiltrate_icon_08");
      rightButtonCillider.enabled = false;
      rightButtonFunc = null;
      SetSkipLabelBox(string.Empty);
    }
  }

  private void SetupStartButton_DefaultRoot(UnitDeckModel deck) {
    // In the default route a playing deck cannot be started and can only be retired, with a label
    // chosen by rescue state. A free deck can start, and its right button becomes skip only when
    // IsEnableQuestSkip allows it.
    if (deck.IsPlaying) {
      if (deck.Rescue == Types.RescueType.RescueDone || deck.Rescue == Types.RescueType.Normal) {
        startButtonGrayout.Grayout(true);
        startFontObj.SetActive(false);

        rightButton.SetSprite("infiltrate_icon_07");
        rightButtonCillider.enabled = true;
        rightFont.SetSprite("infiltrate_icon_02"); // 諦める
        rightFontObj.SetActive(true);
        rightButtonFunc = TriggerRetire;
        SetSkipLabelBox(string.Empty);
      }
      else {
        // 救助要請か救助確定待ちの場合は灰色のボタン
        startButtonGrayout.Grayout(true);
        startFontObj.SetActive(false);

        rightButton.SetSprite("infiltrate_icon_07");
        rightButtonCillider.enabled = true;
        rightFont.SetSprite("infiltrate_icon_03"); // 中止する
        rightFontObj.SetActive(true);
        rightButtonFunc = TriggerRetire;
        SetSkipLabelBox(string.Empty);
      }
    } else {
      startButtonGrayout.Grayout(false);
      startFont.SetSprite("infiltrate_icon_05"); // 潜入
      startFontObj.SetActive(true);

      if (IsEnableQuestSkip()) { 
        rightButton.SetSprite("infiltrate_icon_013");
        rightButtonCillider.enabled = true;
        rightFont.SetSprite("infiltrate_icon_017"); // スキップ
        rightFontObj.SetActive(true);
        rightButtonFunc = TriggerSkip;

        // The estimated success percent is formatted into the skip label shown next to the right
        // button.
        int x = GetSelectedSectorSkipSuccessPercent();
        SetSkipLabelBox(string.Format(TextHelper.Get(16037), x));
      } else {
        rightFontObj.SetActive(false);
        rightButton.SetSprite("infiltrate_icon_08");
        rightButtonCillider.enabled = false;
        rightButtonFunc = null;
        SetSkipLabelBox(string.Empty);
      }
    }
  }

  /// <summary>
  /// Set to the active deck id in OnActivated and after each swipe; OnDeactivated sets its NowPage
  /// to -1.
  /// </summary>
  [SerializeField]
  private QuestSelect.QuestDeckSwipeViewController swipeView;

  /// <summary>
  /// Visible only while the skip label has non-empty text.
  /// </summary>
  [SerializeField]
  private GameObject skipLabelBoxObj;

  [SerializeField]
  private GameObject skipLabelObj;
  private AnyTextMeshController skipLabelTm;

  private void SetSkipLabelBox(string text) {
    // Null or empty text hides the box; every non-skip branch passes string.Empty.
    skipLabelBoxObj.SetActive(!string.IsNullOrEmpty(text));
    skipLabelTm.Text = text;
  }

  public int GetSelectedSectorSkipSuccessPercent() {
    // Example: recommended 40 with average 30 gives 3000 / 40 = 75. Average 50 gives 125, which is
    // clamped to 100. A recommended value of 0 returns 0 before the division.
    int recommendedLevel = GetSelectedSectorRecommendLvForSkip();
    if (recommendedLevel == 0) {
      return 0;
    }

    int lvAvg = CalcUnitsAverageLvWithFriend();
    int successRate = Mathf.Clamp(
      lvAvg * 100 / recommendedLevel,
      0, 100);

    return successRate;
  }

  public int GetSelectedSectorRecommendLvForSkip() {
    // The Restart route always reports 0. StoryOrEvent and Map both read recommendForSkip, and any
    // other format reports 0.
    if(SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.questStartRoute == Types.QuestStartRoute.Restart) {
      return 0;
    }
    var sector = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.selectSector;
    switch (SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.QuestFormatType) {
      case Types.QuestFormatType.StoryOrEvent:
        return sector.recommendForSkip;
      case Types.QuestFormatType.Map:
        return sector.recommendForSkip;
    }
    return 0;
  }

  #region QuestSkip
  private bool IsEnableQuestSkip() {
    // Every check must pass: the global skip setting is on, and no rescue friend is set.
    if (SingletonMonoBehaviour<SettingManager>.Instance.Settings.root_IsEnableQuestSkip == false) {
      return false;
    }
    if (SubInstanceOf<MenuSceneController, MenuManager>.Instance.RescueFriendId != 0) {
      return false;
    }

    var formatType = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.QuestFormatType;
    switch (formatType) {
      case Types.QuestFormatType.StoryOrEvent:
        // StoryOrEvent also needs the sector state to equal 2, where a start sets it to 1, an
        // existing sector, and an area questType of 1.
        int sectorId = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.selectSector.id;
        {
          // Status for quest can skip
          var status = SingletonMonoBehaviour<UserManager>.Instance.User.GetQuestSectorState(sectorId);
          if (status != 2) {
            return false;
          }
        }
        var sector = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.GetSector(sectorId);
        if (sector == null) {
          return false;
        }
        if (sector.GetBlock().GetArea().questType != 1) { // マップクエストのスキップは可能だがテクニカルクエストはなし
          return false;
        }
        break;
      case Types.QuestFormatType.Map:
        {
          // Map additionally needs an active map owned by this user, with originalId 0 and
          // mapLevel at mapLevelMax.
          var mapData = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.activeMapData;
          if (mapData == null) {
            return false;
          }
          if (mapData.map.playerId != SingletonMonoBehaviour<UserManager>.Instance.User.id) {
            return false;
          }
          if (mapData.map.originalId != 0) {
            return false;
          }
          if (mapData.map.mapLevel < mapData.map.mapLevelMax) {
            return false;
          }
        }
        break;
      default:
        // Any other format, such as Tech, can never be skipped.
        return false;
    }
    return true;
  }
  #endregion

  private void OnCreateHeader(GameObject menuHeaderObj)
  {
    MenuTitleCotroller menuTitle = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
    // Puts the title sprite in the header and routes the header's back control to
    // TriggerBackQuestStart.
    menuTitle.Setup("infiltrate_icon_01", TriggerBackQuestStart, -10f); // クエスト
  }

    private void TriggerBackQuestStart()
    {
      // A first start goes back normally; any other route, such as Restart, leaves through the
      // home tab instead.
      if (SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.questStartRoute == Types.QuestStartRoute.FirstStart) {
        TriggerBack();
        return;
      } else {
        // ホームボタン
        MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.GlobalTab.HomeTriggerNoSe();
        return;
      }
    }

        // ルールボタンを押した時に、
    public void TriggerRule()
    {
      // activeQuest.id is used directly as the key into TechquestScheduleMasters, and the matching
      // rule title and body are shown in a text viewer.
      var selsector = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.activeQuest;
      var model = SingletonMonoBehaviour<MasterManager>.Instance.TechquestScheduleMasters[selsector.id];

      SingletonMonoBehaviour<DialogManager>.Instance.ShowTextViewerDialog(model.ruleTitle, model.ruleBody, null, 22, false);
    }

}
