/*
 * Runs the deck-editing screen. Players drag owned combat units from a scrolling list into the
 * slots of the active deck, swipe between decks, and then either register or discard their
 * changes. Every deck is edited as a copy in editingDecks, and originalDecks keeps an untouched
 * snapshot, so reset and the modified check can compare the two; user.unitDecks changes only when
 * TriggerRegist assigns the editing array. Drags from list icons and from the main deck window
 * both go through OnDragStart and OnDragFinished. Drops end in OnDeckDrop when released on a slot,
 * or in OnRemoveDrop when released over the list.
 */
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using System;
using System.Linq;


public class UnitDeckViewController : MenuViewController 
{
  /// <summary>
  /// Sorting order given to every list icon when CreateUnitIcon builds it.
  /// </summary>
  const int LIST_UNIT_SORTING_ORDER = 2;
  /// <summary>
  /// Indices into deckWindows and deckWindowObjs: Main always shows the active deck, and Sub shows
  /// the neighbouring deck while a swipe is in progress.
  /// </summary>
  const int Main = 0;
  const int Sub = 1;

  [SerializeField] GameObject itemListObj;
  ItemListController itemList;
  UIDroppableController removeDrop;

  // 자유롭게 덱 캐릭터들을 까 둔 상태. 편집을 취소할 수 있도록 에디팅 덱을 따로 관리해야한다.
  UnitDeckModel[] originalDecks = new UnitDeckModel[Constants.DECK_NUM_MAX];
  /// <summary>
  /// Indexed by deckId - 1. TriggerReset replaces its entries with fresh copies of originalDecks.
  /// </summary>
  UnitDeckModel[] editingDecks = new UnitDeckModel[Constants.DECK_NUM_MAX];

  [SerializeField] GameObject deckWindowObj;
  [SerializeField] GameObject deckWindowRoot;
  /// <summary>
  /// Entry 0 is the serialized window; Awake fills the rest with clones.
  /// </summary>
  GameObject[] deckWindowObjs;
  UnitPartyWindowController[] deckWindows;
  /// <summary>
  /// Slot with the cursor in the main window; -1 means none is selected.
  /// </summary>
  int selectedSlotIndex = -1;

  // 스와이프
  [SerializeField] GameObject deckSwipeObj;
  UISwipeController deckSwipe;

  // 버튼들
  [SerializeField] GameObject exitButtonObj;
  [SerializeField] GameObject resetButtonObj;
  [SerializeField] GameObject registButtonObj;

  /// <summary>
  /// Unit whose list icon is enlarged and carries the cursor; every icon compares its own unit id
  /// with this value each frame.
  /// </summary>
  long selectedUid = Constants.INVALID_UNIT_UID;
  [SerializeField] GameObject detailRoot;
  UIOnOffController detailOnOff;

  // 화살표
  [SerializeField] GameObject deckArrowLeftObj;
  [SerializeField] GameObject deckArrowRightObj;

  // 마스크
  [SerializeField] GameObject selectingMaskObj;
  UIOnOffController selectingMaskOnOff;

  UnitStatusController unitStatus;
  SortButtonController sortButton;

  /// <summary>
  /// sortIndex indexes this array, and the same array goes to the sort dialog, so the index the
  /// dialog returns maps straight back to a sort type.
  /// </summary>
  static readonly Types.SortType[] sortTypes = new Types.SortType[]
  {
    Types.SortType.Uid,
    Types.SortType.Seq,
    Types.SortType.Level,
    Types.SortType.Elem,
    Types.SortType.Rank,
    Types.SortType.Star,
    Types.SortType.Hp,
    Types.SortType.Ap,
    Types.SortType.Atk,
    Types.SortType.Def,
  };

  List<PlayerUnitModel> unitList;
  int originalActiveDeckId;
  int sortIndex = 0;
  float defaultVisibleAreaLength = 0f;
  /// <summary>
  /// Filled by the item list's bind callback, so it holds only icons that have been bound at least
  /// once, keyed by unit id.
  /// </summary>
  IDictionary<long, DraggableUnitIconController> draggableUnitIcons;
  UIMenuCountController ownedCount;
  /// <summary>
  /// Set by the tutorial routine; it limits drops to slot 1 and makes register go straight home
  /// without uploading.
  /// </summary>
  bool isTutorialMode = false;
  /// <summary>
  /// Blocks a second retire flow while one is running; the stream's Finally clears it.
  /// </summary>
  bool isInFlow = false;


