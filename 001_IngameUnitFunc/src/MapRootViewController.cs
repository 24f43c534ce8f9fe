/*
 * Runs the map menu's root screen. Awake fills in the navigator character and text, builds four
 * menu entries whose handlers push the create, own, friend and ranking views, and caches the slide
 * controller on the list anchor. Each activation resets the entries' effects and checks for a
 * theater story on map menu entry. The first activation then plays the list's entry motion with
 * input locked, and later ones slide the list in, matching the slide-out on deactivation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapRootViewController : MenuViewController
{
    [SerializeField] private GameObject listAnchor;
    private List<MenuListItemController> menuListItems = new List<MenuListItemController>();
    [SerializeField] private tk2dUIScrollableArea scrollArea;

    // navigator message
    [SerializeField] TextMesh navigatorMessage;
    [SerializeField] TextMesh navigatorName;
    [SerializeField] tk2dSprite navigatorSprite;
    [SerializeField] tk2dSprite navigatorFaceSprite;

    ////////////////////////////////////////////////////////////////////////////

    private void Awake()
    {
        SettingNavigator();
        
        CreateList();
        // Fetched only when not already set. OnDeactivated calls it without a check, so it has to
        // be set by then.
        if(slide==null)
            slide = GameObjectHelper.GetComponent<UISlideController>(listAnchor);
    }
    private UISlideController slide;
    
    public override void OnActivated(System.Action whenFinished)
    {
        // このビューが表示されたら演出する。 アクション中はロックする。
        base.OnActivated(() => {
            // The caller is told activation finished inside the base's completion callback, before
            // the follow-up routine starts.
            Util.Invoke(whenFinished);
            
            // 初期アニメーションの待ち時間の間に、キューのチェック
            StartCoroutine(Routine_AfterActivated());

        });
        
    }
    
    public override void OnDeactivated(System.Action whenFinished)
    {
        slide.StartCutout(new Vector3(700,0,0),Constants.MenuOutDuration,null);
        base.OnDeactivated(whenFinished);
    }

    /// <summary>
    /// Set true after the first entry motion. It decides, on each activation, between the entry
    /// motion and the slide-in.
    /// </summary>
    bool isListSetupFinish = false;
    private IEnumerator Routine_AfterActivated()
    {
        // 初期化する
        foreach (var item in menuListItems) {item.ResetEffect(false);}

        // シアターを再生する              mission:714
        var routine = SingletonMonoBehaviour<MasterManager>.Instance.CheckAndPlayTheaterStory(
            new[]{ new TheaterStoryTriggerChecker(TheaterStoryTriggerType.MapMenuEnter, (story) => {return true; })}
        );
        // The checker accepts every story for MapMenuEnter. Stepping the story routine here holds
        // back the list motion until it ends.
        while (routine.MoveNext())
        {
            yield return routine.Current;
        }

        // For example, a second activation finds the flag true and slides the list in from 700
        // units to the right, the same offset OnDeactivated slides it out to.
        if (isListSetupFinish)
        {
            slide.StartCutin(new Vector3(700,0,0),Constants.MenuInDuration);
        }
        if (!isListSetupFinish)
        {
            // 気を利かせてタッチを受け付けないようにしておこう（タッチされなそうな場所だけど）
            SingletonMonoBehaviour<InputManager>.Instance.LockInput();
            
            // Input stays locked for the whole entry motion and is unlocked only after the flag is
            // set.
            var routineMenu = Routine_MenuStart();
            while (routineMenu.MoveNext())
            {
                yield return routineMenu.Current;
            }
            isListSetupFinish = true;

            // タッチ可能にする
            SingletonMonoBehaviour<InputManager>.Instance.UnlockInput();
        }
    }


    //表示するリストを選択する
    private void CreateList()
    {
        int itemHeight = 120;
        int itemWidth = 960;

        // Starts at -1 so the pre-incremented indexes run 0 to 3 in display order.
        int i = -1;
        menuListItems.Add(UIFactory.CreateMenuListItem(listAnchor, ++i, itemWidth, "迷宮の地図を生成", TriggerCreate));      // 地図を作る
        menuListItems.Add(UIFactory.CreateMenuListItem(listAnchor, ++i, itemWidth, "自分の地図を遊ぶ", TriggerMine));      //  自分の地図
        menuListItems.Add(UIFactory.CreateMenuListItem(listAnchor, ++i, itemWidth, "フレンドの地図を遊ぶ", TriggerFriend));   //  フレンドの地図一覧
        menuListItems.Add(UIFactory.CreateMenuListItem(listAnchor, ++i, itemWidth, "ランキング", TriggerRanking));        //  殿堂
        
        // 表示中の項目数でスクロール範囲を変更する
        int visibleItems = 0;
        foreach (MenuListItemController item in menuListItems)
        {
          if (item.gameObject.activeSelf)visibleItems++;
        }
        // Only active entries count. With all four active the length is 4*120+40 = 520.
        scrollArea.ContentLength = (visibleItems * itemHeight ) +  40;
    }

    
    /************************* コルーチン郡 ************************/
    /// <summary>
    /// メニュー開始時のコルーチン
    /// </summary>
    private IEnumerator Routine_MenuStart()
    {
        // メッセージとキャラクターのチラつきを見せないように待機
        yield return new WaitForSeconds(0.2f);

        // メニューを動かす
        var routine = Routine_ListMotion(menuListItems, listAnchor.transform, new Vector3(0,-140,0) );
        // The list motion is stepped inside this routine, so Routine_AfterActivated waits through
        // both the 0.2 s pause and the motion.
        while (routine.MoveNext())
        {
            yield return routine.Current;
        }
    }

    /************************* 動作 ************************/

    // [地図を作る]
    void TriggerCreate()
    {
        navigation.PushView(MenuFactory.CreateMapSelectBaseView);
    }
    
    // [自分の地図]
    void TriggerMine()
    {
        navigation.PushView(MenuFactory.CreateMapMineView);
    }
    
    // [フレンドの地図]
    void TriggerFriend()
    {
        navigation.PushView(MenuFactory.CreateMapFriendView);
    }

    // [ランキング]
    void TriggerRanking()
    {
        navigation.PushView(MenuFactory.CreateRankingView, (obj) => {
            // The ranking view receives its default orders in the push callback, once it has been
            // created.
            var orders = RankingViewController.CreateDefaultRankingOrders();
            (obj as RankingViewController).Setup(orders);
        });
    }

    // ナビゲータメッセージ
    public void SettingNavigator()
    {
        // セリフは global から取得
        navigatorName.text    = SingletonMonoBehaviour<MasterManager>.Instance.GetTextMaster(17000);
        // Text master 17000 gives the name, and 17001 gives the message, which is passed with 10
        // to the line-break helper.
        navigatorMessage.text = StringHelper.InsertReternForMultiLine(SingletonMonoBehaviour<MasterManager>.Instance.GetTextMaster(17001), 10);
        
        var spreadSheetName = "story_chara_010";
        // The face sprite name is the body name plus _smile (story_chara_010_smile), taken from
        // the same collection.
        var faceSpreadSheetName = spreadSheetName + "_smile";
        var collectionName = ResourceHelper.GetNpcSpriteCollectionName(spreadSheetName);
        
        BundleSpriteSwitcher.AddComponentTo(navigatorSprite).SwitchJust(collectionName, spreadSheetName);
        
        var npc = SingletonMonoBehaviour<MasterManager>.Instance.GetNpcMaster(10);
        var faceRect = new Vector2(npc.faceX, npc.faceY);
        
        // NPC master 10 supplies the face offset, and the face is placed at z -1.
        navigatorFaceSprite.gameObject.transform.localPosition = new Vector3(npc.faceX, npc.faceY, -1);
        BundleSpriteSwitcher.AddComponentTo(navigatorFaceSprite).SwitchJust(collectionName, faceSpreadSheetName);
    }
    
    // 以下共通処理
    private void OnCreateHeader(GameObject menuHeaderObj)
    {
        var header = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
        // Sets the map menu title key and wires the back action.
        header.Setup("map_title_08",TriggerBack);
    }
    
    /// <summary>
    /// Holds the coroutine run by _StartCoroutineIfUnbusy; it is null when that path is idle.
    /// </summary>
    IEnumerator activeCoroutine = null;
    
    void StartCoroutineIfUnbusy(IEnumerator coroutine)
    {
        StartCoroutine(_StartCoroutineIfUnbusy(coroutine));
    }
    
    IEnumerator _StartCoroutineIfUnbusy(IEnumerator coroutine)
    {
        // If one is already running, the new coroutine is dropped, not queued, so at most one runs
        // through this path. The field is cleared only when that coroutine finishes.
        if (activeCoroutine != null)
            yield break;

        activeCoroutine = coroutine;
        while (activeCoroutine.MoveNext())
        {
            yield return activeCoroutine.Current;
        }
        activeCoroutine = null;
            
        yield break;
    }
}
