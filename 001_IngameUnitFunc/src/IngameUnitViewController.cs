/*
 * Drives the on-screen body of one unit piece: its sprite motion, position, tint layers and the
 * small icons attached above it. A main state machine (idle, attack, step forward and back,
 * damage, death, revival, happy) is advanced only through `Step`. `Update` runs every frame and
 * plays the sprite motion, places the sprite and applies the tint. An idle sub-machine moves the
 * unit between two group formation slots. One of three setup methods must run before use.
 * `SetupForIngame` binds a logic piece, which `HomePos`, the idle sub-states, damage, death and
 * revival all read. `SetupForMenu` and `SetupForDebug` supply only a plain unit model. Timed
 * actions run as a coroutine on a single updater, and most states return to Idle when that
 * coroutine ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class IngameUnitViewController : IngamePieceViewController {
    
    /// <summary>
    /// Length of the step toward the facing direction, and the base offset for icon placement. With
    /// the default `dir` of (0,-1,0), `GetForwardPos` gives (0,-24,0).
    /// </summary>
    const float ForwardDist = 24.0f;

    /// <summary>
    /// Last motion passed to `SetMotion`. It is compared by reference to decide whether the
    /// animation frame restarts.
    /// </summary>
    public IngameUnitMotion motion;
    /// <summary>
    /// Motion that the Idle state reapplies on every step. `IsIdleStop`, the Forward state and the
    /// Backward state replace it.
    /// </summary>
    public IngameUnitMotion curIdleMotion;

    #region Inspector

    [SerializeField]
    GameObject dressIconPrefab;
    GameObject attackMarkerPrefab;
    GameObject elemIconPrefab;

    [SerializeField]
    Transform jumpNode;
    [SerializeField]
    Transform walkNode;
    [SerializeField]
    public Animation bodyUnityAnimation;
    [SerializeField]
    public GameObject bodyObj;

    #endregion

    #region View Functions &Members

    /// <summary>
    /// Layer indices into `BodyColor`. `Count` equals the 5 layers created in `Awake`, so a new
    /// layer needs both values raised together.
    /// </summary>
    public static class BodyColorLayers {
        public const int Base = 0;
        public const int ElemChange = 1;
        public const int CameraFocus = 2;
        public const int SkillFocus = 3;
        public const int Damage = 4;
        public const int Count = 5;
    }
    // 向きベクトル
    public Vector3 dir;

    public bool isAnchorMode;

    // フレーム管理
    SingleCoroutineUpdater coroutineUpdater;

    public IngameUnitMotionPlayer motionPlayer;

    IngameUnitPieceController logic;

    public Transform anchorUnitTransform;

    public float homeDistance;

    /// <summary>
    /// Set in `SetupForIngame`. It returns the scene's focused piece as a unit, or null when
    /// nothing is focused.
    /// </summary>
    public Func<IngameUnitPieceController> FocusPieceGetter;

    /// <summary>
    /// Loads the character sprite collection for an image id. If the load returns null it retries
    /// once with a fixed id, so a missing image id still yields a collection whenever that fixed
    /// one loads.
    /// </summary>
    public static tk2dSpriteCollectionData GetCharaPrefab(int imageId) {
        tk2dSpriteCollectionData ret = ResourceHelper.LoadUnitCharaSpriteCollectionData(imageId);
        if (ret == null) {
            ret = ResourceHelper.LoadUnitCharaSpriteCollectionData(9999);
        }
        return ret;
    }

    public int GroupFormationId { get; set; }

    public bool IsAnime { get; set; }

    public IngameLayeredColor BodyColor { get; private set; }

    /// <summary>
    /// Shows or hides the attack marker. `attackMarkerObj` exists only after `SetupForIngame`, so
    /// using this property before then throws.
    /// </summary>
    public bool IsAttacMarker {
        get {
            return attackMarkerObj.activeSelf;
        }
        set {
            attackMarkerObj.SetActive(value);
        }
    }

    /// <summary>
    /// Like `IsAttacMarker`, this works only after `SetupForIngame` has created the element icon.
    /// </summary>
    public bool IsElemIcon {
        get {
            return elemIconObj.activeSelf;
        }
        set {
            elemIconObj.SetActive(value);
        }
    }

    /// <summary>
    /// Builds every member that the per-frame and per-step code dereferences. `SetupStates` has to
    /// run here because `Update` and `Step` read `sm` at once.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        dressLoopEffects = new Dictionary<int, GameObject>();
        defaultSortingOrder = 60;
        focusSortingOrder = 62;

        BodyColor = new IngameLayeredColor(5);
        Grid = IngameGridModel.Default;
        motionPlayer = new IngameUnitMotionPlayer();
        coroutineUpdater = new SingleCoroutineUpdater();
        // Default facing is straight down until a setup method replaces it.
        dir = Vector3.down;
        SetupStates();
        attackMarkerPrefab = GameObjectHelper.GetPrefab("Prefabs/Scene/Ingame/attack_marker_icon");
        elemIconPrefab = GameObjectHelper.GetPrefab("Prefabs/Scene/Ingame/ingame_elem_icon");
        countDownEffectObj = null;
        IsAnime = true;
    }

    protected override void OnDestroy() {
        motion = null;
        curIdleMotion = null;
        jumpNode = null;
        walkNode = null;
        bodyUnityAnimation = null;
        bodyObj = null;

        coroutineUpdater = null;

        logic = null;

        anchorUnitTransform = null;

        FocusPieceGetter = null;

        dressLoopEffects = null;
        BodyColor = null;
        motionPlayer = null;
        coroutineUpdater = null;
        attackMarkerPrefab = null;
        dressIconPrefab = null;
        elemIconPrefab = null;

        countDownEffectObj = null;
        base.OnDestroy();
    }

    #region States

    /// <summary>
    /// Main state machine, advanced by `Step`. The action methods below switch it.
    /// </summary>
    IngameStateMachine sm;
    /// <summary>
    /// Idle sub-machine, advanced only from `State_Idle_Update`. Its state stays None until Idle is
    /// first entered.
    /// </summary>
    IngameStateMachine idleSm;

    /// <summary>
    /// マスコット画面・メニュー演出用。
    /// </summary>
    bool isMenu;
    /// <summary>
    /// Set by the menu and debug setups. When it is null, `PlainUnit` falls back to the bound logic
    /// piece's model.
    /// </summary>
    IUnitWithLvModel plainUnit;

    IngameUnitMotionMap motionMap;
    GameObject dressIconObj;
    public IngameDressIconController dressIcon;
    GameObject attackMarkerObj;
    GameObject elemIconObj;
    public IngameElemIconController elemIcon;
    public GameObject countDownEffectObj;
    public Dictionary<int, GameObject> dressLoopEffects;

    /// <summary>
    /// Registers the enter, exit and update handlers under the ids below. The main machine gets
    /// nine states and the idle machine gets three.
    /// </summary>
    public void SetupStates() {
        sm = new IngameStateMachine();
        sm.AddState(StateIds.Idle, "Idle", State_Idle_Enter, State_Idle_Exit, State_Idle_Update);
        sm.AddState(StateIds.WaitRoutine, "WaitRoutine", State_WaitRoutine_Enter, State_WaitRoutine_Exit, State_WaitRoutine_Update);
        sm.AddState(StateIds.Attack, "Attack", State_Attack_Enter, State_Attack_Exit, State_Attack_Update);
        sm.AddState(StateIds.Forward, "Forward", State_Forward_Enter, State_Forward_Exit, State_Forward_Update);
        sm.AddState(StateIds.Backward, "Backward", State_Backward_Enter, State_Backward_Exit, State_Backward_Update);
        sm.AddState(StateIds.Damage, "Damage", State_Damage_Enter, State_Damage_Exit, State_Damage_Update);
        sm.AddState(StateIds.Dead, "Dead", State_Dead_Enter, State_Dead_Exit, State_Dead_Update);
        sm.AddState(StateIds.Revival, "Revival", State_Revival_Enter, State_Revival_Exit, State_Revival_Update);
        sm.AddState(StateIds.Happy, "Happy", State_Happy_Enter, State_Happy_Exit, State_Happy_Update);

        idleSm = new IngameStateMachine();
        idleSm.AddState(IdleSubStateIds.Idle, "Idle", IdleSubState_Idle_Enter, IdleSubState_Idle_Exit, IdleSubState_Idle_Update);
        idleSm.AddState(IdleSubStateIds.Open, "Open", IdleSubState_Open_Enter, IdleSubState_Open_Exit, IdleSubState_Open_Update);
        idleSm.AddState(IdleSubStateIds.Close, "Close", IdleSubState_Close_Enter, IdleSubState_Close_Exit, IdleSubState_Close_Update);
    }

    /// <summary>
    /// Each id is a distinct power of two, so the ids stay unique. None (0) means the idle machine
    /// has not been entered yet.
    /// </summary>
    public static class IdleSubStateIds {
        public const int None  = 0;
        public const int Idle = 1 << 0;
        public const int Open = 1 << 1;
        public const int Close = 1 << 2;
    }

    /// <summary>
    /// Power-of-two ids for the main machine. `Damage()` and `IsIdleState` compare the current id
    /// against these values.
    /// </summary>
    public static class StateIds {
        public const int None = 0;
        public const int Idle  = 1 << 0;
        public const int Run = 1 << 1;
        public const int WaitRoutine = 1 << 4;
        public const int Attack = 1 << 5;
        public const int Damage = 1 << 6;
        public const int Dead = 1 << 7;
        public const int Revival = 1 << 8;
        public const int Forward = 1 << 9;
        public const int Backward = 1 << 10;
        public const int Open = 1 << 11;
        public const int Close = 1 << 12;
        public const int Happy = 1 << 13;
    }

    public void OnFree() {
        anchorUnitTransform = null;
    }

    /// <summary>
    /// Gives a model set directly by menu or debug setup first, then the logic piece's model, and
    /// otherwise null.
    /// </summary>
    public IUnitWithLvModel PlainUnit {
        get {
            if (plainUnit != null) {
                return plainUnit;
            }
            if (logic != null) {
                return logic.unitWithLv;
            }
            return plainUnit;
        }
    }


    /// <summary>
    /// Per-frame rendering work, kept apart from the game-logic `Step`.
    /// </summary>
    protected override void Update() {
        base.Update();
        // While the unit is idle and carries the BanAvoidMatcher dress, the motion is not
        // advanced, so the idle animation freezes. Other states always animate when `IsAnime` is
        // true.
        var isHideSprite = logic != null && logic.Dresser.HasDress(IngameUnitFunc.Dress.BanAvoidMatcher);

        if (IsAnime) {
            if (sm.StateId == StateIds.Idle) {
                if(!isHideSprite) {
                    motionPlayer.Update();
                }
            }
            else {
                motionPlayer.Update();
            }
        }

        // The menu setup places and tints the sprite itself, so the world-to-draw conversion and
        // the color refresh are skipped here.
        if (isMenu) {
            return;
        }
        {
            // The sprite's draw position uses the walk node's world x and z plus the jump node's
            // local z as height. The jump offset therefore raises the sprite without moving its
            // ground position.
            var drawPos = walkNode.transform.position;
            drawPos.y = jumpNode.transform.localPosition.z;
            bodySprite.transform.position = IngameHelper.GetDrawPositionFromWorldPosition(ref drawPos);
        }

        CalcBodyColor();
    }

    void CalcBodyColor() {
        RefleshColor();
    }

    /// <summary>
    /// Toggles the camera-focus darkening layer. Turning it on stores the base color blended 60%
    /// toward opaque black. Turning it off only disables the layer and leaves the stored color in
    /// place.
    /// </summary>
    public override bool IsEnableDarkColor {
        get { return BodyColor.IsEnable(BodyColorLayers.CameraFocus); }
        set {
            BodyColor.SetEnable(BodyColorLayers.CameraFocus, value);
            if (value) {
                var baseColor = BodyColor.BaseColor;
                var darkColor = new Color32(0, 0, 0, 0xff);
                // Example: a base color of (200,100,50,255) becomes (80,40,20,255), and alpha
                // stays at 255.
                var color = Color32.Lerp(baseColor, darkColor, 0.6f);
                BodyColor.SetColor(BodyColorLayers.CameraFocus, color);
            }
        }
    }

    void RefleshColor() {
        bodySprite.color = BodyColor.ActiveColor;
    }

    /// <summary>
    /// The sprite's collection must be switched first, because the motion map is built from
    /// `bodySprite.Collection`. The player is then bound to the sprite and the normal idle motion
    /// starts.
    /// </summary>
    public void LoadMotionMap(int imageId) {
        var charaPrefabName = ResourceHelper.GetUnitCharaPrefabName(imageId);
        BundleSpriteSwitcher.AddComponentTo(bodySprite).SwitchJust(charaPrefabName, string.Empty);
        motionMap = SingletonMonoBehaviour<UnitManager>.Instance.GetOrCreateMotionMap(imageId, bodySprite.Collection);
        motionPlayer.Setup(bodySprite);
        curIdleMotion = motionMap.motionIdleNormal;
        SetMotion(curIdleMotion);
    }

    /// <summary>
    /// ドレスショップ関連のループエフェクト。
    /// </summary>
    public void StartDressLoopEffect(int dressType) {
        // At most one loop effect exists per dress type, and a repeated start is ignored.
        if (dressLoopEffects.getOrNull(dressType) != null) {
            return;
        }
        int effectId = DressType.GetLoopDressEffectId(dressType);
        // An effect id of 0 means the dress type has no loop effect.
        if (effectId == 0) {
            return;
        }
        // The effect is parented to this unit at its local origin, so it follows the unit around.
        var obj = IngameSceneController.Instance.worldEffectManager.CreateWorldEffect(effectId, 64);
        obj.transform.parent = transform;
        obj.transform.localPosition = Vector3.zero;
        dressLoopEffects[dressType] = obj.gameObject;
    }

    /// <summary>
    /// Destroys and forgets the effect for this dress type. If none is running, the call does
    /// nothing.
    /// </summary>
    public void StopDressLoopEffect(int dressType) {
        var obj = dressLoopEffects.getOrNull(dressType);
        if (obj == null) {
            return;
        }
        Destroy(obj);
        dressLoopEffects.Remove(dressType);
    }

    /// <summary>
    /// `logic` must be assigned first, because `PlainUnit`, `HomePos` and every idle sub-state read
    /// it. The method resets the nodes, builds the three icons, loads the sprite, sets the facing
    /// and enters Idle last.
    /// </summary>
    public void SetupForIngame(IngameUnitPieceController unit) {
        logic = unit;
        unit.BodyObj = gameObject;
        // ロジックの初期化
        walkNode.ResetLocal();
        jumpNode.ResetLocal();
        // The body is raised by the image's foot offset so that the sprite's feet rest on the walk
        // node.
        int footY = PlainUnit.GetImg().FootY;
        bodyObj.transform.SetPositionZ(footY);
        shadow.gameObject.SetActive(true);

        // Pieces with any grid dimension of 2 or more get wider icon offsets.
        bool isOversize = unit.GridSize.GetAbsMax() >= 2;
        // ドレスアイコン
        dressIconObj = GameObjectHelper.Instantiate(dressIconPrefab);
        dressIconObj.transform.parent = transform;
        dressIconObj.transform.ResetLocal();
        dressIconObj.SetLayerParams(gameObject.layer, "Ingame", 65);
        dressIconObj.transform.rotation = Quaternion.Euler(90, 0, 0);
        // Normal size gives (30,0,24) and oversize gives (70,0,100) in local units.
        if (isOversize) {
            dressIconObj.transform.localPosition = new Vector3(70f, 0f, ForwardDist + 76.0f);
        } else {
            dressIconObj.transform.localPosition = new Vector3(30f, 0.0f, ForwardDist);
        }
        dressIcon = GameObjectHelper.GetComponent<IngameDressIconController>(dressIconObj);
        dressIcon.RefleshDress(unit.Dresser, null);

        // 攻撃アイコン
        attackMarkerObj = GameObjectHelper.Instantiate(attackMarkerPrefab);
        attackMarkerObj.transform.parent = transform;
        attackMarkerObj.transform.ResetLocal();
        attackMarkerObj.SetLayerParams(gameObject.layer, "Ingame", 66);
        attackMarkerObj.transform.rotation = Quaternion.Euler(90f, 0, 90);
        if (isOversize) {
            attackMarkerObj.transform.localPosition = new Vector3(0f, 0, ForwardDist + 136);
        } else {
            // The marker sits at z 160 when oversize and at z 50 otherwise.
            attackMarkerObj.transform.localPosition = new Vector3(0f, 0, ForwardDist + 26);
        }
        IsAttacMarker = false;

        // 属性アイコン
        elemIconObj = GameObjectHelper.Instantiate(elemIconPrefab);
        elemIconObj.transform.parent = transform;
        elemIconObj.transform.ResetLocal();
        elemIconObj.SetLayerParams(gameObject.layer, "Ingame", 66);
        elemIconObj.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
        elemIconObj.transform.localPosition = new Vector3(0f, 0f, 0f);
        if (isOversize) {
            // Oversize places the icon at (-85,0,110) and normal size at (-50,0,40). These values
            // replace the zero position set just above.
            elemIconObj.transform.localPosition = new Vector3(-85f, 0, ForwardDist + 86);
        } else {
            elemIconObj.transform.localPosition = new Vector3(-50f, 0, ForwardDist + 16);
        }
        elemIcon = GameObjectHelper.GetComponent<IngameElemIconController>(elemIconObj);
        IsElemIcon = false;

        LoadMotionMap(PlainUnit.GetImg().ImageId);
        BodyColor.SetColor(BodyColorLayers.Base, PlainUnit.GetImg().ImageColor);

        FocusPieceGetter = () => {
            var focus = IngameSceneController.Instance.focusedUnit;
            if (focus == null) {
                return null;
            }
            return focus.AsUnit;
        };

        // The facing is synced before Idle so that the first idle `SetMotion` picks the sprite
        // item for the correct direction.
        SyncDirFromLogic();
        sm.SwitchState(StateIds.Idle);
    }

    /// <summary>
    /// Menu display needs no logic piece. It sets `isMenu`, which makes `Step` and the positioning
    /// in `Update` do nothing, and it moves the sprite onto the "Menu" sorting layer.
    /// </summary>
    public void SetupForMenu(PlayerUnitModel unit) {
        plainUnit = unit.Master.GetWithLv(unit.level, unit.StarCnt);
        isMenu = true;
        // ロジックの初期化
        walkNode.ResetLocal();
        jumpNode.ResetLocal();
        int footY = PlainUnit.GetImg().FootY;
        bodyObj.transform.SetPositionZ(footY);

        // (1,0,-1) normalized, about (0.707,0,-0.707), gives a diagonal facing.
        dir = Vector3.Normalize(Vector3.back + Vector3.right);

        LoadMotionMap(PlainUnit.GetImg().ImageId);
        BodyColor.SetColor(BodyColorLayers.Base, PlainUnit.GetImg().ImageColor);

        bodySprite.transform.localRotation = Quaternion.identity;
        bodySprite.SortingOrder = 0;
        bodySprite.gameObject.SetSortingLayerRecursively("Menu");
        SetMotion(motionMap.motionIdleNormal);
    }

    /// <summary>
    /// Loads only the sprite and base color. No state, icons or positioning are set up.
    /// </summary>
    public void SetupForDebug(IUnitWithLvModel _unitWithLv) {
        plainUnit = _unitWithLv;

        LoadMotionMap(PlainUnit.GetImg().ImageId);
        BodyColor.SetColor(BodyColorLayers.Base, PlainUnit.GetImg().ImageColor);
    }

    public IngameGridModel Grid { get; set; }

    public void SyncDirFromLogic() {
        if (logic == null) {
            return;
        }
        // The logic direction is reduced to four directions, converted to a world vector and
        // normalized. Without logic the facing is left as it is.
        dir = Grid.GetWorldPosByGridPos(IngameDir8.Normalize4Dir(logic.GridDir)).normalized;
    }

    public void SyncPosFromLogic() {
        if (logic == null) {
            return;
        }
        // Does nothing unless a logic piece is bound, because `HomePos` reads it.
        transform.position = HomePos;
        SetFormation();
    }

    /// <summary>
    /// The sprite item always comes from the current `dir`. The frame restarts only when the motion
    /// object changes, so reapplying the same motion each idle step keeps the animation going.
    /// </summary>
    public void SetMotion(IngameUnitMotion _motion) {
        var isChange = false;
        if (_motion != motion) {
            motion = _motion;
            isChange = true;
        }
        var motionItem = motion.GetMotionItemByDir(dir);
        bodySprite.scale = motionItem.SpriteScale;
        PlayAnim(motionItem, isChange);
    }

    bool isRepeat;
    /// <summary>
    /// Starts playback when there is no current item or a different item, or to replay a repeated
    /// attack.
    /// </summary>
    public void PlayAnim(IngameUnitMotionItem motionItem, bool isResetFrame) {
        // A repeated attack in the Attack state forces playback from frame 0 even when the same
        // item is already playing.
        bool isAttackLoopCondition = isRepeat && sm.StateId == StateIds.Attack;

        if (motionPlayer.MotionItem == null ||
            motionPlayer.MotionItem != motionItem ||
            isAttackLoopCondition) { // 攻撃の連続した攻撃演出を悪魔に変える場合用の強制的にフレーム初期化
            if(isAttackLoopCondition) {
                isResetFrame   = true;
            }
            motionPlayer.Play(motionItem, isResetFrame);
        }
    }

    // 攻撃開始時のサウンドID参照用
    int attackSoundId;
    int damageSoundId;

    #region State_Idle

    /// <summary>
    /// Only the first Idle entry starts the sub-machine, with Open. Later entries keep whatever
    /// sub-state it is in.
    /// </summary>
    void State_Idle_Enter() {
        if (idleSm.StateId == IdleSubStateIds.None) {
            idleSm.SwitchState(IdleSubStateIds.Open);
        }
    }
    void State_Idle_Exit() {
   }

    /// <summary>
    /// Snaps to the home slot and makes sure the body is visible.
    /// </summary>
    public void SetFormation() {
        transform.position = HomePos;
        bodyObj.SetActive(true);
    }

    /// <summary>
    /// Changes only which motion Idle applies. It takes effect on the next Idle step.
    /// </summary>
    public bool IsIdleStop {
        get {
            return curIdleMotion == motionMap.motionIdleStop;
        }
        set {
            if (value) {
                curIdleMotion = motionMap.motionIdleStop;
            } else {
                curIdleMotion = motionMap.motionIdleNormal;
            }
        }
    }

    /// <summary>
    /// Each step moves the unit at most 8 units toward its slot. Because `MoveTowards` lands
    /// exactly on the target once it is within 8, the sub-states' equality checks can succeed.
    /// </summary>
    void State_Idle_Update() {
        SetMotion(curIdleMotion);
        var inGroupHomePos = HomePos;
        var home = HomePos - transform.position;
        transform.position = Vector3.MoveTowards(transform.position, inGroupHomePos, 8f);
        idleSm.Update();
    }

    void IdleSubState_Idle_Enter() {

    }

    void IdleSubState_Idle_Exit() {

    }

    void IdleSubState_Idle_Update() {

    }

    /// <summary>
    /// Formation id 2 selects the slot that `HomePos` resolves for this id, and the Open render
    /// flag is set.
    /// </summary>
    void IdleSubState_Open_Enter() {
        GroupFormationId = 2;
        logic.SetRenderFlag(IngamePieceRenderFlags.Open, true);
    }

    void IdleSubState_Open_Exit() {

    }

    void IdleSubState_Open_Update() {
        // Once the unit reaches the slot exactly, the sub-machine settles into Idle.
        if (transform.position == HomePos) {
            idleSm.SwitchStateWithUpdate(IdleSubStateIds.Idle);
        }

    }

    /// <summary>
    /// Formation id 1 selects the other slot. The render flag is decided on exit.
    /// </summary>
    void IdleSubState_Close_Enter() {
        GroupFormationId = 1;
    }

    /// <summary>
    /// When Close ends, the Open flag is cleared for group sub-members and set for every other
    /// unit.
    /// </summary>
    void IdleSubState_Close_Exit() {
        if (logic.IsGroupSubMember) {
            logic.SetRenderFlag(IngamePieceRenderFlags.Open, false);
        } else {
            logic.SetRenderFlag(IngamePieceRenderFlags.Open, true);
        }
    }

    void IdleSubState_Close_Update() {
        if (transform.position == HomePos) {
            idleSm.SwitchStateWithUpdate(IdleSubStateIds.Idle);
        }
    }

    #endregion

    #region WaitRoutine

    void State_WaitRoutine_Enter() {

    }

    void State_WaitRoutine_Exit() {

    }

    /// <summary>
    /// This state only advances the coroutine. It stays in WaitRoutine until another action
    /// switches states.
    /// </summary>
    void State_WaitRoutine_Update() {
        coroutineUpdater.UpdateCoroutine();
    }

    /// <summary>
    /// The routine is queued before the switch, so the updating switch can run it at once.
    /// </summary>
    void WaitRoutine(IEnumerator routine) {
        coroutineUpdater.StartCoroutine(routine);
        sm.SwitchStateWithUpdate(StateIds.WaitRoutine);
    }

    #endregion

    #region Actions

    /// <summary>
    /// Game-logic tick. In menu mode the state machine never advances.
    /// </summary>
    public override void Step() {
        if (isMenu) {
            return;
        }
        sm.Update();
    }

    /// <summary>
    /// Both machines are switched with an immediate update, so the movement starts on this call.
    /// </summary>
    public void Open() {
        sm.SwitchStateWithUpdate(StateIds.Idle);
        idleSm.SwitchStateWithUpdate(IdleSubStateIds.Open);
    }

    public void Close() {
        sm.SwitchStateWithUpdate(StateIds.Idle);
        idleSm.SwitchStateWithUpdate(IdleSubStateIds.Close);
    }

    public void Forward() {
        sm.SwitchStateWithUpdate(StateIds.Forward);
    }

    public void Backward() {
        sm.SwitchStateWithUpdate(StateIds.Backward);
    }

    /// <summary>
    /// The sound and repeat flag are stored first because `State_Attack_Enter` takes no arguments
    /// and reads them indirectly.
    /// </summary>
    public void Attack(int soundId, bool _isRepeat = false) {
        attackSoundId = soundId;
        isRepeat = _isRepeat;
        sm.SwitchStateWithUpdate(StateIds.Attack);
    }

    Vector3 dead_PowerDir;
    System.Action dead_OnDeadEnd;

    /// <summary>
    /// The direction and callback are stored for the Dead state's enter and exit handlers.
    /// </summary>
    public void Dead(Vector3 powerDir, Action onDeadEnd) {
        dead_PowerDir = powerDir;
        dead_OnDeadEnd = onDeadEnd;
        sm.SwitchStateWithUpdate(StateIds.Dead);
    }

    /// <summary>
    /// A hit reaction plays only from Idle. In any other state it is ignored.
    /// </summary>
    public override void Damage() {
        if (sm.StateId == StateIds.Idle) {
            sm.SwitchStateWithUpdate(StateIds.Damage);
        }
    }

    public void Revival() {
        sm.SwitchStateWithUpdate(StateIds.Revival);
    }

    public void Happy() {
        sm.SwitchStateWithUpdate(StateIds.Happy);
    }

    /// <summary>
    /// True only when the main machine is in Idle and the sub-machine has settled in its own Idle.
    /// </summary>
    public bool IsIdleState {
        get {
            return sm.StateId == StateIds.Idle && idleSm.StateId == IdleSubStateIds.Idle;
        }
    }

    public void OpenPosition() {
    }

    public void ClosePosition() {
    }

    #endregion

    IngameUnitGroup UnitGroup {
        get {
            return logic.Group;
        }
    }

    /// <summary>
    /// Reads the group of the bound logic piece, so calling this without `SetupForIngame` throws.
    /// The result depends on `GroupFormationId` and the unit's index in the group.
    /// </summary>
    public Vector3 HomePos {
        get {
            return UnitGroup.View.GetCenterPos(GroupFormationId, logic.ingroupIndex);
        }
    }

    /// <summary>
    /// ドレスなどがあるなしの場合にアイコン色を変更するために、変更後属性と自属性が同じかどうかの判定用。
    /// </summary>
    public Color32 GetUnitColorByChangeElem(int elemId) {
        var elemType = (Types.ElementType)elemId;
        if (elemType == logic.unitWithLv.ElemId) {
            return BodyColor.BaseColor;
        }
        switch (elemType) {
        case Types.ElementType.Red:
            return new Color32(251, 24, 66, 255);
        case Types.ElementType.Blue:
            return new Color32(24, 173, 251, 255);
        case Types.ElementType.Purple:
            return new Color32(251, 24, 194, 255);
        case Types.ElementType.Green:
            return new Color32(24, 251, 24, 255);
        case Types.ElementType.Yellow:
            return new Color32(251, 200, 24, 255);
        }
        return BodyColor.BaseColor;
    }
    #region State_Attack

    /// <summary>
    /// The attack starts from the forward position and plays the attack motion through the
    /// coroutine.
    /// </summary>
    void State_Attack_Enter() {
        walkNode.localPosition = GetForwardPos();
        coroutineUpdater.StartCoroutine(Routine_Attack());
    }

    void State_Attack_Exit() {
        walkNode.localPosition = GetForwardPos();
        shadow.gameObject.SetActive(true);
        bodyObj.SetActive(true);
    }

    /// <summary>
    /// Only the coroutine advances here. The state does not return to Idle by itself.
    /// </summary>
    void State_Attack_Update() {
        coroutineUpdater.UpdateCoroutine();
    }

    /// <summary>
    /// Plays the sound only for a nonzero id, then waits until the attack motion has completed one
    /// loop.
    /// </summary>
    IEnumerator Routine_Attack() {
        if (attackSoundId != 0) {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(attackSoundId);
        }
        SetMotion(motionMap.motionAttack);
        while (!motionPlayer.IsOneLooped) {
            yield return null;
        }
    }

    /// <summary>
    /// Step offset along the facing, in walk-node local space.
    /// </summary>
    Vector3 GetForwardPos() {
        return dir * ForwardDist;
    }
    #endregion

    #region State_Forward

    /// <summary>
    /// Starts from the home slot with the stopped idle motion and slides the walk node from zero to
    /// the forward position.
    /// </summary>
    void State_Forward_Enter() {
        SetFormation();
        curIdleMotion = motionMap.motionIdleStop;
        SetMotion(curIdleMotion);
        walkNode.localPosition = Vector3.zero;
        coroutineUpdater.StartCoroutine(Routine_Forward());
    }

    /// <summary>
    /// Snaps to the end point, so an interrupted slide still finishes forward.
    /// </summary>
    void State_Forward_Exit() {
        walkNode.localPosition = GetForwardPos();
        shadow.gameObject.SetActive(true);
        bodyObj.SetActive(true);
    }

    void State_Forward_Update() {
        UpdateCoroutineForToIdle();
    }

    /// <summary>
    /// The frame count comes from a settings duration. The loop runs iMax+1 times, so the last
    /// frame uses t=1 and lands exactly on `p2`.
    /// </summary>
    IEnumerator Routine_Forward() {
        var p1 = Vector3.zero;
        var p2 = GetForwardPos();
        var iMax = IngameHelper.SecToFxFrame(SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingameUnitAttackForwardSec);
        for (int i = 0; i <= iMax; i++) {
            walkNode.localPosition = VectorHelper.Lerp(p1, p2,  i / (float)iMax, EasingFuncs.EaseOutSine);
            yield return null;
        }
    }
    #endregion

    #region State_Backward

    /// <summary>
    /// Restores the normal idle motion for when the unit is back, then slides from forward to zero.
    /// </summary>
    void State_Backward_Enter() {
        curIdleMotion = motionMap.motionIdleNormal;
        walkNode.localPosition = GetForwardPos();
        coroutineUpdater.StartCoroutine(Routine_Backward());
    }

    /// <summary>
    /// Snaps to zero when the state is left before the slide ends.
    /// </summary>
    void State_Backward_Exit() {
        walkNode.localPosition = Vector3.zero;
        shadow.gameObject.SetActive(true);
        bodyObj.SetActive(true);
    }

    void State_Backward_Update() {
        UpdateCoroutineForToIdle();
    }

    IEnumerator Routine_Backward() {
        var p1 = GetForwardPos();
        var p2 = Vector3.zero;
        var iMax = IngameHelper.SecToFxFrame(SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingameUnitAttackBackwardSec);
        for (int i = 0; i <= iMax; i++) {
            walkNode.localPosition = VectorHelper.Lerp(p1, p2, i / (float)iMax, EasingFuncs.EaseOutSine);
            yield return null;
        }
    }
    #endregion

    #region State_Damage

    /// <summary>
    /// The damage tint layer is skipped while the logic reports an element change.
    /// </summary>
    void State_Damage_Enter() {

        if(!logic.IsChangeElem) {
            BodyColor.SetEnable(BodyColorLayers.Damage, true);
        }
        SetFormation();
        SetMotion(motionMap.motionDamage);
        coroutineUpdater.StartCoroutine(Routine_Damage());
    }

    /// <summary>
    /// The body, position and motion are reset because play can move on before the shake ends.
    /// </summary>
    void State_Damage_Exit() {
        BodyColor.SetEnable(BodyColorLayers.Damage, false);
        // スタート地点に戻ってくるのを待たずにゲームが進んでしまったとき用
        bodyObj.SetActive(true);
        walkNode.localPosition = Vector3.zero;
        SetMotion(motionMap.motionIdleNormal);
    }

    void State_Damage_Update() {
        UpdateCoroutineForToIdle();
    }

    /// <summary>
    /// Plays the damage sound, then shakes the walk node for about 0.3 s.
    /// </summary>
    IEnumerator Routine_Damage() {
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(damageSoundId);
        var tr = walkNode.transform;
        var color1 = BodyColor.BaseColor;
        var color2 = new Color32(128, 0, 0, 255);
        var totalFrame = IngameHelper.SecToFxFrame(0.3f);

        Vector3 basePos = Vector3.zero;
        for (int i = 0; i < totalFrame; ++i) {
            // `i & 7` cycles from 0 to 7, so frames 0–3 sit 4 units left and frames 4–7 sit 4
            // units right, repeating every 8 frames.
            if ((i & 7) < 4) {
                tr.localPosition = basePos + Vector3.left * 4f;
            } else {
                tr.localPosition = basePos + Vector3.right * 4f;
            }
            yield return null;
        }
    }
    #endregion

    /// <summary>
    /// Marks the piece as not alive without playing the death sequence.
    /// </summary>
    public void DeadForInit() {
        logic.SetRenderFlag(IngamePieceRenderFlags.Alive, false);
    }


    #region State_Dead

    void State_Dead_Enter() {
        SetFormation();
        coroutineUpdater.StartCoroutine(Routine_Dead(dead_PowerDir));
    }

    /// <summary>
    /// Stops the body animation, marks the piece as not alive and resets the jump node.
    /// </summary>
    void State_Dead_Exit() {
        bodyUnityAnimation.Stop();
        logic.SetRenderFlag(IngamePieceRenderFlags.Alive, false);
        jumpNode.ResetLocal();

        // The callback is cleared after it runs, so it fires at most once for each `Dead` call.
        if (dead_OnDeadEnd != null) {
            dead_OnDeadEnd();
            dead_OnDeadEnd  = null;
        }
    }

    void State_Dead_Update() {
        UpdateCoroutineForToIdle();
    }

     /// <summary>
     /// Bosses play their own sound and animation. Other units also get a 0.5 s eased drift of
     /// length 32 in a random horizontal direction, which replaces the x, y and z of the given
     /// direction.
     /// </summary>
     IEnumerator Routine_Dead(Vector3 powerDir) {
        if (logic.IsBoss) {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(3024);
            bodyUnityAnimation.Play("unit_dead_boss_new");
        } else {
            SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(3022);
            logic.SetRenderFlag(IngamePieceRenderFlags.Open, true);
            powerDir.x = Random.Range(-1.0f, 1.0f);
            powerDir.z = Random.Range(-1.0f, 1.0f);
            powerDir.y = 0.0f;
            iTween.MoveBy(walkNode.gameObject, iTween.Hash(
                "time", 0.5f,
                "amount", powerDir.normalized * 32.0f,
                "easetype", iTween.EaseType.easeOutSine
            ));
            bodyUnityAnimation.Play("unit_dead");
        }

        // Waits for the body animation to finish. `UpdateCoroutineForToIdle` then returns the unit
        // to Idle, which runs the exit handler.
        while (bodyUnityAnimation.isPlaying) {
            yield return null;
        }

    }
    #endregion

    #region State_Revival

    /// <summary>
    /// Marks the piece alive, resets both nodes and enables the damage layer so the fade-in can
    /// drive its color.
    /// </summary>
    void State_Revival_Enter() {
        BodyColor.SetEnable(BodyColorLayers.Damage, true);
        logic.SetRenderFlag(IngamePieceRenderFlags.Alive, true);
        walkNode.ResetLocal();
        jumpNode.ResetLocal();
        coroutineUpdater.StartCoroutine(Routine_Revival());
    }

    void State_Revival_Exit() {
        walkNode.localPosition = Vector3.zero;
        BodyColor.SetEnable(BodyColorLayers.Damage, false);
    }

    void State_Revival_Update() {
        UpdateCoroutineForToIdle();
    }

    /// <summary>
    /// Fades the damage layer from black to the base color over 51 steps (i from 0 to 50). For
    /// example, at i=25 the color is halfway.
    /// </summary>
    IEnumerator Routine_Revival() {
        bodyObj.SetActive(true);
        var color1 = new Color32(0, 0, 0, 255);
        var color2 = BodyColor.BaseColor;
        for (int i = 0; i <= 50; i++) {
            var color = Color32.Lerp(color1, color2, i / 50.0f);
            BodyColor.SetColor(BodyColorLayers.Damage, color);
            yield return null;
        }
    }
    #endregion

    /// <summary>
    /// Shared update for the timed states: once the coroutine has finished, control returns to
    /// Idle.
    /// </summary>
    void UpdateCoroutineForToIdle() {
        coroutineUpdater.UpdateCoroutine();
        if (coroutineUpdater.IsEnd) {
            sm.SwitchStateWithUpdate(StateIds.Idle);
        }
    }

    #region State_Happy

    /// <summary>
    /// Plays the happy motion from the forward position.
    /// </summary>
    void State_Happy_Enter() {
        walkNode.localPosition = GetForwardPos();
        coroutineUpdater.StartCoroutine(Routine_Happy());
    }

    void State_Happy_Exit() {
        walkNode.localPosition = GetForwardPos();
        shadow.gameObject.SetActive(true);
        bodyObj.SetActive(true);
    }

    void State_Happy_Update() {
    }

    /// <summary>
    /// Waits for one full loop of the happy motion.
    /// </summary>
    IEnumerator Routine_Happy() {
        SetMotion(motionMap.motionHappy);
        while (!motionPlayer.IsOneLooped) {
            yield return null;
        }
    }
    #endregion

    #endregion

    #endregion
}