  /// <summary>
  /// Finds the components and makes one extra deck window. It also registers the list area as a
  /// drop target, so releasing a deck icon over the list removes that unit. Only the main window
  /// gets drag handlers.
  /// </summary>
  void Awake()
  {
    draggableUnitIcons = new SortedDictionary<long, DraggableUnitIconController>();
    itemList = itemListObj.GetComponent<ItemListController>();
    defaultVisibleAreaLength = itemList.VisibleAreaLength;
    removeDrop = itemListObj.GetComponent<UIDroppableController>();
    // The drop target is set up with the menu view camera taken from the menu UI manager.
    removeDrop.Setup(((Component)MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ViewCamera).GetComponent<Camera>());
    removeDrop.OnDrop += OnRemoveDrop;

    deckSwipe = deckSwipeObj.GetComponent<UISwipeController>();

    deckWindowObjs = new GameObject[2] {
      deckWindowObj,
      null,
    };

    // Starts at 1 because entry 0 is the serialized window; with a length of 2, exactly one clone
    // is made.
    for (int i=1; i<deckWindowObjs.Length; ++i) {
      deckWindowObjs[i] = CreateDeckWindow();
    }

    deckWindows = new UnitPartyWindowController[deckWindowObjs.Length];
    for (int i=0; i<deckWindows.Length; ++i) {
      deckWindows[i] = deckWindowObjs[i].GetComponent<UnitPartyWindowController>();
    }
    // Only the Main window handles drops and drags; the Sub window only displays a deck during a
    // swipe.
    deckWindows[0].OnDrop += OnDeckDrop;
    deckWindows[0].OnDragStart += (ui_drag) => {
      OnDragStart(ui_drag);
      // A drag that starts in the deck window also subscribes the list's drop target, so a release
      // over the list empties that slot through OnRemoveDrop. List icons do not subscribe it.
      removeDrop.StartSubscribe(ui_drag);
      UnitIconController unitIcon = ui_drag.gameObject.GetComponentInChildren<UnitIconController>();
      OnUnitSelected(unitIcon.UnitModel.id);
      // The detail panel is refreshed only while it is visible.
      if (detailRoot.activeInHierarchy) 
      {
          unitStatus.SetUnit(SingletonMonoBehaviour<UserManager>.Instance.User.GetUnit(this.selectedUid));
      }
    };
    deckWindows[0].OnDragFinished += (ui_drag) => { OnDragFinished(ui_drag); };
    deckWindows[0].OnDragUpdate += (ui_drag, pos) => { OnDragUpdate(ui_drag, pos); };

    detailOnOff = detailRoot.GetComponent<UIOnOffController>();
    detailOnOff.OnChanged += OnDetailOnOffChanged;
    detailOnOff.OnUpdated += (float val) => {
      unitStatus.transform.SetLocalScale(val);
    };
    // Calling this with false at startup hides detailRoot and clears the selection; OnActivated
    // turns detailRoot back on later.
    OnDetailOnOffChanged(false);

    tk2dBaseSprite selectingMask = selectingMaskObj.GetComponent<tk2dBaseSprite>();
    selectingMaskOnOff = selectingMaskObj.GetComponent<UIOnOffController>();
    selectingMaskOnOff.OnChanged += (bool onOff) => {
      ((Component)selectingMask).GetComponent<Renderer>().enabled = onOff;
    };
    // The renderer stays on during the transition, and alpha is val * 0.5. Fully on (val 1) gives
    // half-transparent black; val 0.4 gives alpha 0.2.
    selectingMaskOnOff.OnUpdated += (float val) => {
      ((Component)selectingMask).GetComponent<Renderer>().enabled = true;
      selectingMask.color = new Color(0f, 0f, 0f, val * 0.5f);
    };

    deckArrowLeftObj.GetComponent<UITouchController>().SetInputLockSecToShort();
    deckArrowRightObj.GetComponent<UITouchController>().SetInputLockSecToShort();
  }

  /// <summary>
  /// Rebuilding the list runs the bind callback again, which reapplies the cursor flag to match the
  /// new selectedUid.
  /// </summary>
  void OnUnitSelected(long uid) 
  {
    selectedUid = uid;
    itemList.RebuildItems();
  }

