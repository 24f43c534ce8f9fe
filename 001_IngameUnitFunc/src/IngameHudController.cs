/*
 * Runs the in-game HUD. Setup must run before any other member is used: it creates the request
 * list, the neutral menu view, the counter and text controllers, the guide text, the button enable
 * wrappers and the retire and suspend callbacks. Menu and info taps either queue an
 * IngameUIRequest or open their dialog or view at once, depending on Navigation.IsNoStack. The
 * queue takes a new request through AddRequestIfUnbusy only while it is empty, and ClearBtnRequest
 * empties it. The nested GuideTextController shows the highest-priority guide string, and
 * UIButtonEnableController combines enable flags and dims a button's sprites while it is disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class IngameHudController : MonoBehaviour
{
    [SerializeField]
    public Transform anchorUpper;
    [SerializeField]
    public Transform anchorMiddle;
    [SerializeField]
    public Transform anchorLower;

    [SerializeField]
    private MenuViewNavigation navigation;

    [SerializeField]
    private GameObject headerMenuObj;

    [SerializeField]
    public tk2dUIItem itemBoxBtn;

    [SerializeField]
    public GameObject gotCoinIconObj;
    [SerializeField]
    public GameObject gotItemIconObj;
    [SerializeField]
    public GameObject gotUnitIconObj;

    [SerializeField]
    public tk2dTextMesh gotCoinCountTm;
    /// <summary>
    /// These count controllers are not serialized values; Setup attaches them as components to the
    /// matching serialized text mesh objects.
    /// </summary>
    public IngameUIIntTextMeshController GotCoinCount;

    [SerializeField]
    public tk2dTextMesh gotItemCountTm;
    public IngameUIIntTextMeshController GotItemCount;

    [SerializeField]
    public tk2dTextMesh gotUnitCountTm;
    public IngameUIIntTextMeshController GotUnitCount;

    [SerializeField]
    public tk2dTextMesh gotScoreCountTm;
    public IngameUIIntTextMeshController GotScoreCount;

    [SerializeField]
    public GameObject pauseBtnObj;
    public UITouchController menuBtn;

    /// <summary>
    /// Created in Setup by UIButtonEnableController.AddComponent, so it stays null until Setup runs
    /// and is not set in the inspector.
    /// </summary>
    [NonSerialized]
    public UIButtonEnableController menuBtnEnable;

    public UITouchController infoBtn;

    [NonSerialized]
    public UIButtonEnableController infoBtnEnable;

    [SerializeField]
    private GameObject blockNameTextObj;
    public AnyTextMeshController blockNameText;

    [SerializeField]
    private GameObject nowFloorTextObj;
    public AnyTextMeshController nowFloorText;

    [SerializeField]
    private GameObject baseFloorTextObj;
    public AnyTextMeshController baseFloorText;

    [SerializeField]
    private tk2dSprite scoreLabel;


    [SerializeField]
    private PrefabInPrefab minimapPrefab;
    public IngameMiniMapController minimap;

    public IngameUI_ComboCountController combo;

    [SerializeField]
    private GameObject guideTextObj;
    [SerializeField]
    private tk2dTextMesh guideTextTextMesh;


    [SerializeField]
    private GameObject rotateTextObj;

    public IngameLogController logController;

    [SerializeField]
    private UnityEngine.Camera uiCamera;

    [SerializeField]
    private IngameMenuController ingameMenuPrefab;
    [SerializeField]
    private GameObject menuAnchorObj;
    [SerializeField]
    private IngameSkillMenuController skillMenuPrefab;
    [SerializeField]
    private IngameUIUnitMenuController uiUnitMenuPrefab;
    [SerializeField]
    private IngameUIUnitStatusController uiUnitStatusPrefab;
    [SerializeField]
    private IngameUINeutralMenuController uiNeutralMenuPrefab;
    private IngameUINeutralMenuController uiNeutralMenu;
    public MenuViewNavigation Navigation { get { return this.navigation; } }
    public IngameUINeutralMenuController UINeutralMenu { get { return this.uiNeutralMenu; } }
    /// <summary>
    /// Each call instantiates a new copy of the prefab and gives it a back-reference to this HUD;
    /// CreateUnitMenu and CreateUnitStatus work the same way.
    /// </summary>
    public IngameSkillMenuController CreateSkillMenu()
    {
        var obj = GameObjectHelper.Instantiate(this.skillMenuPrefab);
        obj.hud = this;

        return obj;
    }
    public IngameUIUnitMenuController CreateUnitMenu()
    {
        var obj = GameObjectHelper.Instantiate(this.uiUnitMenuPrefab);
        obj.hud = this;

        return obj;
    }
    public IngameUIUnitStatusController CreateUnitStatus()
    {
        var obj = GameObjectHelper.Instantiate(this.uiUnitStatusPrefab);
        obj.hud = this;

        return obj;
    }

    /// <summary>
    /// Unlike the other factories, this sets no hud reference; ShowMenu passes it to
    /// Navigation.PushView as the view factory.
    /// </summary>
    public IngameMenuController CreateMenu()
    {
        var obj = GameObjectHelper.Instantiate(this.ingameMenuPrefab);

        return obj;
    }

    public IngameScoreEffectController scoreEffectController;

    /// <summary>
    /// Set by OnTapSkipBtn, which also resets SkipCount to 0; cleared again by ClearBtnRequest.
    /// </summary>
    public bool IsSkipEnabled { get; set; }
    public int SkipCount { get; set; }

    /// <summary>
    /// Created in Setup, so adding before Setup throws NullReferenceException; AddRequestIfUnbusy
    /// keeps it to one pending tap request, while AddRequest appends without that check.
    /// </summary>
    public List<IngameUIRequest> requests;
    public UITouchController autoMoveBtn;

    /// <summary>
    /// Keeps eight text slots indexed by priority and shows only the non-empty slot with the
    /// highest index.
    /// </summary>
    public class GuideTextController
    {
        /// <summary>
        /// These constants are slot indices, so an UnmovableGuide text (1) hides a RoadGuide text
        /// (0) until the higher slot is cleared.
        /// </summary>
        public static class Layer
        {
            public const int RoadGuide = 0;
            public const int UnmovableGuide = 1;
        }

        IngameHudController parent;
        string[] texts;

        /// <summary>
        /// The priority must be 0 to 7 or the array index throws; null or empty clears the slot.
        /// Example: SetText("A", 0) then SetText("B", 1) shows B, and SetText(null, 1) brings back
        /// A.
        /// </summary>
        public void SetText(string text, int _priority)
        {
            this.texts[_priority] = text;
            this.RefleshText();
        }

        public string GetTopText()
        {
            // Scans from the top index down, so the first non-empty text found has the highest
            // priority.
            for (int i = this.texts.Length - 1; 0 <= i; i--)
            {
                var text = this.texts[i];
                if (string.IsNullOrEmpty(text))
                {
                    continue;
                }

                return text;
            }

            // Returned when every slot is null or empty; RefleshText then hides the mesh.
            return string.Empty;
        }

        public void RefleshText()
        {
            var topText = this.GetTopText();

            // Deactivates the guide mesh object instead of showing a blank string.
            if (string.IsNullOrEmpty(topText))
            {
                this.parent.guideTextTextMesh.gameObject.SetActive(false);
            }
            else
            {
                this.parent.guideTextTextMesh.gameObject.SetActive(true);
                this.parent.guideTextTextMesh.text = topText;
            }
        }

        public GuideTextController(IngameHudController _parent)
        {
            this.parent = _parent;

            this.texts = new string[8];
        }
    }

    public GuideTextController GuideText { get; private set; }


    public class UIButtonEnableController : MonoBehaviour
    {
        /// <summary>
        /// Each bit is one reason the button may be disabled. The button is enabled only when
        /// enableFlag equals Enable, which is Int32.MaxValue with all 31 non-sign bits set.
        /// </summary>
        [Flags]
        public enum EnEnableFlags
        {
            Default = 0x1,
            Tutorial = 0x2,

            Enable = Int32.MaxValue,
        }

        UITouchController uiTouch;
        bool isEnableColorChange;

        /// <summary>
        /// Starts with all bits set, so the button begins enabled until some flag is cleared.
        /// </summary>
        EnEnableFlags enableFlag = EnEnableFlags.Enable;

        class ColorTarget
        {
            public tk2dBaseSprite sprite;
            public Color32 baseColor;
        }

        List<ColorTarget>  targets;

        /// <summary>
        /// Use this instead of a plain AddComponent, because it sets uiTouch, which both SetEnable
        /// overloads read.
        /// </summary>
        public static UIButtonEnableController AddComponent(UITouchController uiItem, bool isEnableColorChange = true)
        {
            var controller = uiItem.gameObject.AddComponent<UIButtonEnableController>();
            controller.isEnableColorChange = isEnableColorChange;
            controller.uiTouch = uiItem;

            return controller;
        }

        /// <summary>
        /// Built lazily on the first real state change, so base colours are whatever the sprites
        /// show at that moment. Sprites on the touch object and all its children are collected.
        /// When isEnableColorChange is false, the list stays empty and only uiTouch.enabled is
        /// toggled.
        /// </summary>
        List<ColorTarget>  GetTargets()
        {
            if (this.targets == null)
            {
                this.targets = new List<ColorTarget>();

                if (this.isEnableColorChange)
                {
                    this.uiTouch.transform.ForEachChildrenWithSelf(
                        (obj) =>
                        {
                            var sprite = obj.GetComponent<tk2dBaseSprite>();
                            if (sprite == null)
                            {
                                return;
                            }

                            var t = new ColorTarget()
                            {
                                sprite = sprite,
                                baseColor = sprite.color
                            };

                            this.targets.Add(t);
                        }
                    );
                }
            }

            return this.targets;
        }

        /// <summary>
        /// Example: SetEnable(Tutorial, false) clears bit 0x2, so the mask no longer equals Enable
        /// and the button is disabled. SetEnable(Tutorial, true) restores it and enables the
        /// button. If both Default and Tutorial are cleared, both must be set again.
        /// </summary>
        public void SetEnable(EnEnableFlags flags, bool isEnable)
        {
            if (isEnable)
            {
                this.enableFlag |= flags;
            }
            else
            {
                this.enableFlag &= ~flags;
            }

            this.SetEnable(this.enableFlag == EnEnableFlags.Enable);

        }
        /// <summary>
        /// Returns early when the state is unchanged, so colours are never darkened twice. Calling
        /// this overload directly leaves enableFlag untouched, and the next flags call recomputes
        /// the state from the mask alone.
        /// </summary>
        public void SetEnable(bool isEnable)
        {
            if (this.uiTouch.enabled == isEnable)
            {
                return;
            }

            this.uiTouch.enabled = isEnable;
            var targets = this.GetTargets();
            for (int i = 0; i < targets.Count; i++)
            {
                var t = targets[i];
                if (isEnable)
                {
                    t.sprite.color = t.baseColor;
                }
                else
                {
                    // Moves each channel halfway toward opaque black, truncating to a byte. For
                    // example, base (200, 100, 50, 128) becomes (100, 50, 25, 191).
                    t.sprite.color = Color32.Lerp(t.baseColor, new Color32(0, 0, 0, 255), 0.5f);
                }
            }
        }
    }

    [SerializeField]
    public UIUnit2BaseController baseDeckUnit;
    Vector3 deckUnitBasePos;

    [SerializeField]
    public IngameGrayScreenController grayScreenForUI;

    public void Setup(IngameSceneController scene)
    {
        // Must come first, because ClearBtnRequest at the end of Setup and every later AddRequest
        // need the list.
        this.requests = new List<IngameUIRequest>();

        this.uiNeutralMenu = GameObjectHelper.Instantiate(this.uiNeutralMenuPrefab);
        // The neutral menu becomes the first view on the navigation stack. The second delegate
        // runs its Setup and gives it and its unit group this HUD as their hud.
        this.Navigation.PushView(
            () => {
                return this.uiNeutralMenu;
            },
            (_) => {
                this.uiNeutralMenu.Setup();
                this.uiNeutralMenu.uiUnitGroup.hud = this;
                this.uiNeutralMenu.hud = this;
            }
        );

        this.GotCoinCount = IngameUIIntTextMeshController.AddComponentTo(this.gotCoinCountTm.gameObject);
        this.GotUnitCount = IngameUIIntTextMeshController.AddComponentTo(this.gotUnitCountTm.gameObject);
        this.GotItemCount = IngameUIIntTextMeshController.AddComponentTo(this.gotItemCountTm.gameObject);
        this.GotScoreCount = IngameUIIntTextMeshController.AddComponentTo(this.gotScoreCountTm.gameObject);

        this.blockNameText = AnyTextMeshController.GetOrAddComponent(this.blockNameTextObj);
        this.nowFloorText = AnyTextMeshController.GetOrAddComponent(this.nowFloorTextObj);
        this.baseFloorText = AnyTextMeshController.GetOrAddComponent(this.baseFloorTextObj);

        // Chooses between showing the score and showing the block name from the quest type of the
        // prepared stage; SettingHeaderDisplay applies that choice.
        this.IsScoreDiaplay = Defs.QuestType.IsEnableScore(SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.QuestType);
        this.SettingHeaderDisplay(IsScoreDiaplay);

        //基本非表示でいいかな
        this.minimap = this.minimapPrefab.GetComponentFromChild<IngameMiniMapController>();
        this.minimap.transform.localPosition = new Vector3(-600, -600, 0);
        this.minimap.Setup(scene);
        this.minimap.gameObject.SetActive(false);
        // Puts the minimap on this HUD's layer so the UI camera setup that shows the HUD also
        // covers it.
        IngameHelper.SetLayerParams2(minimap.gameObject, gameObject.layer, "Ingame");

        // Loads the combo counter prefab by path and parents it to the upper anchor at local (60,
        // 340, 10).
        this.combo = GameObjectHelper.Instantiate(GameObjectHelper.GetPrefab<IngameUI_ComboCountController>("Prefabs/Scene/Ingame/combo"));
        this.combo.transform.parent = this.anchorUpper;
        this.combo.transform.localPosition = new Vector3(60, 340, 10);

        this.guideTextObj.SetActive(true);
        this.GuideText = new GuideTextController(this);
        // Every slot is still empty here, so this refresh hides the guide mesh that was just
        // activated.
        this.GuideText.RefleshText();

        // Both wrappers must exist before SetEnableHudButtons is called.
        this.menuBtnEnable = UIButtonEnableController.AddComponent(this.menuBtn);
        this.infoBtnEnable = UIButtonEnableController.AddComponent(this.infoBtn);

        this.menuBtn.onClick += this.OnTapMenuBtn;
        this.infoBtn.onClick += this.OnTapInfoBtn;


        this.autoMoveBtn.SetInputLockSecToShort();
        this.autoMoveBtn.onClick += this.OnTapAutoMoveBtn;                

        var scene_ = scene;
        // The scene is captured for these closures. Retire adds the PlayerRetire end flag before
        // switching the scene state machine. Suspend notifies the scene, fades out and starts the
        // Menu scene. ShowSubMenu hands both closures to the dialog.
        this.whenRetire = () => {
            scene_.rule.endFlags |= IngameSceneController.EnEndFlags.PlayerRetire;
            scene_.sm.SwitchState(4096);
        };
        this.whenSuspend = () => {
            scene_.GameSuspended();
            SingletonMonoBehaviour<FadeManager>.Instance.Fadeout();
            SingletonMonoBehaviour<SceneManager>.Instance.StartScene(Constants.Scene.Menu);
        };

        this.scoreEffectController.Setup(this);


        this.IsAutoMoveInRoadEnabled = true;

        // Starts with no pending request and skip turned off.
        this.ClearBtnRequest();

    }

    void OnTapSkipBtn(tk2dUIItem item)
    {
        SoundManager.Instance.PlayOK();
        this.IsSkipEnabled = true;
        this.SkipCount = 0;
    }

    /// <summary>
    /// Toggles the scene-wide auto-move flag; this HUD keeps no copy of it.
    /// </summary>
    void OnTapAutoMoveBtn()
    {
        var flag = IngameSceneController.Instance.IsAutoMoveNow;
        IngameSceneController.Instance.IsAutoMoveNow = !flag;
    }

    void OnTapUnitChangeBtn(tk2dUIItem item)
    {
        SoundManager.Instance.PlayOK();
        // Queued only when no other request is pending; otherwise the tap is ignored.
        this.AddRequestIfUnbusy(new IngameUIRequest.UnitChange(0));
    }

    /// <summary>
    /// When Navigation.IsNoStack is true, the sub menu is deferred as a queued request, and it is
    /// dropped if one is already pending. Otherwise the dialog opens immediately.
    /// </summary>
    void OnTapMenuBtn()
    {
        if (this.Navigation.IsNoStack)
        {
            this.AddRequestIfUnbusy(new IngameUIRequest.ShowSubMenu());
        }
        else
        {
            this.ShowSubMenu();
        }
    }

    void OnTapInfoBtn()
    {
        if (this.Navigation.IsNoStack)
        {
            this.AddRequestIfUnbusy(new IngameUIRequest.ShowMenu());
        }
        else
        {
            this.ShowMenu();
        }
    }

    /// <summary>
    /// Flips the move type in the saved user config and marks the save data dirty before the
    /// neutral menu redraws the button sprite.
    /// </summary>
    void OnTapMoveTypeBtn()
    {
        SoundManager.Instance.PlaySelect();
        SaveManager.Instance.SaveData.userConfig.SwitchMoveType();
        SaveManager.Instance.IsDirtySaveData = true;
        this.RefleshMoveTypeBtnSprite();
    }

    public bool IsScoreDiaplay { get; set; }

    /// <summary>
    /// Exactly one of the two header parts is visible: the score label and score count, or the
    /// block name.
    /// </summary>
    public void SettingHeaderDisplay(bool isScore)
    {
        if (isScore)
        {
            this.scoreLabel.gameObject.SetActive(true);
            this.gotScoreCountTm.gameObject.SetActive(true);
            this.blockNameTextObj.SetActive(false);
        }
        else
        {
            this.scoreLabel.gameObject.SetActive(false);
            this.gotScoreCountTm.gameObject.SetActive(false);
            this.blockNameTextObj.SetActive(true);
        }
    }

    public void ShowSubMenu()
    {
        SoundManager.Instance.PlayOK();
        SingletonMonoBehaviour<DialogManager>.Instance.ShowIngameSubMenuDialog(this.whenRetire, this.whenSuspend);
    }

    public bool IsAutoMoveInRoadEnabled { get; set; }

    /// <summary>
    /// Before the menu view is pushed, this clears IsRotateWithNavigation, checks the missions of
    /// the current quest sector and refreshes progress, so the menu reflects the current state.
    /// </summary>
    public void ShowMenu()
    {
        SoundManager.Instance.PlayOK();
        IsRotateWithNavigation = false;

        var missionModels = SingletonMonoBehaviour<UserManager>.Instance.User.GetMissionsByQuestSectorId(SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.XquestSectorId);
        IngameSceneController.CheckPlayerMissions(missionModels, true);
        IngameSceneController.Instance.RefleshIngameProgress();

        this.Navigation.PushView(
            this.CreateMenu,
            (baseView) =>
            {
                var view = (IngameMenuController)baseView;
                var unitGroup = IngameSceneController.Instance.unitManager.ownUnitGroup;
                var progress = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress;
                view.SetupForIngame(
                    progress,
                    unitGroup,
                    () => {},
                    (obj) => {
                        // Moves each object the menu creates onto the Menu layer, so it renders
                        // with the menu rather than with the in-game view.
                        IngameHelper.SetLayerParams2(obj, UnityEngine.LayerMask.NameToLayer("Menu"), "Menu");
                    }
                );
            }
        );
    }

    public void ShowLog(string gameLog)
    {
        this.logController.LogSetup(gameLog);
    }

    public void SetActiveAutoMoveBtn(bool value)
    {
        this.autoMoveBtn.gameObject.SetActive(value);
    }

    public void SetActiveHeaderMenu(bool value)
    {
        headerMenuObj.SetActive(value);
    }

    public void ClearBtnRequest()
    {
        this.requests.Clear();
        this.IsSkipEnabled = false;
    }
    /// <summary>
    /// Allows at most one pending request: if any request is already queued, the new one is
    /// discarded rather than added behind it.
    /// </summary>
    public void AddRequestIfUnbusy(IngameUIRequest _request)
    {
        if (0 < this.requests.Count)
        {
            return;
        }
        
        this.AddRequest(_request);
    }

    public void AddRequest(IngameUIRequest _request)
    {
        this.requests.Add(_request);
    }

    /// <summary>
    /// Delegates to the neutral menu created in Setup and throws if Setup has not run;
    /// RefleshMoveTypeBtnSprite works the same way.
    /// </summary>
    public void RefleshSpeedBtnSprite()
    {
        this.uiNeutralMenu.RefleshSpeedBtnSprite();
    }

    public void RefleshMoveTypeBtnSprite()
    {
        this.uiNeutralMenu.RefleshMoveTypeBtnSprite();
    }

    /// <summary>
    /// Passes the new score total to the score effect controller, which was given this HUD in
    /// Setup.
    /// </summary>
    public void AddHeaderScoreWithEffect(int after)
    {
        this.scoreEffectController.AddHeaderScoreEffect(after);
    }

    Action whenRetire;

    Action whenSuspend;

    public bool IsRotateWithNavigation { get; set; }

    public bool IsRotateTextActive
    {
        get
        {
            // Reads activeSelf, so this is true even while a parent of the object is inactive.
            return this.rotateTextObj.activeSelf;
        }
        set
        {
            this.rotateTextObj.SetActive(value);
        }
    }

    /// <summary>
    /// Uses the bool overload, which bypasses the flag mask of each wrapper.
    /// </summary>
    public void SetEnableHudButtons(bool value)
    {
        this.menuBtnEnable.SetEnable(value);
        this.infoBtnEnable.SetEnable(value);
    }

}
