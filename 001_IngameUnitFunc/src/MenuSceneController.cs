/*
 * Runs the menu scene. Awake publishes this controller as Instance, creates its MenuManager and
 * finds the navigation and UI components. OnShow locks input, shows the fader and preloads sprite
 * collections, and only after the preload pushes the home view and starts the music. OnHide chains
 * its teardown through callbacks. The GetInstance overloads hand out the managers, and the fusion
 * properties carry the chosen base, material and slot between fusion screens.
 */
using UnityEngine;

// メニューシーン
public class MenuSceneController : SceneController, OwnerInstanceOf<MenuManager>, OwnerInstanceOf<MenuUIManager>
{
    // メニューのボタンが配備されたナビゲーションオブジェクト
    [SerializeField]
    private GameObject navigationObj;

    // スタックを管理するナビゲーションクラス
    private MenuViewNavigation navigation;
    // メニューマネージャー
    private MenuManager menuManager;
    // メニューUIマネージャー
    private MenuUIManager menuUIManager;

    /// <summary>
    /// The menu scene being shown, set in Awake.
    /// </summary>
    public static MenuSceneController Instance { get; private set; }

    // 融合画面間で受け渡す選択
    public long SelectedFusionBaseUid { get; set; }
    public long SelectedFusionMaterialUid { get; set; }
    public int SelectedFusionMaterialSlot { get; set; }

    /// <summary>
    /// Write-only pass-through to the UI manager, so it works only after Awake has found
    /// menuUIManager.
    /// </summary>
    public bool GlobalUIVisible { set { menuUIManager.GlobalUIVisible = value; } }
    
    // 初期化
    private void Awake()
    {
        // Overwritten on each Awake, so the most recently woken menu scene is the one Instance
        // points at.
        Instance = this;
        menuManager = new MenuManager();
        navigation = GameObjectHelper.GetComponent<MenuViewNavigation>(navigationObj);
        menuUIManager = GameObjectHelper.GetComponent<MenuUIManager>(gameObject);
    }
    
    // 破棄
    private void Destroy()
    {
        SubInstanceOf<MenuSceneController, MenuManager>.Instance.Initialize();
    }

    public override void OnShow()
    {
        base.OnShow();

        // 操作をロックする
        InputManager.Instance.LockInputBySec(0.5f);

        // フェードをかける
        FadeManager.Instance.ShowFader();
        // Runs on every show, before the sprite preload that uses the manager.
        menuManager.Initialize();

        // スプライトコレクションのロード
        menuManager.PreLoadSpriteCollectionData(() =>
        {
            // 最初のビューをナビゲーションに配備
            navigation.PushView(MenuFactory.CreateHomeView);
            
            // BGMを再生
            SoundManager.Instance.PlayMusic(1002);
        });
    }
    
    /// <summary>
    /// Each step starts only inside the previous step's callback: fade out, unload all asset
    /// bundles, clear the view stack, hide the fader and back button. base.OnHide then invokes
    /// onHideComplete last.
    /// </summary>
    public override void OnHide(System.Action onHideComplete)
    {
        // フェードアウトを行う。
        OverlayManager.Instance.Fadeout(() =>
        {
            AssetBundleHelper.UnloadAllAssetBundle(() =>
            {
                // スタックをクリアする
                navigation.ClearStack(() =>
                {
                    OverlayManager.Instance.HideFader();
                    OverlayManager.Instance.HideBackButton();
                    base.OnHide(onHideComplete);
                });
            });
        });
    }
    
    /// <summary>
    /// Before Awake has run, both overloads give null, because the fields are still unset.
    /// </summary>
    public void GetInstance(out MenuManager manager)
    {
        manager = menuManager;
    }

    public void GetInstance(out MenuUIManager manager)
    {
        manager = menuUIManager;
    }
}