  /// <summary>
  /// Factory passed to itemList.Setup. The unit is assigned later by the bind callback, so each
  /// handler reads UnitModel when its event fires rather than when the icon is created.
  /// </summary>
  GameObject CreateUnitIcon()
  {
    DraggableUnitIconController draggableUnitIcon = UIFactory.CreateDraggableUnitIcon();

    draggableUnitIcon.UnitIcon.SortingOrder = LIST_UNIT_SORTING_ORDER;
    draggableUnitIcon.UnitIcon.SetCheckCursor();

    UIDragController ui_drag = draggableUnitIcon.UiDrag;
    ui_drag.OnStarted += () => 
    {
      OnDragStart(ui_drag);
      // Masked icons, meaning units already in some editing deck, get the cancel sound, because
      // OnDragStart does not open the deck slots to them.
      if(draggableUnitIcon.UnitIcon.Mask) SingletonMonoBehaviour<SoundManager>.Instance.PlayCancel();
      else SingletonMonoBehaviour<SoundManager>.Instance.PlayOK();
    };
    ui_drag.OnFinished += () => { OnDragFinished(ui_drag); };
    ui_drag.OnUpdate += (pos) => { OnDragUpdate(ui_drag, pos); };

    // SkipUntil(touch).First().Repeat() fires once for a release that follows a touch and then
    // resubscribes, so each touch-and-release pair produces one selection.
    draggableUnitIcon.ItemUpStream
      .SkipUntil(draggableUnitIcon.ItemTouchStream)
      .First()
      .Repeat()
      .Subscribe(_ => 
      {
        OnUnitSelected(draggableUnitIcon.UnitIcon.UnitModel.id);
        OnIconUp(draggableUnitIcon);
      });

    draggableUnitIcon.ItemTouchStream.Subscribe(_ => 
    {
      OnUnitSelected(draggableUnitIcon.UnitIcon.UnitModel.id);
      if (detailRoot.activeInHierarchy) 
      {
          unitStatus.SetUnit(SingletonMonoBehaviour<UserManager>.Instance.User.GetUnit(this.selectedUid));
      }
    });

    // Scale runs linearly from 1 at val 0 to DragIconLargeScale at val 1; at val 0.5 it is halfway
    // between the two.
    UIOnOffController on_off = draggableUnitIcon.gameObject.GetOrAddComponent<UIOnOffController>();
    on_off.Setup(false);
    on_off.OnUpdated += (float val) => 
    {
        draggableUnitIcon.gameObject.transform.localScale = Vector3.one * (1f + val * (Constants.DragIconLargeScale - 1f));
    };

    // Checked every frame, so a change to selectedUid reaches every live icon without any explicit
    // notification.
    draggableUnitIcon.gameObject.UpdateAsObservable().Subscribe((_) => 
    {
        on_off.Set(draggableUnitIcon.UnitIcon.UnitModel.id == selectedUid);
    });

    return draggableUnitIcon.gameObject;
  }

  // 덱 번호 in [1, 5]
  int ActiveDeckId
  {
    // Reads the user model directly, so a swipe changes the user's active deck right away;
    // TriggerExit writes the original id back.
    get
    {
      return SingletonMonoBehaviour<UserManager>.Instance.User.activeDeckId;
    }
    set
    {
      SingletonMonoBehaviour<UserManager>.Instance.User.activeDeckId = value;
    }
  }

  // deckId in [1, 5]
  UnitDeckModel GetDeck(int deckId)
  {
    // Converts a 1-based deck id to an array index: deckId 1 reads editingDecks[0]. An id of 0 or
    // above DECK_NUM_MAX is out of range.
    return editingDecks[deckId-1];
  }

  UnitDeckModel EditingActiveDeck
  {
    get
    {
      return GetDeck(ActiveDeckId);
    }
  }

  // index 0~5
  public void SetUnit(int index, PlayerUnitModel unitModel)
  {
    // Updates the main window and the active editing deck together so the two stay in step; a null
    // unit is routed to SetEmpty.
    if (unitModel == null)
    {
      SetEmpty(index);
      return;
    }
    deckWindows[Main].SetUnit(index, unitModel);

    editingDecks[ActiveDeckId - 1].SetUid(index, unitModel.id);
  }

  public void SetEmpty(int index)
  {
    deckWindows[Main].SetEmpty(index);

    editingDecks[ActiveDeckId - 1].SetEmpty(index);
  }

  public void SetEmpty(PlayerUnitModel unitModel)
  {
    // The slot is looked up in the main window; if the unit is not shown there, nothing changes.
    int index = deckWindows[Main].FindUnitIndex(unitModel.id);
    if (index == -1) 
    {
      return;
    }
    deckWindows[Main].SetEmpty(index);

    editingDecks[ActiveDeckId - 1].SetEmpty(index);
  }

  public PlayerUnitModel GetUnit(int index)
  {
    // OnDeckDrop reads a null result from this as an empty slot.
    return deckWindows[Main].GetUnit(index).UnitModel;
  }

  int GetDeckId(long uid)
  {
    // Searches the editing decks, so the list's "in deck" marks reflect unsaved edits.
    return UnitHelper.GetDeckId(editingDecks, uid);
  }

  /// 화살표
  void TriggerDeckLeft(GameObject sender)
  {
    // The left arrow calls ForceAutoSwipe with false, the right arrow with true.
    deckSwipe.ForceAutoSwipe(false);
  }

  /// 화살표
  void TriggerDeckRight(GameObject sender)
  {
    deckSwipe.ForceAutoSwipe(true);
  }

  public DraggableUnitIconController GetDraggableUnitIconById(long playerUnitId)
  {
    return draggableUnitIcons.getOrNull(playerUnitId);
  }

