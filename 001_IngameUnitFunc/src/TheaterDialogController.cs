/*
 * Plays a scripted dialog scene. Setup loads a story's script rows, and UpdatePage runs the row at
 * nowPage through ExecComand, which dispatches to the sprite, text, background, darkness, sound
 * and wait handlers. NextTrigger either advances to the next row or, past the last one, destroys
 * the background texture, restores the BGM captured in Awake and hides the dialog with the
 * completion callback. SetupForSimpleText runs a second mode that pages through a plain list of
 * strings under one name. The active state of screenBtnObj acts as a busy flag: effect coroutines
 * switch it off, and that blocks both auto-chaining and skip advances until they call NextTrigger
 * themselves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TheaterDialogController : DialogController
{
    /// <summary>
    /// Index of the left slot in charaSprites, faceSprites, nameLabels and imageBasePoses.
    /// </summary>
    private const int IndexLeft = 0;
    /// <summary>
    /// Index of the right slot in the same per-side arrays.
    /// </summary>
    private const int IndexRight = 1;

    /// <summary>
    /// Seconds between automatic advances in skip mode; Update compares the summed frame time
    /// against this value.
    /// </summary>
    public float skipIntervalSec = 0.1f;

    /// <summary>
    /// BGM id captured in Awake; NextTrigger plays it again at the end only if the script changed
    /// the music.
    /// </summary>
    private int lastPlayBgmIdInStory;
    private TheaterStoryMasterModel storyMaster;
    /// <summary>
    /// Script rows indexed by nowPage; allScriptCount mirrors its length.
    /// </summary>
    private TheaterScriptMasterModel[] scriptDataList;

    /// characs
    [SerializeField]
    private GameObject textBox;
    [SerializeField]
    private TextMeshController[] nameLabels;
    [SerializeField]
    private TextMeshController textLabel;
    [SerializeField]
    private GameObject[] charaSpriteObjects;
    [SerializeField]
    private GameObject[] faceSpriteObjects;

    /// <summary>
    /// Parallel to charaSpriteObjects and filled in Awake, so the same index addresses the object
    /// and its tk2d sprite.
    /// </summary>
    private tk2dBaseSprite[] charaSprites;
    private tk2dBaseSprite[] faceSprites;

    /// SkipControl
    [SerializeField]
    private GameObject screenBtnObj;
    [SerializeField]
    private GameObject skipBtn;
    [SerializeField]
    private GameObject endMark;
    [SerializeField]
    private tk2dSprite skipIcon;

    [SerializeField]
    private GameObject bgSpriteObj;
    private SpriteRenderer bgSprite;
    [SerializeField]
    private tk2dBaseSprite darkScreenSprite;
    [SerializeField]
    private tk2dBaseSprite baseScreenSprite;

    /// 各配置場所 数量は Character数+1
    [SerializeField]
    private GameObject bottomAnchor;
    /// <summary>
    /// Rest positions with charaSpriteObjects.Length + 1 slots, the last holding the background.
    /// GetSpriteIndexByTargetId returns 2 for Bg, so the two only line up when there are exactly
    /// two character objects.
    /// </summary>
    private Vector3[] imageBasePoses;
    
    /// <summary>
    /// Toggled by TriggerSkip; it also shortens fades, slides, waits and darkening.
    /// </summary>
    private bool isSkipMode = false;
    /// <summary>
    /// True while a text page is waiting for a tap. ComandSetText and SetTextForSimple set it, and
    /// NextTrigger clears it on advance; Update shows the end mark only while it is true and the
    /// screen button is active.
    /// </summary>
    private bool isWait = false;
    /// <summary>
    /// Time gathered toward the next skip advance; it is reset only when an advance actually
    /// happens.
    /// </summary>
    private float skipSec = 0f;

    private int allScriptCount;
    private int nowPage;

    /// Simple Mode
    private bool isSimpleTextMode = false;
    /// <summary>
    /// Number of strings in simple mode; NextTrigger compares nowPageSimple + 1 against it.
    /// </summary>
    private int allTextCount;
    private int nowPageSimple;
    private string nameText = string.Empty;
    private List<string> simpleTexts = new List<string>();
    private Action onComplete;

    //
    // initialize
    //
    protected override void Awake()
    {
        // Runs the base dialog setup before any sprite lookups.
        base.Awake();

        charaSprites = new tk2dBaseSprite[charaSpriteObjects.Length];
        faceSprites = new tk2dBaseSprite[faceSpriteObjects.Length];
        // One extra slot beyond the character objects for the background position.
        imageBasePoses = new Vector3[charaSpriteObjects.Length + 1];

        for (int i = 0; i < charaSpriteObjects.Length; ++i)
        {
            var sprite = charaSpriteObjects[i];
            charaSprites[i] = sprite.GetComponentWithAssert<tk2dBaseSprite>();
            // The inspector position becomes the rest position that RefreshSprite restores and
            // Routine_SlideEffect slides back to.
            imageBasePoses[i] = sprite.transform.localPosition;
        }

        for (int i = 0; i < faceSpriteObjects.Length; ++i)
        {
            var sprite = faceSpriteObjects[i];
            faceSprites[i] = sprite.GetComponentWithAssert<tk2dBaseSprite>();
        }

        bgSprite = bgSpriteObj.GetComponent<SpriteRenderer>();
        // The background's rest position goes in the last slot.
        imageBasePoses[charaSpriteObjects.Length] = bgSpriteObj.transform.localPosition;

        // Captured here rather than in Setup, so the restored BGM is whatever played when this
        // component woke.
        lastPlayBgmIdInStory = SoundManager.Instance.LastPlayBgmId;
    }

    //
    // settings
    //
    public void Setup(int storyId, Action _onComplete = null)
    {
        onComplete = _onComplete;
        // Moves the bottom anchor back to the local origin before the story starts.
        bottomAnchor.transform.localPosition = Vector3.zero;

        var storyMaster = MasterManager.Instance.GetTheaterStory(storyId);
        scriptDataList = storyMaster.Scripts;

        isWait = false;
        allScriptCount = scriptDataList.Length;

        // Clears all text, hides every character, face and background renderer, and makes the dark
        // screen transparent.
        ComandReset(ResetTarget.Setup);

        // Runs the first row; rows that need no tap chain on from here within the same call.
        UpdatePage();
    }

    public void SetupForSimpleText(List<string> _simpleTexts, string _nameText, int imageSourceUnitid, Action _onComplete = null)
    {
        onComplete = _onComplete;
        ComandReset(ResetTarget.Setup);

        allTextCount = _simpleTexts.Count;
        nowPageSimple = 0;
        nameText = _nameText;
        // Keeps the caller's list object itself, so changes the caller makes to it afterwards are
        // what later pages show.
        simpleTexts = _simpleTexts;

        // An id of 0 means no portrait is shown.
        if (imageSourceUnitid != 0)
        {
            SetUnitImageForSimple(imageSourceUnitid);
        }
        // Simple mode hides the skip button.
        skipBtn.SetActive(false);

        isWait = false;
        // NextTrigger reads this flag to choose the simple-mode counter over nowPage. The list
        // must not be empty, because index 0 is read on the next line.
        isSimpleTextMode = true;
        SetTextForSimple(_simpleTexts[nowPageSimple], _nameText);
    }

    private void SetTextForSimple(string text, string nameText)
    {
        var textBoxLabel = GetTextMeshByTargetId(ComandTarget.TextBox);
        var nameLabel = GetTextMeshByTargetId(ComandTarget.NameL);
        // The text passes through InsertReternForMultiLine with 23 before display. The name goes
        // to the NameL label, which is nameLabels[IndexLeft].
        textBoxLabel.Text = text.InsertReternForMultiLine(23);
        nameLabel.Text = nameText;

        // Every simple page waits for a tap.
        isWait = true;
    }

    private void SetUnitImageForSimple(int unitId)
    {
        var unitMaster = SingletonMonoBehaviour<UnitManager>.Instance.UnitMasters.GetOrNullWithAssert(unitId);
        var unitName = unitMaster.ThumbnailName;
        var sheetName = ResourceHelper.GetUnitThumbnailSpriteCollectionName(unitId);

        // キャラクター読み込み
        BundleSpriteSwitcher.AddComponentTo(charaSprites[IndexRight]).SwitchJust(sheetName, unitName);
        // Resets the right slot's color, position and scale, then shrinks the body to 0.7 as a
        // unit illustration.
        RefreshSprite(ComandTarget.CharaR, SpriteType.Unit);
        SpriteVisible(ComandTarget.CharaR, true);
    }

    void Update()
    {
        var isScreenBtnOn = screenBtnObj.activeSelf;
        if (isWait && isScreenBtnOn)
        {
            // Writes enabled only when it changes, so the component is not written every frame.
            if (!endMark.GetComponent<Renderer>().enabled)
            {
                endMark.GetComponent<Renderer>().enabled = true;
            }

            var mark = endMark.GetComponent<tk2dSprite>();
            // The mark fades between opaque and transparent once every 0.7 s.
            FlashingSprite(mark, 0.7f);
        }
        else
        {
            if (endMark.GetComponent<Renderer>().enabled)
            {
                endMark.GetComponent<Renderer>().enabled = false;
            }
        }

        if (isSkipMode)
        {
            FlashingSprite(skipIcon, 0.1f);
            skipSec += Time.deltaTime;

            // Time keeps building while the screen button is off. So right after an effect
            // re-enables the button, the next frame advances immediately. At 60 fps with the
            // default 0.1 s, this works out to an advance roughly every six or seven frames.
            if (skipSec >= skipIntervalSec)
            {
                if (isScreenBtnOn)
                {
                    NextTrigger();
                    skipSec = 0f;
                }
            }
        }
    }

    /// <summary>
    /// 現在のページを更新
    /// </summary>
    private void UpdatePage()
    {
        // A null row is taken as meaning all rows have been shown. NextTrigger then finds no next
        // page and ends the story.
        var script = scriptDataList.GetOrNullWithAssert(nowPage);

        if (script == null) // 表示対象をすべて表示し終わった場合
        {
            NextTrigger();
        }
        else
        {
            ExecComand(script); // 表示命令

            // Rows chain on recursively within one call unless they wait. A text-box SetText row
            // waits for a tap, and a LoadTgt row already calls NextTrigger itself, so chaining it
            // too would skip a row. An inactive screen button means a coroutine will advance
            // later. For example, Show(no effect), SetText NameL, SetText TextBox run back to back
            // and stop on the third.
            bool isWaitTextEvent = (script.cmdId == ScriptCommand.SetText) && (script.cmdInt1 == ComandTarget.TextBox);
            bool isWaitLoadEvent = script.cmdId == ScriptCommand.LoadTgt;
            bool isScreenBtnOn = screenBtnObj.activeSelf;
            if (!isWaitTextEvent && !isWaitLoadEvent && isScreenBtnOn)
            {
                NextTrigger();
            }
        }
    }

    /// <summary>
    /// シナリオの次へ
    /// </summary>
    private void NextTrigger()
    {
        // Normal-mode test. With 3 rows and nowPage 2, 3 < 3 is false and the story ends.
        var isExistNextPage = (nowPage + 1) < allScriptCount;
        if (isSimpleTextMode)
        {
            isExistNextPage = (nowPageSimple + 1) < allTextCount;
        }
        // At most one of these two flags is true; each belongs to one mode.
        var isExistNextPageNormal = isSimpleTextMode ? false : isExistNextPage;
        var isExistNextPageSimple = !isSimpleTextMode ? false : isExistNextPage;

        if (!isExistNextPage)
        {
            // While the hide is in progress, repeated calls (for example skip-mode ticks) do not
            // repeat the teardown.
            if (!DialogManager.Instance.IsHiding)
            {
                if (bgSprite.sprite != null)
                {
                    // 背景画像を破棄
                    DestroyImmediate(bgSprite.sprite.texture);
                    // Both the sprite and its texture were created at runtime by ComandLoadTarget,
                    // so both are destroyed here.
                    DestroyImmediate(bgSprite.sprite);
                }

                if (lastPlayBgmIdInStory != SoundManager.Instance.LastPlayBgmId)
                {
                    // 曲をシナリオ前の状態に戻す
                    SoundManager.Instance.PlayMusic(lastPlayBgmIdInStory);
                }
                // onComplete is handed to the dialog manager's hide.
                DialogManager.Instance.HideJust(onComplete);
            }
        }
        else if (isExistNextPageNormal)
        {
            // Clearing isWait first hides the end mark until the next text row sets it again.
            isWait = false;
            nowPage++;
            UpdatePage();
        }
        else if (isExistNextPageSimple)
        {
            isWait = false;
            // Moves the simple-mode counter to the next string and shows it.
            nowPageSimple++;
            SetTextForSimple(simpleTexts[nowPageSimple], nameText);
        }
    }

    /// <summary>
    /// 指定コマンドを実行する
    /// </summary>
    /// <param name="script"></param>
    private void ExecComand(TheaterScriptMasterModel script)
    {
        // cmdInt1, cmdInt2 and cmdStr1 mean different things per command. An unknown cmdId does
        // nothing, and UpdatePage then chains past it if the button is active.
        switch (script.cmdId)
        {
            case ScriptCommand.BaseCustom: // 背景変更
                int baseType = script.cmdInt1;
                ComandBaseCustom(baseType);
                break;
            case ScriptCommand.Reset:   // リセット
                int resetTargetId = script.cmdInt1;
                ComandReset(resetTargetId);
                break;
            case ScriptCommand.LoadTgt: // 登録
                ComandLoadTarget(script);
                break;
            case ScriptCommand.Show:    // 表示
                ComandShow(script);
                break;
            case ScriptCommand.Hide:    // 非表示
                ComandHide(script);
                break;
            case ScriptCommand.SetText: // テキスト表示
                ComandSetText(script);
                break;
            case ScriptCommand.Focus:   // 注目対象を指定
                ComandFocus(script);
                break;
            case ScriptCommand.Darkness:
                ComandDarkScreen(script);
                break;
            case ScriptCommand.PlaySound:
                ComandPlaySound(script);
                break;
            case ScriptCommand.Wait:
                ComandWait(script);
                break;
        }
    }

    /// <summary>
    /// スキップ切り替え
    /// </summary>
    private void TriggerSkip()
    {
        // While on, Update auto-advances, and fade, slide, wait and darken durations shrink.
        isSkipMode = !isSkipMode;
    }

    //
    // update etc
    //

    /// <summary>
    /// テキスト・キャラクター・背景のリセット
    /// </summary>
    /// <param name="resetTargetId"></param>
    private void ComandReset(int resetTargetId)
    {
        // Setup and All both clear text, images and background; Setup additionally makes the dark
        // screen transparent.
        bool isTargetText = resetTargetId == ResetTarget.Text;
        bool isTargetImage = resetTargetId == ResetTarget.Image;
        bool isTargetBg = resetTargetId == ResetTarget.Bg;
        bool isTargetAll = resetTargetId == ResetTarget.All || resetTargetId == ResetTarget.Setup;

        if (isTargetText || isTargetAll)
        {
            textLabel.Text = string.Empty;
            nameLabels[IndexLeft].Text = string.Empty;
            nameLabels[IndexRight].Text = string.Empty;
        }

        if (isTargetImage || isTargetAll)
        {
            for (int i = 0; i < charaSpriteObjects.Length; ++i)
            {
                // Only the renderers are disabled; the loaded sprites remain assigned.
                charaSpriteObjects[i].GetComponent<Renderer>().enabled = false;
            }

            for (int i = 0; i < faceSpriteObjects.Length; ++i)
            {
                faceSpriteObjects[i].GetComponent<Renderer>().enabled = false;
            }
        }

        if (isTargetBg || isTargetAll)
        {
            bgSprite.GetComponent<Renderer>().enabled = false;
        }

        if (resetTargetId == ResetTarget.Setup)
        {
            // Alpha 0 makes later fades on the dark screen start from transparent.
            darkScreenSprite.color = new Color(0, 0, 0, 0);
        }
    }

    /// <summary>
    /// 画像をAssetBundle or ローカルから読み込み
    /// </summary>
    /// <param name="script"></param>
    private void ComandLoadTarget(TheaterScriptMasterModel script)
    {
        // cmdInt1 is the target id, cmdInt2 the SpriteType and cmdStr1 the sprite or file name.
        int spriteType = script.cmdInt2;
        int targetId = script.cmdInt1;
        int targetIndex = GetSpriteIndexByTargetId(targetId);
        switch (spriteType)
        {
            case SpriteType.Npc:    // ○ 立ち絵読み込み
                // The target is hidden before its sprite is swapped.
                SpriteVisible(targetId, false);

                var npcSpriteName = script.cmdStr1;
                var npcSheetName = ResourceHelper.GetNpcSpriteCollectionName(npcSpriteName);

                var npcSprite = charaSprites[targetIndex];
                BundleSpriteSwitcher.AddComponentTo(npcSprite).SwitchJust(npcSheetName, npcSpriteName);
                RefreshSprite(targetId, spriteType);
                break;
            case SpriteType.Unit:    // ○ キャラ読み込み
                // cmdStr1 holds the unit id; text that cannot be parsed gives 0.
                int unitId = StringHelper.GetIntOr(script.cmdStr1, 0);
                var unitMaster = SingletonMonoBehaviour<UnitManager>.Instance.UnitMasters.GetOrNullWithAssert(unitId);
                // A missing unit skips loading but still falls through to the hide and advance
                // below.
                if (unitMaster == null)
                {
                    break;
                }
                var unitName = unitMaster.ThumbnailName;
                var sheetName = ResourceHelper.GetUnitThumbnailSpriteCollectionName(unitId);

                var unitSprite = charaSprites[targetIndex];
                BundleSpriteSwitcher.AddComponentTo(unitSprite).SwitchJust(sheetName, unitName);
                RefreshSprite(targetId, spriteType);
                break;
            case SpriteType.CharaFace:    // ○ 表情読み込み
                SpriteVisible(targetId, false);

                var spriteFaceName = script.cmdStr1;
                var sheetFaceName = ResourceHelper.GetNpcSpriteCollectionName(spriteFaceName);
                // GetFaceBaseName keeps the first 15 characters, so a face name shorter than 15
                // throws there.
                SetFacePosition(GetFaceBaseName(spriteFaceName), targetIndex);

                var faceSprite = faceSprites[targetIndex];
                BundleSpriteSwitcher.AddComponentTo(faceSprite).SwitchJust(sheetFaceName, spriteFaceName);
                // Passing SpriteType.Npc resets the body sprite's scale to 1.
                RefreshSprite(targetId, 1); // Faceは常に1
                break;
            case SpriteType.Bg:    // ○ 背景読み込み
                var bgName = script.cmdStr1;
                var tx = LoadTexture2DFromAb(bgName);

                // Pivot (0.5, 0) anchors the image at its bottom center. With 0.8 pixels per unit,
                // a 1024-pixel-wide image spans 1280 units.
                float defaultPixelsToUnit = 0.8f;
                var sp = Sprite.Create(tx, new Rect(0, 0, tx.width, tx.height), new Vector2(0.5f, 0), defaultPixelsToUnit);
                // The new sprite replaces the previous one in the renderer.
                this.bgSprite.sprite = sp;

                break;
        }

        // Every load leaves the target hidden; a later Show row makes it visible.
        SpriteVisible(targetId, false);

        // Load rows advance on their own, which is why UpdatePage leaves them out of its chaining.
        NextTrigger();
    }

    /// <summary>
    /// ab内の深度情報が付加されたpngから画像Textureを一時生成する
    /// 外部でUnloadが必要
    /// Resourcesと異なり、AssetがUnloadされるとパフォーマンスが激しく落ちるため
    /// 画像透過を適用したい場合はこちらを使わねばならない
    /// </summary>
    public static Texture2D LoadTexture2DFromAb(string baseFileName)
    {
        // The 4x4 texture is a placeholder that LoadImage resizes to the decoded image. If neither
        // file exists, the blank 4x4 texture is returned. The caller owns the result and must
        // destroy it.
        var dummyTx = new Texture2D(4, 4, TextureFormat.ARGB32, false);
        var textAsset = (TextAsset)null;
        if (textAsset == null)
        {
            // The PNG form is tried first, and the JPEG form only if no PNG exists.
            var fileName = baseFileName + ".png.bytes";
            if (SingletonMonoBehaviour<AssetBundleManager>.Instance.HasResource(fileName))
            {
                textAsset = SingletonMonoBehaviour<AssetBundleManager>.Instance.GetOrNull<TextAsset>(fileName);
            }
        }
        if (textAsset == null)
        {
            var fileName = baseFileName + ".jpg.bytes";
            if (SingletonMonoBehaviour<AssetBundleManager>.Instance.HasResource(fileName))
            {
                textAsset = SingletonMonoBehaviour<AssetBundleManager>.Instance.GetOrNull<TextAsset>(fileName);
            }
        }
        if (textAsset != null)
        {
            dummyTx.LoadImage(textAsset.bytes);
            SingletonMonoBehaviour<AssetBundleManager>.Instance.Unload(ref textAsset);
            Resources.UnloadAsset(textAsset); // global.resにも登録があるテクスチャを参照しているかもしれないため
        }

        // Uploads the pixels to the GPU before the texture is used.
        dummyTx.Apply();
        return dummyTx;
    }

    /// <summary>
    /// Resources内の深度情報が付加されたpngから画像Textureを生成する
    /// </summary>
    public static Texture2D LoadTexture2DFromLocal(string baseFileName)
    {
        // Resources paths omit the final extension, so baseFileName + ".png" resolves to a
        // TextAsset stored as a .png.bytes file. Unlike the bundle version, nothing is unloaded
        // here.
        var dummyTx = new Texture2D(4, 4, TextureFormat.ARGB32, false);
        var textAsset = (TextAsset)null;
        if (textAsset == null)
        {
            var fileName = baseFileName + ".png";
            textAsset = Resources.Load<TextAsset>(fileName);
        }
        if (textAsset == null)
        {
            var fileName = baseFileName + ".jpg";
            textAsset = Resources.Load<TextAsset>(fileName);
        }
        if (textAsset != null)
        {
            dummyTx.LoadImage(textAsset.bytes);
        }

        dummyTx.Apply();
        return dummyTx;
    }

    /// <summary>
    /// 表示
    /// </summary>
    /// <param name="script"></param>
    private void ComandShow(TheaterScriptMasterModel script)
    {
        int targetId = script.cmdInt1;
        int eventType = script.cmdInt2;

        int targetIndex = GetSpriteIndexByTargetId(targetId);

        tk2dBaseSprite sprite = null;
        SpriteRenderer spriteRenderer = null;
        GameObject spriteObj = null;

        // Opaque white by default. A fade starts from alpha 0, and Routine_FadeEffect then fades
        // toward 1 because the start alpha is below 1.
        var alphaZeroColor = new Color(1, 1, 1, 1);
        if (eventType == EventType.Fade)
        {
            alphaZeroColor = new Color(1, 1, 1, 0);
        }
        // 表示値をアルファ0に設定
        if (targetId == ComandTarget.CharaL || targetId == ComandTarget.CharaR)
        {
            sprite = charaSprites[targetIndex];
            spriteObj = charaSpriteObjects[targetIndex];
            sprite.color = alphaZeroColor;
        }
        else if (targetId == ComandTarget.Bg)
        {
            spriteRenderer = bgSprite;
            spriteObj = bgSpriteObj;
            spriteRenderer.color = alphaZeroColor;
        }

        switch (eventType)
        {
            case EventType.Fade:   // ○ 演出あり フェードイン表示
                SpriteVisible(targetId, true);
                StartCoroutine(Routine_Event(script, eventType));
                break;
            case EventType.Slide:  // ○ 演出あり スライドイン表示
                // Places the right slot 720 units to the right and other slots 720 to the left.
                // Routine_SlideEffect then sees a position off its base and slides it back.
                float x = targetIndex == IndexRight ? 720f : -720f;
                spriteObj.transform.SetLocalPositionX(x);

                SpriteVisible(targetId, true);
                StartCoroutine(Routine_Event(script, eventType));
                break;
            default:
                // With no effect, the target simply appears at the full alpha set above.
                SpriteVisible(targetId, true);
                break;
        }
    }

    /// <summary>
    /// 非表示
    /// </summary>
    /// <param name="script"></param>
    private void ComandHide(TheaterScriptMasterModel script)
    {
        int eventType = script.cmdInt2;

        switch (eventType)
        {
            // Starting at alpha 1, the fade runs to 0. The renderer stays enabled but transparent.
            case EventType.Fade:   // ○ 演出あり フェードアウト表示
                StartCoroutine(Routine_Event(script, eventType));
                break;
            // Starting at its base position, the sprite slides 720 units outward and stays there.
            case EventType.Slide:  // ○ 演出あり スライドアウト表示
                StartCoroutine(Routine_Event(script, eventType));
                break;
            default:
                // Only the no-effect case disables the renderer.
                SpriteVisible(script.cmdInt1, false);
                break;
        }
    }

    /// <summary>
    /// テキスト表示
    /// </summary>
    /// <param name="script"></param>
    private void ComandSetText(TheaterScriptMasterModel script)
    {
        var targetLabel = GetTextMeshByTargetId(script.cmdInt1);
        if (targetLabel != null)
        {
            var text = script.cmdStr1;
            // The user name replaces the placeholder, wrapped in a color tag.
            text = text.Replace("${playerName}", "<color=#ccf>" + UserManager.Instance.UserName + "</color>");
            targetLabel.Text = text;
        }

        // Set for every text row, even name labels or unknown targets. UpdatePage only stops
        // chaining for the text box, and NextTrigger clears the flag again.
        isWait = true;
    }

    /// <summary>
    /// 対象を注目する
    /// </summary>
    /// <param name="script"></param>
    private void ComandFocus(TheaterScriptMasterModel script)
    {
        // 注目していない人を暗くする色
        Color unFocusColor = new Color(0.5f, 0.5f, 0.5f);
        // 注目していない人を小さくする倍率
        Vector3 unFoucsScale = new Vector3(0.9f, 0.9f, 0.9f);

        int focusTargetId = 0;
        int unFocusTargetId = 0;
        // FocusType.LeftFocus and RightFocus equal ComandTarget.CharaL and CharaR (1 and 2), so
        // they are passed directly as target ids below.
        int focusType = script.cmdInt1;

        switch (focusType)
        {
            case FocusType.LeftFocus:   // ○ 注目 左
                unFocusTargetId = FocusType.RightFocus;
                focusTargetId = FocusType.LeftFocus;
                break;
            case FocusType.RightFocus:  // ○ 注目 右
                unFocusTargetId = FocusType.LeftFocus;
                focusTargetId = FocusType.RightFocus;
                break;
            case FocusType.DoubleFocus: // ○ 両方とも注目してるよ
                for (int i = FocusType.LeftFocus; i <= FocusType.RightFocus; ++i)
                {
                    // Default sprite type 0 restores color, position and scale without changing
                    // the body sprite's scale.
                    RefreshSprite(i);
                }
                return;
            case FocusType.UnFocus:     // ○ 両方とも注目してないよ
                // Dims and shrinks both sides; their depth is left unchanged.
                for (int i = IndexLeft; i <= IndexRight; ++i)
                {
                    charaSprites[i].color = unFocusColor;
                    faceSprites[i].color = unFocusColor;
                    charaSpriteObjects[i].transform.localScale = unFoucsScale;
                }
                return;
            default:
                for (int i = FocusType.LeftFocus; i <= FocusType.RightFocus; ++i)
                {
                    // Type 1 also resets the body sprite scale to 1 on both sides.
                    RefreshSprite(i, 1);
                }
                return;
        }

        int focusIndex = GetSpriteIndexByTargetId(focusTargetId);
        int unFocusIndex = GetSpriteIndexByTargetId(unFocusTargetId);

        charaSprites[unFocusIndex].color = unFocusColor;
        faceSprites[unFocusIndex].color = unFocusColor;
        charaSpriteObjects[unFocusIndex].transform.localScale = unFoucsScale;
        // The unfocused side sits at z 0 and the focused one at z -1, which separates them in
        // depth.
        charaSpriteObjects[unFocusIndex].transform.SetLocalPositionZ(0f);

        RefreshSprite(focusTargetId, 1);
        charaSpriteObjects[focusIndex].transform.SetLocalPositionZ(-1f);
    }

    /// <summary>
    /// ダークスクリーンの演出
    /// </summary>
    /// <param name="script"></param>
    private void ComandDarkScreen(TheaterScriptMasterModel script)
    {
        // cmdInt1 selects the effect: 1 and any unlisted value briefly black out, 2 fades from
        // transparent to opaque, 3 fades from opaque to transparent.
        int darkScreenType = script.cmdInt1;
        Color darkScreenColor = new Color(0f, 0f, 0f, 1f);

        switch (darkScreenType)
        {
            case 1: // ○ 少しのあいだ暗転する
                StartCoroutine(Routine_AutoDarkScreen());
                break;
            case 2: // ○ 明滅する
                darkScreenColor = new Color(0, 0, 0, 0);
                darkScreenSprite.color = darkScreenColor;

                // Overwrites cmdInt1 on the row object itself so Routine_Event reads the dark
                // screen as its target; the row keeps this value afterwards.
                script.cmdInt1 = ComandTarget.DarkScreen;
                StartCoroutine(Routine_Event(script, EventType.Fade));
                break;
            case 3: // ○ 真っ暗にする
                darkScreenSprite.color = darkScreenColor;

                script.cmdInt1 = ComandTarget.DarkScreen;
                StartCoroutine(Routine_Event(script, EventType.Fade));
                break;
            default: // ○ 少しのあいだ暗転する
                StartCoroutine(Routine_AutoDarkScreen());
                break;
        }
    }

    private void ComandPlaySound(TheaterScriptMasterModel script)
    {
        var sound = SingletonMonoBehaviour<SoundManager>.Instance;
        int soundId = script.cmdInt1;

        // A zero or negative id stops the music instead of playing.
        if (soundId <= 0)
        {
            sound.StopMusic();
            return;
        }

        // 単発サウンド読み込み
        var soundMaster = SingletonMonoBehaviour<MasterManager>.Instance.SoundMasters.GetOrNullWithAssert(soundId);
        if (soundMaster == null)
        {
            return;
        }

        // サウンド再生
        if (soundMaster.IsBgm)
        {
            sound.PlayMusic(soundId);
        }
        else
        {
            sound.PlayOneShot(soundId);
        }
    }

    /// <summary>指定時間 待つ</summary>
    private void ComandWait(TheaterScriptMasterModel script)
    {
        // cmdInt1 is the wait in whole seconds; Routine_Event blocks input and then advances.
        StartCoroutine(Routine_Event(script, EventType.Wait));
    }

    /// <summary>画面中央の背景を、カスタムの色にする</summary>
    private void ComandBaseCustom(int baseType)
    {
        Color afterColor;
        // 0 and unlisted values give transparent, 1 black, 2 white.
        switch (baseType)
        {
            case 0:
                afterColor = new Color(0f, 0f, 0f, 0f);
                break;
            case 1:
                afterColor = Color.black;
                break;
            case 2:
                afterColor = Color.white;
                break;
            default:
                afterColor = new Color(0f, 0f, 0f, 0f);
                break;
        }
        // Only starts a transition when the color differs. The transition does not touch the
        // screen button, so the script keeps running during it.
        if (baseScreenSprite.color != afterColor)
        {
            StartCoroutine(Routine_BaseScreenChange(afterColor));
        }
    }

    //
    // routines
    //

    private IEnumerator Routine_Event(TheaterScriptMasterModel script, int eventType)
    {
        // A disabled screen button stops UpdatePage chaining and skip ticks until this routine
        // advances at its end.
        screenBtnObj.SetActive(false);
        int targetId = script.cmdInt1;
        bool isNeedWait = false;

        switch (eventType)
        {
            case EventType.Fade: // フェード演出
                isNeedWait = true;
                SpriteVisible(targetId, true);
                yield return StartCoroutine(Routine_FadeEffect(targetId,
                    () => { isNeedWait = false; }
                    ));
                break;
            case EventType.Slide:
                isNeedWait = true;
                SpriteVisible(targetId, true);
                yield return StartCoroutine(Routine_SlideEffect(targetId,
                    () => { isNeedWait = false; }
                    ));
                break;
            case EventType.Wait:
                // For example, cmdInt1 = 2 waits 2 s normally, or 0.1 s in skip mode.
                float waitSec = !isSkipMode ? script.cmdInt1 : Mathf.Min(script.cmdInt1, 0.1f);
                yield return new WaitForSeconds(waitSec);
                break;
        }

        // Waits until the effect's callback clears isNeedWait; the Wait case never sets it.
        while (isNeedWait)
        {
            yield return null;
        }

        screenBtnObj.SetActive(true);
        NextTrigger();
    }

    private IEnumerator Routine_FadeEffect(int targetId, Action whenEnd = null)
    {
        // Direction depends on the current alpha: below 1 fades up to 1, otherwise down to 0.
        int spriteIndex = GetSpriteIndexByTargetId(targetId);
        bool isTk2dSprite = targetId == ComandTarget.CharaL || targetId == ComandTarget.CharaR || targetId == ComandTarget.DarkScreen;

        tk2dBaseSprite sprite = null;
        tk2dBaseSprite faceSprite = null;
        SpriteRenderer spriteRenderer = null;

        // The face fades with the body only when it shares the body's sprite collection.
        if (isTk2dSprite && targetId != ComandTarget.DarkScreen)
        {
            sprite = charaSprites[spriteIndex];
            if (IsSetFace(spriteIndex))
            {
                faceSprite = faceSprites[spriteIndex];
            }
        }
        else if (targetId == ComandTarget.DarkScreen)
        {
            sprite = darkScreenSprite;
        }
        else
        {
            // Any target that is neither a character nor the dark screen fades the background
            // renderer.
            spriteRenderer = bgSprite;
        }

        if (sprite == null && spriteRenderer == null)
        {
            yield break;
        }

        float time = 0f;
        float endTime = 0.5f; // フェード終了時間
        if (isSkipMode)
        {
            endTime = 0.1f;
        }

        var startColor = isTk2dSprite ? sprite.color : spriteRenderer.color;
        var endColor = new Color(startColor.r, startColor.g, startColor.b, 0f);
        if (startColor.a < 1f)
        {
            endColor = new Color(startColor.r, startColor.g, startColor.b, 1f);
        }

        while (time <= endTime)
        {
            var color = Color.Lerp(startColor, endColor, time / endTime);
            if (isTk2dSprite)
            {
                sprite.color = color;
                if (faceSprite != null)
                {
                    faceSprite.color = color;
                }
            }
            else
            {
                spriteRenderer.color = color;
            }

            // Each rendered frame adds fixedDeltaTime rather than the real frame time. With a
            // fixedDeltaTime of 0.02, the 0.5 s fade takes about 26 frames whatever the frame
            // rate.
            time += Time.fixedDeltaTime;
            yield return null;
        }

        if (isTk2dSprite)
        {
            // The end color is set exactly once the loop stops, after its last interpolated step.
            sprite.color = endColor;
            if (faceSprite != null)
            {
                faceSprite.color = endColor;
            }
        }
        else
        {
            spriteRenderer.color = endColor;
        }

        if (whenEnd != null)
        {
            whenEnd();
        }
    }

    private IEnumerator Routine_SlideEffect(int targetId, Action whenEnd = null)
    {
        int spriteIndex = GetSpriteIndexByTargetId(targetId);
        GameObject spriteObj = targetId != ComandTarget.Bg ? charaSpriteObjects[spriteIndex] : bgSpriteObj;

        float time = 0f;
        float endTime = 0.5f; // スライド終了時間
        if (isSkipMode)
        {
            endTime = 0.1f;
        }

        // Vector3 inequality in Unity is approximate, so tiny drift still counts as at base.
        var startPos = spriteObj.transform.localPosition;
        var endPos = Vector3.zero;

        // Off base means slide in to the base. At base means slide 720 units outward, right for
        // every slot but the left one. A base x of 100 on the right slot ends at 820.
        if (startPos != imageBasePoses[spriteIndex])
        {
            endPos = imageBasePoses[spriteIndex];
        }
        else
        {
            if (spriteIndex != IndexLeft)
            {
                endPos = startPos + (Vector3.right * 720f);
            }
            else
            {
                endPos = startPos + (Vector3.left * 720f);
            }
        }

        while (time <= endTime)
        {
            spriteObj.transform.localPosition = Vector3.Lerp(startPos, endPos, time / endTime);

            time += Time.fixedDeltaTime;
            yield return null;
        }

        spriteObj.transform.localPosition = endPos;

        if (whenEnd != null)
        {
            whenEnd();
        }
    }

    /// <summary>
    /// 自動的に少し暗転する処理
    /// </summary>
    /// <returns></returns>
    private IEnumerator Routine_AutoDarkScreen()
    {
        // Darkens to black, holds, resets everything hidden behind it, then fades back in.
        screenBtnObj.SetActive(false);
        float waitSec = 1f;
        if (isSkipMode)
        {
            // The 1 s hold shrinks to 0.3 s in skip mode.
            waitSec = 0.3f;
        }

        // Starting at alpha 0 makes the first fade go to opaque.
        darkScreenSprite.color = new Color(0, 0, 0, 0);
        SpriteVisible(ComandTarget.DarkScreen, true);
        yield return StartCoroutine(Routine_FadeEffect(ComandTarget.DarkScreen));
        yield return new WaitForSeconds(waitSec);
        // Clears text and hides all images while the screen is fully dark.
        ComandReset(ResetTarget.All);

        // Alpha 1 makes the second fade run to transparent.
        darkScreenSprite.color = new Color(0, 0, 0, 1);
        yield return StartCoroutine(Routine_FadeEffect(ComandTarget.DarkScreen));

        screenBtnObj.SetActive(true);
        NextTrigger();
    }

    /// <summary>画面中央の背景色を変更する</summary>
    private IEnumerator Routine_BaseScreenChange(Color afterColor)
    {
        // Same timing as the fades: 0.5 s, or 0.1 s in skip mode, counted in fixedDeltaTime steps.
        float time = 0f;
        float endTime = 0.5f; // フェード終了時間
        if (isSkipMode)
        {
            endTime = 0.1f;
        }
        var startColor = baseScreenSprite.color;
        var endColor = afterColor;

        while (time <= endTime)
        {
            var color = Color.Lerp(startColor, endColor, time / endTime);
            baseScreenSprite.color = color;

            time += Time.fixedDeltaTime;
            yield return null;
        }
        baseScreenSprite.color = endColor;
    }

    //
    // aid
    //
    private string GetFaceBaseName(string spriteName)
    {
        // Keeps the first 15 characters; a shorter name throws ArgumentOutOfRangeException.
        return spriteName.Remove(15);
    }

    private void RefreshSprite(int targetId, int spriteType = 0)
    {
        int targetIndex = GetSpriteIndexByTargetId(targetId);
        // Character slots get a full reset of body and face; the background gets only its own
        // reset.
        var isCharacterOrUnitIllust = targetId == ComandTarget.CharaL || targetId == ComandTarget.CharaR;

        if (isCharacterOrUnitIllust)
        {
            var image = charaSpriteObjects[targetIndex];
            var selected = charaSprites[targetIndex];

            image.transform.localScale = Vector3.one;
            image.transform.localPosition = imageBasePoses[targetIndex];
            selected.color = Color.white;
            faceSpriteObjects[targetIndex].transform.localScale = Vector3.one;
            // The face offset is read from the body sprite's current name.
            SetFacePosition(selected.CurrentSprite.name, targetIndex);
            faceSprites[targetIndex].color = Color.white;
        }
        else if (targetId == ComandTarget.Bg)
        {
            bgSpriteObj.transform.localScale = Vector3.one;
            bgSpriteObj.transform.localPosition = imageBasePoses[targetIndex];
            bgSprite.color = new Color(1, 1, 1, 1);
        }

        // Type 0 leaves the body scale as it is; Npc sets full size and Unit shrinks it to 0.7.
        switch (spriteType)
        {
            case SpriteType.Npc: // 等倍で表示
                charaSprites[targetIndex].scale = Vector3.one;
                break;
            case SpriteType.Unit: // Unitは縮小して表示
                charaSprites[targetIndex].scale = new Vector3(0.7f, 0.7f, 1f);
                break;
        }
    }

    private void SpriteVisible(int targetId, bool isVisible)
    {
        int targetIndex = GetSpriteIndexByTargetId(targetId);
        // Unknown target ids map to IndexLeft, so they toggle the left character.
        bool isMultiSprite = targetIndex == IndexLeft || targetIndex == IndexRight;

        if (isMultiSprite)
        {
            charaSpriteObjects[targetIndex].GetComponent<Renderer>().enabled = isVisible;
            // A face renderer follows its body only while both use the same sprite collection.
            if (IsSetFace(targetIndex))
            {
                faceSpriteObjects[targetIndex].GetComponent<Renderer>().enabled = isVisible;
            }
        }
        else if (targetId == ComandTarget.Bg)
        {
            bgSprite.GetComponent<Renderer>().enabled = isVisible;
        }
        else if (targetId == ComandTarget.DarkScreen)
        {
            darkScreenSprite.GetComponent<Renderer>().enabled = isVisible;
        }
    }

    private void FlashingSprite(tk2dBaseSprite sprite, float flashInterval)
    {
        var endColor = new Color(1, 1, 1, 0);
        // Alpha ping-pongs between 1 and 0 over flashInterval each way. For interval 0.7, at both
        // 0.35 s and 1.05 s PingPong gives 0.35, so alpha is 0.5.
        var color = Color.Lerp(new Color(1, 1, 1, 1), endColor, Mathf.PingPong(Time.time, flashInterval) / flashInterval);
        sprite.color = color;
    }

    /// <summary>
    /// Values of cmdInt2 on load rows, also used as the spriteType argument of RefreshSprite.
    /// </summary>
    public static class SpriteType
    {
        public const int Npc = 1;
        public const int Unit = 2;
        public const int CharaFace = 3;
        public const int Bg = 4;
    }

    /// <summary>
    /// Index 2 for Bg matches the background slot of imageBasePoses. Index 3 for DarkScreen only
    /// lets SpriteVisible fall through to its id checks. Any other id falls back to IndexLeft.
    /// </summary>
    private int GetSpriteIndexByTargetId(int targetId)
    {
        switch (targetId)
        {
            case ComandTarget.CharaL:
                {
                    return IndexLeft;
                }
            case ComandTarget.CharaR:
                {
                    return IndexRight;
                }
            case ComandTarget.Bg:
                {
                    return 2; // bg用
                }
            case ComandTarget.DarkScreen:
                {
                    return 3;
                }
        }
        return IndexLeft;
    }

    /// <summary>
    /// Any id other than the two name labels and the text box yields null, which ComandSetText
    /// skips.
    /// </summary>
    private TextMeshController GetTextMeshByTargetId(int targetId)
    {
        switch (targetId)
        {
            case ComandTarget.NameL:
                {
                    return nameLabels[IndexLeft];
                }
            case ComandTarget.NameR:
                {
                    return nameLabels[IndexRight];
                }
            case ComandTarget.TextBox:
                {
                    return textLabel;
                }
        }
        return null;
    }

    /// <summary>
    /// キャラクターの表情位置を設定する
    /// </summary>
    /// <param name="npcName"></param>
    /// <param name="spriteIndex"></param>
    private void SetFacePosition(string npcName, int spriteIndex)
    {
        // チェック
        if (npcName.Length < 15 || string.IsNullOrEmpty(npcName))
        {
            // Names shorter than 15 characters leave the face position unchanged.
            return;
        }

        // キャラ表情位置
        int npcCharaId = StringHelper.GetIntOr(npcName.Substring(12, 3), 0); // 番号3桁
        // An id of zero, or digits that cannot be parsed, hides the face instead of placing it.
        if (npcCharaId <= 0)
        {
            faceSpriteObjects[spriteIndex].GetComponent<Renderer>().enabled = false;
            return;
        }

        var npcMaster = MasterManager.Instance.GetNpcMaster(npcCharaId);
        var offset = new Vector2(npcMaster.faceX, npcMaster.faceY);
        var faceSpriteObj = faceSpriteObjects[spriteIndex];

        // The offset comes from the npc master, and z is -1 relative to the face object's parent.
        faceSpriteObj.transform.localPosition = new Vector3(offset.x, offset.y, -1.0f);
    }

    /// <summary>
    /// 表情スプライトがキャラクタースプライトと同じコレクションか判定する
    /// </summary>
    /// <param name="spriteIndex"></param>
    /// <returns></returns>
    private bool IsSetFace(int spriteIndex)
    {
        // Compares the tk2d collection references of the face and body in the same slot.
        var faceSpriteCollection = faceSprites[spriteIndex].Collection;
        var selectedSpriteCollection = charaSprites[spriteIndex].Collection;

        if (faceSpriteCollection == selectedSpriteCollection)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// ターゲットId
    /// </summary>
    public static class ComandTarget
    {
        /// <summary>
        /// Values overlap across groups: NameL equals Bg and NameR equals DarkScreen. Sprite
        /// lookups read 3 and 4 as background and darkness, while text lookups read them as name
        /// labels.
        /// </summary>
        public const int CharaL = 1;
        public const int CharaR = 2;
        public const int Bg = 3;
        public const int DarkScreen = 4;
        public const int NameL = 3;
        public const int NameR = 4;
        public const int TextBox = 5;
    }

    /// <summary>
    /// 演出キー
    /// </summary>
    public static class ScriptCommand
    {
        /// <summary>
        /// Values of cmdId dispatched by ExecComand.
        /// </summary>
        public const int BaseCustom = 0;
        public const int Reset = 1;
        public const int LoadTgt = 2;
        public const int Show = 3;
        public const int Hide = 4;
        public const int SetText = 5;
        public const int Focus = 6;
        public const int Darkness = 7;
        public const int PlaySound = 8;
        public const int Wait = 9;
    }

    /// <summary>
    /// 演出種別キー
    /// </summary>
    public static class EventType
    {
        /// <summary>
        /// cmdInt2 of Show and Hide rows. Wait is passed only by ComandWait, and Default or any
        /// other value means no effect.
        /// </summary>
        public const int Default = 0;
        public const int Fade = 1;
        public const int Slide = 2;
        public const int Wait = 3;
    }

    /// <summary>
    /// リセット種別キー
    /// </summary>
    public static class ResetTarget
    {
        /// <summary>
        /// cmdInt1 of Reset rows. Setup is also used by both setup methods and additionally clears
        /// the dark screen.
        /// </summary>
        public const int Setup = 0;
        public const int Text = 1;
        public const int Image = 2;
        public const int Bg = 3;
        public const int All = 4;
    }

    /// <summary>
    /// コマンド「フォーカス」 対象キー
    /// </summary>
    public static class FocusType
    {
        /// <summary>
        /// cmdInt1 of Focus rows. LeftFocus and RightFocus equal CharaL and CharaR, so they double
        /// as target ids.
        /// </summary>
        public const int LeftFocus = 1;
        public const int RightFocus = 2;
        public const int DoubleFocus = 3;
        public const int UnFocus = 4;
    }
}