  // 뷰 활성화
  public override void OnActivated(Action whenFinished)
  {
    // Global UI stays hidden while the view is open; OnDeactivated shows it again.
    MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.GlobalUIVisible = false;

    UserModel user = SingletonMonoBehaviour<UserManager>.Instance.User;

    UnitDeckModel activeDeck = user.ActiveDeck;
    long[] uids = activeDeck.Uids;

    // Both arrays get their own copies of the user's decks, so edits leave user.unitDecks
    // untouched until register.
    for (int i=0; i<originalDecks.Length; ++i)
    {
      originalDecks[i] = new UnitDeckModel(user.unitDecks[i]);
      editingDecks[i] = new UnitDeckModel(user.unitDecks[i]);
    }
    originalActiveDeckId = activeDeck.deckId;

    // 일단 초기화
    UpdateUnitList();
    // 첫번째 덱은 닿는 즉시 세팅하므로 에디팅 상태에 다시 등록
    SetupDeckWindow(Main, activeDeck);
    SetResetButton(false);

    // Bind callback. A unit found in any editing deck is masked and marked with that deck's id,
    // with Rescue read from the user's deck. The selected unit gets the cursor, and the label
    // follows the current sort.
    itemList.Setup(unitList.Count, CreateUnitIcon, (GameObject obj, int index) => 
    {
      DraggableUnitIconController draggableUnitIcon = obj.GetComponent<DraggableUnitIconController>();
      UnitIconController unitIcon = draggableUnitIcon.UnitIcon;
      PlayerUnitModel playerUnitModel = unitList[index];
      draggableUnitIcon.SetUnit(playerUnitModel);

      int deckId = GetDeckId(playerUnitModel.id);
      if ( deckId != Constants.InvalidDeckId) 
      {
        unitIcon.Mask = true;
        unitIcon.SetDeckedMark(deckId, user.GetDeck(deckId).Rescue);
      }
      if (selectedUid == playerUnitModel.id) 
      {
        unitIcon.Cursor = true;
      }
      unitIcon.SetLabelTypeBySortType(sortTypes[sortIndex]);
      draggableUnitIcons[playerUnitModel.id] = draggableUnitIcon;
    });

    // The swipe starts on the active deck's page.
    deckSwipe.Setup(Constants.DECK_NUM_MAX, ActiveDeckId - 1);
    deckSwipe.OnActivate += (index) => 
    {
      int deckId = index + 1;
      // Example: with active deck 2, page index 2 is deck 3, so the Sub window is shown and set up
      // with editingDecks[2].
      int deckIndex = (deckId == ActiveDeckId) ? Main : Sub;
      deckWindowObjs[deckIndex].SetActive(true);
      SetupDeckWindow(deckIndex, GetDeck(deckId));
    };
    deckSwipe.OnDeactivate += (index) => 
    {
      deckWindowObjs[Sub].SetActive(false);
    };
    deckSwipe.OnUpdate += (index, posX) => 
    {
      int deckIndex = (ActiveDeckId == index + 1) ? Main : Sub;
      deckWindows[deckIndex].gameObject.transform.SetLocalPositionX(posX);
    };
    // Main takes the new deck and Sub the previous one, both looked up by explicit id, so
    // ActiveDeckId can be updated afterwards. The slot index is reset to -1 without clearing the
    // cursor.
    deckSwipe.OnChanged += (before, after) => 
    {
      // 스와이프 후 정보초기화
      selectedSlotIndex = -1;
      UnitDeckModel deck = GetDeck(after + 1);
      SetupDeckWindow(Main, deck);
      SetupDeckWindow(Sub, GetDeck(before + 1));

      // 스와이프 후 덱 Id 갱신
      ActiveDeckId = deckSwipe.ItemIndex + 1;

      CheckDeckModified();
    };

    Types.UnitInformation[] available = new Types.UnitInformation[]
    {
      Types.UnitInformation.Status,
      Types.UnitInformation.NormalAction,
      Types.UnitInformation.SkillAction,
      Types.UnitInformation.LeaderSkill,
      Types.UnitInformation.Ability,
      Types.UnitInformation.Element,
      Types.UnitInformation.Flavor,
    };
    // Requires unitList to hold at least one unit, because its first entry seeds the status panel.
    unitStatus.Setup(unitList[0], available, available[0], false);

    // 획득 유닛 수
    ownedCount.SetCount(string.Format("{0}/{1}", unitList.Count, user.unitBox));

    // Once base activation completes, the caller's callback runs and then the tutorial routine
    // starts.
    base.OnActivated(
      () => {
        Util.Invoke(whenFinished);
        Observable.FromCoroutine(Routine_AfterActivated).Subscribe();
      }
    );

    // detailRoot is activated before the selection so the activeInHierarchy check below can pass.
    detailRoot.SetActive(true);

    OnUnitSelected(unitList[0].id);

    if (detailRoot.activeInHierarchy) 
    {
        // 뷰가 활성화되고 최초 한번. unitList[0]으로 해도 값이 같을 수 있지만 혹시 몰라 아래와 같이.
        unitStatus.SetUnit(SingletonMonoBehaviour<UserManager>.Instance.User.GetUnit(this.selectedUid));
    }

  }

  /// <summary>
  /// Runs two tutorial stages chosen by tutorialId. The first stage sets tutorialId to the value
  /// the second stage checks, so a user entering at the first stage runs both in sequence. The
  /// first stage loads a tutorial deck and waits frame by frame until slots 0 and 1 hold the user's
  /// first two units. The second stage points at the register button.
  /// </summary>
  IEnumerator Routine_AfterActivated()
  {
    if (SingletonMonoBehaviour<UserManager>.Instance.User.tutorialId == 3200)
    {
      // シーケンス01
      isTutorialMode = true;

      UserModel user = SingletonMonoBehaviour<UserManager>.Instance.User;
      SingletonMonoBehaviour<UserManager>.Instance.User.tutorialId = 3300;

      PlayerUnitBaseModel[] units = SingletonMonoBehaviour<UserManager>.Instance.User.units;
      // Requires the user to own at least two units.
      PlayerUnitBaseModel secondUnit = units[1];

      // デッキをチュートリアル用ランダムデッキに設定します
      UnitDeckModel tutorialDeck = user.GetTutorialDeck(user.tutorialId);

      int deckIndex = ActiveDeckId - 1;
    
      // チュートリアルデッキをセットアップ；やり方が少し変だけどこれでいいか。。
      originalDecks[deckIndex].CopyFrom(tutorialDeck);
      editingDecks[deckIndex].CopyFrom(tutorialDeck);
      SetupDeckWindow(Main, editingDecks[deckIndex]);

      // ユニットソートをデッキ順に変えておきます
      unitList.Sort(UnitSortHelper.GetPlayerUnitModelSorter(Types.SortType.Deck));

      itemList.RebuildItems();

      // ドラッグしてくださいという指示UIを出します
      // この間はUnitIconの方をの入力をブロックしなければなりません
      int layerMask = LayerMask.GetMask("Tutorial");
      // Input is narrowed to the Tutorial layer; the target icon and anchor are moved onto that
      // layer so they stay usable.
      SingletonMonoBehaviour<InputManager>.Instance.HackCamera(layerMask);

      // テキスト演出処理を無理やりここで呼び出す
      TutorialStepMasterModel tutorialStep = TutorialStepMasterManager.Instance.GetById(3200);
      GameObject tutorialStepObj = tutorialStep.CreateView();

      // The lookup returns null if no icon for this unit has been bound yet.
      DraggableUnitIconController targetBtn = GetDraggableUnitIconById(secondUnit.id);
      targetBtn.gameObject.SetLayerRecursively("Tutorial");

      Transform uiAnchor = tutorialStepObj.transform.FindChild("uiAnchor");
      // Converts a world position from the menu view camera into the overlay camera's space so
      // overlay elements line up with the view.
      uiAnchor.transform.position = CameraHelper.ToOtherCameraWorldPoint(((Component)MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ViewCamera).GetComponent<Camera>(), SingletonMonoBehaviour<OverlayManager>.Instance.OverlayCamera, transform.position);
      uiAnchor.gameObject.SetLayerRecursively("Tutorial");

      GameObject hand = UIFactory.CreateTutorialSwipeHand();
      hand.GetComponent<Animation>().Play("TutorialSwipeHand_DeckEdit");
      hand.gameObject.SetLayerRecursively("Overlay");
      hand.transform.position = CameraHelper.ToOtherCameraWorldPoint(((Component)MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ViewCamera).GetComponent<Camera>(), SingletonMonoBehaviour<OverlayManager>.Instance.OverlayCamera, targetBtn.transform.position);

      IngameHelper.SetLayerParams2(tutorialStepObj, "Overlay", "Default", 0);
      tutorialStepObj.transform.position = transform.position;

      // Polls once per frame until the required units sit in the first two slots; the drop
      // restriction limits tutorial drops to slot 1.
      while (!(
        this.EditingActiveDeck.GetUid(0) == units[0].id
        && this.EditingActiveDeck.GetUid(1) == units[1].id
        )
      ) {
        yield return null;
      }

      Destroy(hand);
      Destroy(tutorialStepObj);
      SingletonMonoBehaviour<InputManager>.Instance.UnhackCamera();
    }

    if (SingletonMonoBehaviour<UserManager>.Instance.User.tutorialId == 3300)
    {
      SingletonMonoBehaviour<GameRuleManager>.Instance.tutorialStep = 
        new Tutorial.TutorialStepAnyButtonTap(SingletonMonoBehaviour<UserManager>.Instance.User.tutorialId, 0f, ((Component)MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ViewCamera).GetComponent<Camera>(), registButtonObj);
      SingletonMonoBehaviour<GameRuleManager>.Instance.tutorialStep.Enter().ToObservable().Subscribe();
      // The tutorial step is exited the first time the view deactivates.
      DeactivateStream.First().Subscribe(_ => 
      {
        SingletonMonoBehaviour<GameRuleManager>.Instance.ExitTutorialStep();
      });
    }
    yield break;
  }

  // 뷰 비활성화
  public override void OnDeactivated(Action whenFinished)
  {
    MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.GlobalUIVisible = true;
    base.OnDeactivated(whenFinished);
  }

  bool IsDeckSelected()
  {
    return !(selectedSlotIndex == -1);
  }

  /// <summary>
  /// Clears the old cursor before setting the new one; passing -1 only clears.
  /// </summary>
  void SetActiveSlot(int index)
  {
    if (selectedSlotIndex != -1) 
    {
      deckWindows[Main].SetCursor(selectedSlotIndex, false);
    }
    if (index != -1) 
    {
      deckWindows[Main].SetCursor(index, true);
    }

    selectedSlotIndex = index;
  }

  /// <summary>
  /// Masked icons, meaning units already in a deck, cannot be placed.
  /// </summary>
  bool IsDeckable(UnitIconController unitIcon)
  {
    // 기획: 유닛 카드가 출격덱에 놓이면 유닛 아이콘에 "出撃中"라는 빈 판자 마크 표시.
    // 때문에 정말로 "마스크" 중인지로 판정.
    if( unitIcon.Mask ) return false;

    return true;
  }

  void ClearSelectedUnit() 
  {
    selectedUid = Constants.INVALID_UNIT_UID;
    itemList.RebuildItems();
  }

  /// <summary>
  /// Sends the active deck id with every deck's uids read from the user model, so user.unitDecks
  /// must already hold the edits. whenFinish runs only on success; on error only the response code
  /// lookup is made.
  /// </summary>
  public void UploadDeck(Action whenFinish)
  {
    int deckId = ActiveDeckId;
    long[][] deckUids = SingletonMonoBehaviour<UserManager>.Instance.User.DeckUids;
    WWWHelper.RequestDeckSaveAll(deckId, deckUids).Subscribe(
      _ => 
      {
        Util.Invoke(whenFinish);
      }, 
      baseEx => 
      {
        Exceptions.AppException.GetResponseCode(baseEx);
      }
    );
  }

  // 최신 덱 상태를 기준으로 수정 여부를 판단
  void CheckDeckModified() 
  {
    bool isEditingDeckModified = EditingDeckModified();
    SetResetButton(isEditingDeckModified);
  }

  // 오리지널 덱과 최신 덱 상태를 비교하여 수정됐는지 판단
  bool DeckModified()
  {
    if (ActiveDeckId != this.originalActiveDeckId) 
    {
      // 신규 덱이면 활성화할 수 없도록 한다.
      UserModel user = SingletonMonoBehaviour<UserManager>.Instance.User;
      if (user.ActiveDeck.GetUid(0) != Constants.INVALID_UNIT_UID) 
      {
        return true;
      }
    }
    return !DeckEquals(this.originalDecks,this.editingDecks);
  }

  bool EditingDeckModified()
  {
    return !DeckEquals(this.originalDecks,this.editingDecks);
  }
  
  /// <summary>
  /// Compares unit0 through unit3 for each deck pair, using x's length; other deck fields are not
  /// compared.
  /// </summary>
  static bool DeckEquals(UnitDeckModel[] x, UnitDeckModel[] y)
  {
    for (int i=0; i<x.Length; ++i) 
    {
      UnitDeckModel wk_x = x[i];
      UnitDeckModel wk_y = y[i];
      if (wk_x.unit0 != wk_y.unit0 || wk_x.unit1 != wk_y.unit1 || wk_x.unit2 != wk_y.unit2 || wk_x.unit3 != wk_y.unit3) 
      {
        return false;
      }
    }
    return true;
  }

  void TriggerSort()
  {
    // The dialog returns an index into sortTypes; the button, list order and icons are all updated
    // from it.
    SingletonMonoBehaviour<DialogManager>.Instance.ShowSortDialog(sortTypes, sortIndex, (index) => 
    {
      sortIndex = index;
      sortButton.SortType = sortTypes[sortIndex];
      UpdateUnitList();
      itemList.RebuildItems();
    });
  }

  void UpdateUnitList()
  {
    // The list is built once from units that are not in stock and have a nonzero isCombatant;
    // later calls only re-sort it.
    if (unitList == null)
    {
      this.unitList = UnitHelper.GetUnitList((PlayerUnitModel unit) => { return unit.IsInStock == false && unit.Master.isCombatant != 0; });
    }

    unitList.Sort(UnitSortHelper.GetPlayerUnitModelSorter(sortTypes[sortIndex]));
  }

  void OnCreateSortButton(GameObject sortButtonObj)
  {
    sortButton = sortButtonObj.GetComponent<SortButtonController>();
    sortButton.Setup(sortTypes[sortIndex], TriggerSort, true);
  }

  void SetupDeckWindow(int index, UnitDeckModel deckModel)
  {
    deckWindows[index].Setup(deckModel);
  }

  GameObject CreateDeckWindow()
  {
    // The clone is placed under deckWindowRoot and parked at x = -1000, off screen, until a swipe
    // update sets its x.
    GameObject ret = GameObjectHelper.Clone(deckWindowObj);
    ret.transform.parent = deckWindowRoot.transform;
    // 윈도우가 화면바깥에 있도록.
    ret.transform.localPosition = new Vector3(-1000f, 0f, 0f);
    return ret;
  }

  void SetExitButton(bool enable)
  {
  }

  // 기획에 없지만 요구사항
  void SetResetButton(bool enable)
  {
    // Reset and exit are never shown at the same time.
    resetButtonObj.SetActive(enable);
    exitButtonObj.SetActive(!enable);
  }

  void SetDeckArrow(bool enable)
  {
    deckArrowLeftObj.SetActive(enable);
    deckArrowRightObj.SetActive(enable);
  }

  // 버튼 이벤처: 나가기
  void TriggerExit()
  {
    // Swiping writes the active deck id into the user model, so exiting restores it. The editing
    // decks are discarded because they were never assigned.
    ActiveDeckId = originalActiveDeckId;
    
    TriggerBack();
  }

  // SRPG-840대응 - 처음 튜토리얼일때 이 버튼은 활성화되지 않음
  void TriggerRegist()
  {
    // In tutorial mode, register goes home without any upload.
    if (isTutorialMode)
    {
      navigation.SwapView(MenuFactory.CreateHomeView, _ => {});
      return;
    }

    if ( DeckModified() ) {
      // デッキを変更した場合は、サーバにデッキを通信します。
      SingletonMonoBehaviour<UserManager>.Instance.User.unitDecks = editingDecks;
      // An empty slot 0 makes deck 1 active, and the upload waits for the dialog callback.
      if ( SingletonMonoBehaviour<UserManager>.Instance.User.ActiveDeck.GetUid(0) == Constants.INVALID_UNIT_UID ) 
      {
        // 当該デッキはユニットが1個も編成されていないため、確認ダイアログを表示し、

        // 「メインデッキに設定」は強制的に第１デッキ（index=0）に設定します。
        ActiveDeckId = 1;

        SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(
          TextHelper.Get(18018), 
          TextHelper.Get(18020),
          () => {
            UploadDeck(() => {
                Navigation.TriggerBack();
            });
          }
          );
      } 
      else 
      {
        UploadDeck(() => {
          Navigation.TriggerBack();
        });
      }
    } 
    else 
    {
      // 「１つもユニットが編成されていない」デッキをアッピールする。
      if ( SingletonMonoBehaviour<UserManager>.Instance.User.ActiveDeck.GetUid(0) == Constants.INVALID_UNIT_UID ) 
      {
        // 当該デッキはユニットが1個も編成されていないため、確認ダイアログを表示し、

        // 「メインデッキに設定」は強制的に第１デッキ（index=0）に設定します。
        ActiveDeckId = 1;

        SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(
          TextHelper.Get(18018), 
          TextHelper.Get(18020),
          () => {
            TriggerBack();
          }
          );
      } 
      else 
      {
        TriggerBack();
      }
    }
  }

  
  // 버튼 이벤트: 리셋
  void TriggerReset()
  {
    SetActiveSlot(-1);
    ClearSelectedUnit();

    // 편집상태도 초기화하고
    for (int i=0; i<originalDecks.Length; ++i)
    {
      // Fresh copies are made so that later edits cannot alter originalDecks.
      editingDecks[i] = new UnitDeckModel(originalDecks[i]);
    }

    // 아이템리스트 새로 그리고
    itemList.RebuildItems();

    // 데크 윈도우 다시 그리고
    SetupDeckWindow(Main, EditingActiveDeck);

    // Since the decks now equal the originals, this brings the exit button back.
    CheckDeckModified();
  }

  void OnDetailOnOffChanged(bool onOff)
  {
    // Only switching off is handled: the panel hides and the selection is cleared.
    if( onOff == false )
    {
      detailRoot.SetActive(false);

      OnUnitSelected(Constants.INVALID_UNIT_UID);
    }
  }

  void OnDragStart(UIDragController uiDrag)
  {
    // 드래그 시작
    UnitIconController unitIcon = uiDrag.gameObject.GetComponentInChildren<UnitIconController>();

    // 기획: 편집 중 이미 출격 중인 다른 카드를 드래그해서 출격 위치를 변경할 수는 없다.
    if (IsDeckable(unitIcon))
    {
      // Deck slots listen for the drop only when the icon is deckable, so masked units can be
      // dragged but cannot land in a slot.
      deckWindows[Main].DeckDrops.Foreach((x) => 
      {
          x.StartSubscribe(uiDrag);
      });

      selectingMaskOnOff.Set(true);
    }
  }

  void OnDragFinished(UIDragController uiDrag)
  {
    UnitIconController unitIcon = uiDrag.gameObject.GetComponentInChildren<UnitIconController>();
    // Mirrors OnDragStart: only drags that showed the mask hide it.
    if (IsDeckable(unitIcon)) 
    {
      selectingMaskOnOff.Set(false);
    }
  }

  void OnDragUpdate(UIDragController uiDrag, Vector2 pos)
  {
  }

  // deckIndex in [0,5]
  void OnDeckDrop(int deckIndex, UIDragController drag)
  {
    // During the tutorial only slot 1 accepts drops.
    if (isTutorialMode && deckIndex != 1)
    {
      // 后衛ポジション以外にはドロップさせない
      return;
    }

    PlayerUnitModel unitModel = GetUnit(deckIndex);
    UnitIconController dragUnitIcon = drag.GetComponentInChildren<UnitIconController>();
    PlayerUnitModel dragUnitModel = dragUnitIcon.UnitModel;

    // (1) 같은 데이터 위에 드롭할 때
    if (unitModel != null && unitModel.id == dragUnitModel.id) 
    {
      // 아무 짓도 하지 않는다.
      SingletonMonoBehaviour<SoundManager>.Instance.PlayCancel();
      return;
    }

    int dragIndex = deckWindows[Main].FindUnitIndex(dragUnitModel.id);

    // (2) 후열 데이터 위에 비어 있는 칸에 드래그해 넣으려는 경우. 출격이 되지 않기 때문에 안 됨.
    if (unitModel == null && dragIndex == 0 && ActiveDeckId == 1)
    {
      SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(
        TextHelper.Get(18018), 
        TextHelper.Get(18019),
        null);
      SingletonMonoBehaviour<SoundManager>.Instance.PlayCancel();
      return;
    }

    // 교체
    SetUnit(deckIndex, dragUnitModel);

    // 덕 윈도우 다시 그리고
    if (dragIndex != -1) 
    {
      if (unitModel != null) 
      {
        SetUnit(dragIndex, unitModel);
      }
      else 
      {
        SetEmpty(dragIndex);
      }
    }

    // 아이템 리스트도 다시 그려
    itemList.RebuildItems();

    CheckDeckModified();

    SingletonMonoBehaviour<SoundManager>.Instance.PlayOK();
  }

  void OnRemoveDrop(UIDragController drag)
  {
    UnitIconController dragUnitIcon = drag.GetComponentInChildren<UnitIconController>();
    PlayerUnitModel dragUnitModel = dragUnitIcon.UnitModel;
    int dragIndex = deckWindows[Main].FindUnitIndex(dragUnitModel.id);

    // 예외: 후열이고, 메인덱일 경우에는 요니 과금에 위험이 따르므로 덱 위치를 업애지 못하도록 한다.
    if (dragIndex == 0 && ActiveDeckId == 1)
    {
      SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(
        TextHelper.Get(18018), 
        TextHelper.Get(18019),
        null);
      SingletonMonoBehaviour<SoundManager>.Instance.PlayCancel();
      return;
    }

    // If the unit is not in the main window this changes nothing, but the list still rebuilds and
    // the OK sound still plays.
    SetEmpty(dragUnitIcon.UnitModel);

    itemList.RebuildItems();
    CheckDeckModified();
    SingletonMonoBehaviour<SoundManager>.Instance.PlayOK();
  }

  void OnCreateUnitStatus(GameObject obj) 
  {
      // OnActivated dereferences unitStatus, so this assignment must happen first.
      this.unitStatus = obj.GetComponent<UnitStatusController>();
  }

  void OnIconUp(DraggableUnitIconController draggableUnitIcon)
  {
  }

  void OnCreateOwnedCount(GameObject obj) 
  {
      // OnActivated dereferences ownedCount, so this assignment must happen first.
      this.ownedCount = obj.GetComponent<UIMenuCountController>();
  }

  void TriggerRetire()
  {
    // Ignores taps while a retire flow is still running.
    if (isInFlow)
    {
      return;
    }

    isInFlow = true;
    
    // Finally clears the flag on completion or error; errors go to CatchForReboot.
    QuestRetireStream().Finally(() => isInFlow = false).Subscribe(
      _ => {
      },
      SingletonMonoBehaviour<GameRuleManager>.Instance.CatchForReboot
    );
  }

  IObservable<Unit> QuestRetireStream()
  {
    // StagePrepare is cleared and filled with the active deck's progress and the retire flag
    // before the dialog appears, whatever the answer.
    UnitDeckModel deck = SingletonMonoBehaviour<UserManager>.Instance.User.ActiveDeck;
    IngameProgressModel progress = SubInstanceOf<GameRuleManager, IngameProgressManager>.Instance.GetByDeckId(deck.deckId);
    StagePrepareModel ret = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare;
    ret.Clear();
    ret.progress = progress;
    ret.isRetire = true;

    // A "no" maps to an empty stream, so nothing further runs. A "yes" fades out, then stores a
    // result and starts the result scene.
    return SingletonMonoBehaviour<DialogManager>.Instance.ShowYesNoDialogAsync(
      TextHelper.Get(2030), 
      TextHelper.Get(2031), 
      true
      ).SelectMany(
        isYes => 
        isYes ? Observable.Return(Unit.Default) : Observable.Empty<Unit>()
      ).SelectMany(
        SingletonMonoBehaviour<FadeManager>.Instance.FadeoutStream()
      ).Do(
        _ => {
          SingletonMonoBehaviour<GameRuleManager>.Instance.StageResult = IngameSceneController.CreateResultForStartView(false);
          SingletonMonoBehaviour<SceneManager>.Instance.StartScene(Constants.Scene.Result);
        }
      );
  }

} // UnitDeckViewController
