/*
 * Sets up the in-game scene's components and builds a boss floor on the stage grid. SetupBossFloor
 * seeds rule.rnd and rule.rndFloor from the floor's seeds, then generates the layout through
 * callbacks passed to IngameBossFloorGeneration. Those callbacks size the stage, register rooms
 * and fill rooms with enemies, treasures, traps and obstacles, taking cells from lists of free
 * grid positions. Every placement reads and writes the shared stage sheets (tile map, unit sheet,
 * piece sheet, room sheet). Because placement draws from the seeded rule.rnd, changing how many
 * draws happen, or their order, changes every later result for the same seed. Finally the player's
 * group is placed in the start room and the HUD floor labels and minimap are filled in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

public partial class IngameSceneController : SceneController
{
    private const bool isEnableTheaterStoryCheck = false;

    [SerializeField]
    public Transform world;
	[SerializeField]
	public Transform pieceAnchor;
	[SerializeField]
	GameObject cameraTarget;
	[SerializeField]
	GameObject tileMapObj;
	/// <summary>
	/// Resolved from tileMapObj in SetupComponents; its grid turns grid rects into world positions
	/// for every placed piece and unit body.
	/// </summary>
	IngameTileMap tileMap;
    public IngameStage stage;
	[SerializeField]
	GameObject screenEffectAnchorObj;
	[SerializeField]
	GameObject brakeAnchorObj;
	[SerializeField]
	public PrefabInPrefab touchScreenPrefab = null;
	public IngameTouchScreenWrapper touchScreen = null;
	[SerializeField]
	GameObject worldCameraObj;
	public IngameWorldCameraController worldCamera;
	[SerializeField]
	GameObject hudObj;
    public IngameHudController hud;
    [SerializeField]
    public Camera uiCamera;
    /// <summary>The camera the units' screen parts are drawn with: the UI camera.</summary>
    public Camera canvasCamera { get { return uiCamera; } }
	[SerializeField]
	GameObject UIRoot = null;

    /// <summary>
    /// World-space rectangle covering the whole tile map, from grid cell (0,0) over tileMapData
    /// width by height; set in SetupBossFloor after generation.
    /// </summary>
    Rect movableArea;
    Vector3 anchorPosition;
    public IngameStateMachine sm;
    public IngameRule rule;
    public IngameUnitManager unitManager;

    [SerializeField]
    public IngameSpotlightController spotlightPrefab = null;

    public IngameSpotlightController spotlight;
    public IngameGrayScreenController grayScreen;

    [SerializeField]
    public IngameWorldEffectManager worldEffectManager = null;

    [SerializeField]
    IngameAtkRangeMarker attackRangeMarker;

    public float unitViewPointDistance;

    /// <summary>
    /// Resolves the controller through SceneManager's current scene rather than holding a static
    /// reference.
    /// </summary>
    public static IngameSceneController Instance
    {
        get
        {
            return SceneManager.Instance.GetCurrentScene<IngameSceneController>();
        }
    }
    bool nextFloorRoot;

    public IngameSequence.SequecneMaker sequenceMaker;
    IngameSequence.SequencePlayer sequencePlayer;

    public bool IsAutoMoveNow { get; set; }
    public bool IsGameResume { get; set; }

    public UniRx.Subject<DamageInfo> UnitDamageStream = new UniRx.Subject<DamageInfo>();

    public IngameAtkRangeMarker AtkRangeMarker { get { return attackRangeMarker; } }
    SingleCoroutineUpdater routineUpdater;
    bool isEndFloorLoad;
    bool isNeedSaveOnSudpend;

    UniRx.Subject<Unit> EnterStream = new UniRx.Subject<Unit>();

    List<IngameSequence.LogItem> debugBattleLog = new List<IngameSequence.LogItem>();

    /// <summary>
    /// Must run before floor setup: it resolves the touch screen, HUD, tile map and world camera,
    /// hands this controller to hud.Setup, and creates the spotlight under the piece anchor.
    /// </summary>
    void SetupComponents()
    {
        this.touchScreen = touchScreenPrefab.GetComponentFromChild<IngameTouchScreenWrapper>();
        hud = GameObjectHelper.GetComponent<IngameHudController>(this.hudObj);
        hud.Setup(this);
        tileMap = GameObjectHelper.GetComponent<IngameTileMap>(tileMapObj);
        worldCamera = GameObjectHelper.GetComponent<IngameWorldCameraController>(worldCameraObj);
        SceneManager.Instance.uiRoot = UIRoot;

        this.spotlight = GameObjectHelper.Instantiate<IngameSpotlightController>(spotlightPrefab);
        this.PutToWorld(spotlight.transform);
        spotlight.transform.localPosition = Vector3.zero;
        // Euler(90,0,0) turns the spotlight's forward axis to point straight down onto the floor;
        // this replaces the rotation PutToWorld kept.
        spotlight.transform.localRotation = Quaternion.Euler(90, 0, 0);
        IngameHelper.SetLayerParams2(spotlight.gameObject, this.gameObject.layer, "Ingame", 70);

        // The spotlight is created switched off and stays off until something sets IsActive.
        spotlight.IsActive = false;
    }

    /// <summary>
    /// Predicate for GetGridPoses: a single 1x1 cell qualifies only if it matches the plane-tile
    /// matcher and neither the unit sheet nor the piece sheet holds anything there.
    /// </summary>
    bool IsPiecePutableTile(Vector2I gridPos)
    {
        RectI tileRect = new RectI(gridPos.x, gridPos.y, 1, 1);

        if (!stage.tileMap.planeTileMatcher.IsMatch(ref tileRect))
        {
            return false;
        }

        if (stage.unitSheet.IsUnitExist(ref tileRect))
        {
            return false;
        }

        if (stage.pieceSheet.IsPieceExist(ref tileRect))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Setting Transform.parent keeps the world pose, so the local rotation read next is the old
    /// world rotation expressed in anchor space. ResetLocal then clears the local transform, and
    /// restoring that rotation keeps the object's orientation while moving it to the anchor.
    /// </summary>
    public void PutToWorld(Transform tr)
    {
        tr.parent = pieceAnchor;
        Quaternion localRotation = tr.localRotation;
        TransformHelper.ResetLocal(tr);
        tr.localRotation = localRotation;
    }

    /// <summary>
    /// Generation callback for each room; only boss rooms get the floor's boss enemies.
    /// </summary>
    private void AddBossPiece(IngameRoom room)
    {
        if (room.isBossRoom)
        {
            BossFloorBossEnemies(room);
        }
    }

    /// <summary>
    /// Fills a room with the boss floor's content. Trap and obstacle counts are drawn from the
    /// floor master's min/max with rule.rnd before poses is shuffled; changing this draw order
    /// changes the layout produced by a given seed.
    /// </summary>
    private void AddBossFloorPiece(QuestIngameConcepts.BossFloorModel floor, IngameRoom room, List<Vector2I> poses)
    {
        var floorConcept = this.rule.ConceptModel.GetFloor();
        var floorMaster = SingletonMonoBehaviour<MasterManager>.Instance.GetBossFloorMaster(floor.floorId);

        var enemyConcepts = SectorConceptModel.toEnemyList(floor.enemies, floorConcept.floorLevelWidth);
        var traps = IngameBossFloorGeneration.GetTrapList(floorMaster.trapPattern, this.rule.rnd.RangeInt(floorMaster.trapMin, floorMaster.trapMax)).ToArray();
        var obstacles = IngameBossFloorGeneration.GetObstacleList(floorMaster.obstaclePattern, this.rule.rnd.RangeInt(floorMaster.obstacleMin, floorMaster.obstacleMax)).ToArray();


        rule.rnd.ShuffleList(poses);

        // Enemies are placed first, then treasures, traps and obstacles, all from the same
        // shuffled poses list.
        this.AddEnemiesToBossRoom(room, enemyConcepts, poses, 0);

        foreach(var treasure in floor.items)
        {
            // Each inner loop runs up to pop times but stops as soon as poses is empty, so when no
            // cells remain the later entries place nothing.
            for(int i = 0; i < treasure.pop && 0 < poses.Count; i++)
            {
                AddTreasure(treasure.itemId, treasure.itemNum, poses);
            }
        }

        foreach (var trap in traps)
        {
            for (int i = 0; i < trap.pop && 0 < poses.Count; i++)
            {
                this.AddTrap(trap.trapId, trap.trapLevel, poses);
            }
        }

        foreach (var obstacle in obstacles)
        {
            for (int i = 0; i < obstacle.pop && 0 < poses.Count; i++)
            {
                this.AddObstacle(obstacle.obsId, obstacle.obsLevel, poses);
            }
        }
    }

    /// <summary>
    /// Fills one boss-floor part and returns the positions still listed afterwards. Unlike
    /// AddBossFloorPiece, trap and obstacle counts come fixed from the part and draw nothing from
    /// rnd.
    /// </summary>
    private List<Vector2I> AddBossPartPiece(QuestIngameConcepts.BossFloorPartModel part, IngameRoom room, RectI inSide)
    {
        // Candidates are the free 1x1 cells inside inSide; cells in room.removeList are then
        // dropped one occurrence each.
        var listPose = IngameHelper.GetGridPoses(inSide, IsPiecePutableTile);

        foreach(Vector2I remove in room.removeList)
        {
            listPose.Remove(remove);
        }

        // Only cells whose simple tile id is 1 stay candidates.
        var poses = listPose.FindAll((Vector2I v) => { return stage.tileMap.GetSimpleTileId(ref v) == 1; });
        rule.rnd.ShuffleList(poses);

        var floorConcept = this.rule.ConceptModel.GetFloor();
        var enemyConcepts = SectorConceptModel.toEnemyList(part.enemies, floorConcept.floorLevelWidth);
        var traps = IngameBossFloorGeneration.GetTrapList(part.trapPattern, part.trapCount).ToArray();
        var obstacles = IngameBossFloorGeneration.GetObstacleList(part.obstaclePattern, part.obstacleCount).ToArray();

        // The part's popType goes to enemy placement, whereas the floor-level call passes 0.
        this.AddEnemiesToBossRoom(room, enemyConcepts, poses, part.popType);

        foreach (var treasure in part.items)
        {
            for (int i = 0; i < treasure.pop && 0 < poses.Count; i++)
            {
                AddTreasure(treasure.itemId, treasure.itemNum, poses);
            }
        }

        foreach (var trap in traps)
        {
            for (int i = 0; i < trap.pop && 0 < poses.Count; i++)
            {
                this.AddTrap(trap.trapId, trap.trapLevel, poses);
            }
        }

        foreach (var obstacle in obstacles)
        {
            for (int i = 0; i < obstacle.pop && 0 < poses.Count; i++)
            {
                this.AddObstacle(obstacle.obsId, obstacle.obsLevel, poses);
            }
        }

        return poses;
    }


    /// <summary>
    /// Places fixed extra pieces. Only pieceTypeId 4 is handled; every other type falls through the
    /// switch with no effect.
    /// </summary>
    private void AddExtraObstacle(IList<IngameAutomaticRoom.ExtraPiece> extraPieces)
    {
        if (extraPieces == null) return;

        foreach (var piece in extraPieces)
        {
            switch (piece.pieceTypeId)
            {
                case 4:
                    {
                        var obstacle = new IngameObstaclePieceController();
                        obstacle.Setup(piece.pieceId, piece.lv);
                        // Registration with the unit manager happens before the tile check below,
                        // so it runs even for pieces that are then skipped.
                        unitManager.RegisterPiece(obstacle);
                        Vector2I gridPos = new Vector2I();
                        gridPos = piece.pos;
                        int tileId = stage.tileMap.GetSimpleTileId(ref gridPos);
                        if (tileId == 2)
                        {
                            // In a switch nested in foreach, continue moves to the next extra
                            // piece; a piece whose cell has simple tile id 2 is never put on the
                            // stage.
                            continue;
                        }
                        obstacle.StartGridPos = gridPos;
                        obstacle.GridPos = gridPos;
                        stage.PutPiece(obstacle);

                        obstacle.View_MoveToGridCenter();
                    }

                    break;
            }
        }
    }


    /// <summary>
    /// Scatters restPieceCount pieces over random rooms, excluding the start room and house rooms.
    /// Each pass picks a room with rnd, recomputes its free cells, and either retries or places one
    /// piece at a random free cell.
    /// </summary>
    private void AddPieces(int restPieceCount, Func<IngamePieceController> createPiece)
    {
        int floorIndex = this.rule.floorIndex;
		RandomWrapper rnd = this.rule.rnd;
        List<Vector2I> puttablePoses = new List<Vector2I>();

		while (0 < restPieceCount)
		{
			var room  = rnd.GetAtRandom(this.stage.rooms);
            puttablePoses.Clear();
            IngameHelper.GetGridPoses(room.insideGridRect, IsPiecePutableTile, puttablePoses);

            // Ends early only when the chosen room is unusable and no other room is usable.
            // Example: if only the start room and one completely filled room exist, Any returns
            // false and the method returns even with pieces left.
            if ((puttablePoses.Count <= 0 || room.isStart || room.IsHouse) && !this.stage.rooms.Any(rm => !rm.isStart && !rm.IsHouse && IngameHelper.GetGridPoses(rm.insideGridRect, IsPiecePutableTile).Count > 0)) return;
            // An unusable room is skipped while some other room still has space, so the loop keeps
            // drawing rooms until it hits a usable one.
            if (puttablePoses.Count <= 0) continue;
			if (room.isStart || room.IsHouse)
			{
				continue;
			}

			var putGridPos = rnd.GetAtRandom(puttablePoses);

			var obstacle = createPiece();
			obstacle.StartRoomId = room.stageRoomId;
            obstacle.StartGridPos = putGridPos;
            obstacle.GridPos = putGridPos;
            var gridRect = obstacle.GridRect;

            // The piece's id is written over its whole GridRect in pieceIdGrid, which makes
            // IsPiecePutableTile reject those cells on later passes.
            stage.pieceSheet.pieceIdGrid.SafeSet(ref gridRect, obstacle.StagePieceId);
            obstacle.BodyObj.transform.position = this.tileMap.grid.GetGridRectCenterWorldPos(obstacle.GridRect);

			restPieceCount -= 1;
        }
    }

    /// <summary>
    /// Same placement as AddPieces but confined to one room; it returns once the room has no free
    /// cell, so fewer than restPieceCount pieces may be placed.
    /// </summary>
    private void AddPiecesToRoom(IngameRoom room, int restPieceCount, Func<IngamePieceController> createPiece, Action error = null)
    {
		RandomWrapper rnd = this.rule.rnd;
        List<Vector2I> puttablePoses = new List<Vector2I>();

		while (0 < restPieceCount)
		{
            puttablePoses.Clear();
            IngameHelper.GetGridPoses(room.insideGridRect, IsPiecePutableTile, puttablePoses);

			if (puttablePoses.Count <= 0)
			{
				return;
			}

            var putGridPos = rnd.GetAtRandom(puttablePoses);

			var obstacle = createPiece();
			obstacle.StartRoomId = room.stageRoomId;
            obstacle.StartGridPos = putGridPos;
            obstacle.GridPos = putGridPos;
            var gridRect = obstacle.GridRect;

            stage.pieceSheet.pieceIdGrid.SafeSet(ref gridRect, obstacle.StagePieceId);
            obstacle.BodyObj.transform.position = this.tileMap.grid.GetGridRectCenterWorldPos(obstacle.GridRect);
			restPieceCount -= 1;
        }
    }


    /// <summary>
    /// Builds a predicate for an enemy's top-left cell. The rect of unitGridSize anchored there
    /// must be plane tile, free of units and obstacle pieces, and not near a road. Example: size
    /// (2,2) at (3,4) tests the rect with position (3,4) and size (2,2). Non-obstacle pieces do not
    /// block.
    /// </summary>
    private Predicate<Vector2I> CreateAddEnemyFilter(Vector2I unitGridSize)
    {
        Predicate<Vector2I> enemyFilter = (Vector2I startGridPos) => {
            RectI gridRect = default(RectI); gridRect.position = startGridPos; gridRect.size = unitGridSize;
            if (false == stage.tileMap.planeTileMatcher.IsMatch(ref gridRect)) return false;
            if (stage.unitSheet.IsUnitExist(ref gridRect)) return false;
            if (stage.pieceSheet.IsObstaclePieceExist(ref gridRect)) return false;
            if (stage.IsNearRoad(ref gridRect)) return false;

            return true;
        };
        return enemyFilter;
    }

    /// <summary>
    /// Same checks as CreateAddEnemyFilter, plus the room's arrange map must hold id 1 at the
    /// anchor cell; the other cells of a larger unit's rect are not checked against the arrange
    /// map.
    /// </summary>
    private Predicate<Vector2I> CreateAddEnemyFilterArrange(IngameRoom room, Vector2I unitGridSize)
    {
        Predicate<Vector2I> enemyFilter = (Vector2I startGridPos) => {
            RectI gridRect = default(RectI); gridRect.position = startGridPos; gridRect.size = unitGridSize;
            if (false == stage.tileMap.planeTileMatcher.IsMatch(ref gridRect)) return false;
            if (stage.unitSheet.IsUnitExist(ref gridRect)) return false;
            if (stage.pieceSheet.IsObstaclePieceExist(ref gridRect)) return false;
            if (stage.IsNearRoad(ref gridRect)) return false;
            if (room.arrange.GetArrangeId(startGridPos) != 1) return false;

            return true;
        };
        return enemyFilter;
    }



    /// <summary>
    /// Lists treasure-puttable cells in a square of side ingame_DropableRange, or 9 when the
    /// setting is zero or below, around basePos, nearest first.
    /// </summary>
    IList<Vector2I> GetTreasurePuttablePosesInroom(Vector2I basePos)
    {
        int range = SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingame_DropableRange;
        if(range <= 0)
        {
            range = 9;
        }

        Vector2I dropGridSize = new Vector2I(range, range);

        // Integer halving centres odd sizes: range 9 at base (10,10) starts at (6,6) and covers
        // 6..14 on each axis. An even range such as 4 starts at (8,8) and covers 8..11, one cell
        // off centre.
        Vector2I dropablePosFirst = new Vector2I(basePos.x - dropGridSize.x / 2, basePos.y - dropGridSize.y / 2);

        RectI areaFirst = new RectI(dropablePosFirst.x, dropablePosFirst.y, dropGridSize.x, dropGridSize.y);
        List<Vector2I> listPoses = IngameHelper.GetGridPoses(areaFirst, stage.treasurePutableCellMatcher.IsMatch);

        // Sorted by squared distance to basePos; List.Sort is unstable, so cells at equal distance
        // have no fixed order.
        listPoses.Sort((Vector2I a, Vector2I b) =>
        {
            int l = Vector2I.SqrDistance(basePos, a);
            int r = Vector2I.SqrDistance(basePos, b);

            return l.CompareTo(r);
        });

        return listPoses;
    }

    /// <summary>
    /// Collects enemy-eligible cells from every room, using the first model's grid size for all,
    /// and leaves out the start cell of the start room. The shuffle advances the seeded rule.rnd.
    /// </summary>
    void AddEnemiesToFloor(IList<EnemyUnitModel> enemyUnitModels)
    {
        if(enemyUnitModels.Count <= 0) return;

        List<Vector2I> puttablePosesAll = new List<Vector2I>();
        var unitGridSize = enemyUnitModels[0].GridSize;
        Predicate<Vector2I> enemyFilter = this.CreateAddEnemyFilter(unitGridSize);

        foreach (var room in stage.rooms)
        {
            var listPoses = IngameHelper.GetGridPoses(room.insideGridRect, enemyFilter);

            // The start cell is the room's startGridPos when set, otherwise the centre of its
            // inside rect.
            if (room.isStart) listPoses.Remove(room.startGridPos ?? room.insideGridRect.center);
            puttablePosesAll.AddRange(listPoses);
        }
        rule.rnd.ShuffleList(puttablePosesAll);
    }

    /// <summary>
    /// Places each enemy model in the room, one candidate cell per model, until the cells run out.
    /// Traps become trap pieces; other models become units with a spawn trigger, a random facing
    /// and a spot on the unit sheet.
    /// </summary>
    void AddEnemiesToRoom(IngameRoom room, IList<EnemyUnitModel> enemyUnitModels)
    {
        if (enemyUnitModels.Count <= 0) return;
        int floorIndex = this.rule.floorIndex;
        RandomWrapper rnd = this.rule.rnd;

        List<Vector2I> puttablePosesInRoom = null;
        var roomRect = room.insideGridRect;
        var unitGridSize = enemyUnitModels[0].GridSize;
        Predicate<Vector2I> enemyFilter = this.CreateAddEnemyFilter(unitGridSize);

        // Chooses the candidate order: sorted by distance from the room centre, nearest first, or
        // shuffled. Either way, index 0 is taken for each model.
        if(rnd.Bool_100(0))
        {
            puttablePosesInRoom = IngameHelper.GetGridPoses(roomRect, enemyFilter);
            if (room.isStart) puttablePosesInRoom.Remove(room.startGridPos ?? room.insideGridRect.center);
            puttablePosesInRoom.Sort((Vector2I a, Vector2I b) =>
            {
                var center = roomRect.center;
                var dl = Vector2.Distance(center, a);
                var dr = Vector2.Distance(center, b);
                return dl.CompareTo(dr);
            });
        }
        else
        {
            puttablePosesInRoom = IngameHelper.GetGridPoses(roomRect, enemyFilter);
            if (room.isStart) puttablePosesInRoom.Remove(room.startGridPos ?? room.insideGridRect.center);
            rnd.ShuffleList(puttablePosesInRoom);
        }

        for (int r = 0; r < enemyUnitModels.Count; r++)
        {
            // フィルタを掛ける
            ListHelper.Filter(puttablePosesInRoom, enemyFilter);

            if (puttablePosesInRoom.Count <= 0) break;
            Vector2I startGridPos = puttablePosesInRoom[0];
            EnemyUnitModel enemyUnitM = enemyUnitModels[r];

            // トラップ
            if (MasterDataId.IsTrap(enemyUnitM.unitId))
            {
                // 通常の【床】だけから選択するので注意
                var puttablePosesUnit = IngameHelper.GetGridPoses(roomRect, IsPiecePutableTile);
                if (room.isStart) puttablePosesUnit.Remove(room.startGridPos ?? room.insideGridRect.center);
                rnd.ShuffleList(puttablePosesUnit);
                if (puttablePosesUnit.Count <= 0) continue;
                startGridPos = puttablePosesUnit[0];

                var trap = new IngameTrapPieceController();
                trap.Setup(enemyUnitM.unitId, 0);
                unitManager.RegisterPiece(trap);

                trap.DropId = enemyUnitM.dropId;
                trap.DropCount = enemyUnitM.dropCount;

                trap.StartGridPos = startGridPos;
                trap.GridPos = startGridPos;
                var gridRest = trap.GridRect;

                stage.pieceSheet.pieceIdGrid.SafeSet(ref gridRest, trap.StagePieceId);
                trap.BodyObj.transform.position = this.tileMap.grid.GetGridRectCenterWorldPos(trap.GridRect);
            }
            else
            {
                // ユニット化
                int replaceTrapId = IUnitWithLvModelExt.GetReplasableTrapId(enemyUnitM.UnitWithLv);
                IngameUnitPieceController unit = this.unitManager.CreateSoloUnit(enemyUnitM, IngameUnitWorkType.Enemy);
                // A nonzero replaceable trap id turns the unit into a summoned one: a treasure
                // piece linked by SummonUnitStageId is placed on a random free 1x1 cell instead.
                if(replaceTrapId != 0)
                {
                    var puttablePosesUnit = IngameHelper.GetGridPoses(roomRect, IsPiecePutableTile);
                    if (room.isStart) puttablePosesUnit.Remove(room.startGridPos ?? room.insideGridRect.center);
                    rnd.ShuffleList(puttablePosesUnit);
                    startGridPos = puttablePosesUnit[0];

                    unit.SpawnTriggerType = UnitSpawnTriggerType.Summon;
                    var treasure = new IngameTreasurePieceController();
                    bool isBoss = true;
                    treasure.SummonUnitStageId = unit.StagePieceId;
                    treasure.Setup(0, 0, isBoss);
                    unitManager.RegisterPiece(treasure);

                    treasure.GridPos = startGridPos;
                    var gridRest = treasure.GridRect;

                    stage.pieceSheet.pieceIdGrid.SafeSet(ref gridRest, treasure.StagePieceId);
                    treasure.BodyObj.transform.position = this.tileMap.grid.GetGridRectCenterWorldPos(treasure.GridRect);
                }
                room.enemyIds.Add(unit.StagePieceId);

                // A boss outside a boss room makes the room closable and flags it as holding a
                // boss. This runs before the trigger choice below, so such a boss gets the Inroom
                // trigger unless the room's popType is nonzero.
                if (unit.IsBoss)
                {
                    if(!room.isBossRoom)
                    {
                        room.isClosable = true;
                        room.hasBoss = true;
                    }
                }

                // Summoned units keep the Summon trigger. For the others, a nonzero room popType
                // wins, then closable, start or boss rooms force Inroom, otherwise the model's own
                // trigger is used.
                if (replaceTrapId == 0)
                {
                    if(room.ConceptRoom.popType != 0)
                    {
                        unit.SpawnTriggerType = (UnitSpawnTriggerType)room.ConceptRoom.popType;
                    }
                    else if (room.isClosable || room.isStart || room.isBossRoom)
                    {
                        unit.SpawnTriggerType = UnitSpawnTriggerType.Inroom;
                    }
                    else
                    {
                        unit.SpawnTriggerType = enemyUnitM.UnitWithLv.SpawnTriggerType;
                    }
                }
                unit.StartRoomId = room.stageRoomId;
                unit.StartGridPos = startGridPos;
                unit.GridPos = startGridPos;
                var rndDir = (Vector2I)rnd.GetAtRandom(IngameHelper.Around4Grid);
                unit.GridDir = rndDir;
                // Only the Infroor trigger starts a unit spawned; every other trigger starts it
                // asleep, and the Spawned render flag mirrors that.
                if(unit.SpawnTriggerType == UnitSpawnTriggerType.Infroor)
                {
                    unit.SpawnState = IngameUnitSpawnState.Spawned;
                }
                else
                {
                    unit.SpawnState = IngameUnitSpawnState.Sleep;
                }
                unit.SetRenderFlag(IngamePieceRenderFlags.Spawned, unit.IsSpawned);

                // The group view is synced to the new direction and cell before the unit goes onto
                // the unit sheet.
                unit.Group.View.SyncDir();
                unit.Group.View.SyncPos();
                stage.unitSheet.PutUnit(unit);
            }
        }
    }

    /// <summary>
    /// Like AddEnemiesToRoom, but candidates must lie on arrange id 1. The candidate list is built
    /// and shuffled once, then re-filtered each pass. Trap models are not split off here.
    /// </summary>
    void AddEnemiesToArrangeRoom(IngameRoom room, IList<EnemyUnitModel> enemyUnitModels)
    {
        if(enemyUnitModels.Count <= 0) return;

        int floorIndex = this.rule.floorIndex;
        RandomWrapper rnd = this.rule.rnd;

        var roomRect = room.insideGridRect;
        var unitGridSize = enemyUnitModels[0].GridSize;
        Predicate<Vector2I> enemyFilter = this.CreateAddEnemyFilterArrange(room, unitGridSize);

        var puttablePosesInRoom = IngameHelper.GetGridPoses(roomRect, enemyFilter);
        rnd.ShuffleList(puttablePosesInRoom);

        for (int r = 0; r < enemyUnitModels.Count; r++)
        {
            // フィルタを掛ける
            ListHelper.Filter(puttablePosesInRoom, enemyFilter);

            if (puttablePosesInRoom.Count <= 0) break;

            Vector2I startGridPos = puttablePosesInRoom[0];
            EnemyUnitModel enemyUnitM = enemyUnitModels[r];

            // ユニット化
            int replaceTrapId = IUnitWithLvModelExt.GetReplasableTrapId(enemyUnitM.UnitWithLv);
            IngameUnitPieceController unit = this.unitManager.CreateSoloUnit(enemyUnitM, IngameUnitWorkType.Enemy);
            // Here the replacement is a trap from CreateTrap, linked to the unit through
            // SummonUnitId, rather than a treasure piece.
            if (replaceTrapId != 0)
            {
                var puttablePosesUnit = IngameHelper.GetGridPoses(roomRect, IsPiecePutableTile);
                if (room.isStart) puttablePosesUnit.Remove(room.startGridPos ?? room.insideGridRect.center);
                rnd.ShuffleList(puttablePosesUnit);
                startGridPos = puttablePosesUnit[0];

                unit.SpawnTriggerType = UnitSpawnTriggerType.Summon;
                IngameTrapPieceController trap = unitManager.CreateTrap(replaceTrapId, 0);
                trap.SummonUnitId = unit.StagePieceId;
                trap.StartGridPos = startGridPos;
                trap.GridPos = startGridPos;
                var gridRest = trap.GridRect;

                stage.pieceSheet.pieceIdGrid.SafeSet(ref gridRest, trap.StagePieceId);
                trap.BodyObj.transform.position = this.tileMap.grid.GetGridRectCenterWorldPos(trap.GridRect);
            }
            room.enemyIds.Add(unit.StagePieceId);

            // In arranged rooms any boss makes the room closable, even a boss room, and hasBoss is
            // not set.
            if (unit.IsBoss)
            {
                room.isClosable = true;
            }

            if (replaceTrapId == 0)
            {
                if (room.ConceptRoom.popType != 0)
                {
                    unit.SpawnTriggerType = (UnitSpawnTriggerType)room.ConceptRoom.popType;
                }
                else if (room.isClosable || room.isStart)
                {
                    unit.SpawnTriggerType = UnitSpawnTriggerType.Inroom;
                }
                else
                {
                    unit.SpawnTriggerType = enemyUnitM.UnitWithLv.SpawnTriggerType;
                }

                // Setup id 10 overrides whatever trigger was chosen above with None.
                if (room.ConceptRoom.setupId == 10)
                {
                    unit.SpawnTriggerType = UnitSpawnTriggerType.None;
                }
            }
            unit.StartRoomId = room.stageRoomId;
            unit.StartGridPos = startGridPos;
            unit.GridPos = startGridPos;
            var rndDir = (Vector2I)rnd.GetAtRandom(IngameHelper.Around4Grid);
            unit.GridDir = rndDir;
            // Unlike AddEnemiesToRoom, the body object is also shown or hidden directly to match
            // the spawn state.
            if (unit.SpawnTriggerType == UnitSpawnTriggerType.Infroor)
            {
                unit.SpawnState = IngameUnitSpawnState.Spawned;
                unit.UnitBody.bodyObj.SetActive(true);
            }
            else
            {
                unit.SpawnState = IngameUnitSpawnState.Sleep;
                unit.UnitBody.bodyObj.SetActive(false);
            }
            unit.SetRenderFlag(IngamePieceRenderFlags.Spawned, unit.IsSpawned);

            unit.Group.View.SyncDir();
            unit.Group.View.SyncPos();
            stage.unitSheet.PutUnit(unit);
        }
    }

    /// <summary>
    /// Places the boss floor's bosses on the room's arrange targets for 9, shuffled with rule.rnd,
    /// with pop type 0.
    /// </summary>
    void BossFloorBossEnemies(IngameRoom targetRoom)
    {
        var floor = this.rule.ConceptModel.GetFloor();
        var floorModel = this.rule.ConceptModel.GetBossFloor();
        var poses = targetRoom.arrange.GetArrangeTargets(9);
        List<EnemyUnitModel> enemies = SectorConceptModel.toEnemyList(floorModel.bosses, floor.floorLevelWidth);

        rule.rnd.ShuffleList(poses);

        AddEnemiesToBossRoom(targetRoom, enemies, poses, 0);
    }

    /// <summary>
    /// Coroutine that builds the boss floor and places the player. Seeding both random sources
    /// before SetupBossFloorGenerate makes the layout repeat for the same pseed and fseed.
    /// </summary>
    private IEnumerator SetupBossFloor()
    {
        var concept = this.rule.ConceptModel;
        var floor = this.rule.ConceptModel.GetFloor();
        var bossFloor = this.rule.ConceptModel.GetBossFloor();
        this.rule.rnd = RandomWrapper.CreateXorshift(floor.pseed);
        this.rule.rndFloor = RandomWrapper.CreateXorshift(floor.fseed);
        var rnd = this.rule.rnd;
        this.rule.endFlags = EnEndFlags.None;
        this.rule.waitFlags = EnWaitFlags.None;
        this.SetupBossFloorGenerate();
        // Computed after generation, so it covers the generated tile map's full width and height.
        this.movableArea = this.tileMap.grid.GetWorldRectByGridRect(new RectI(0, 0, this.tileMap.tileMapData.width, this.tileMap.tileMapData.height));

        // Waits one short effect-frame interval before the player unit is placed.
        yield return IngameHelper.SecToFxFrame(0.05f);

        var unitGroup = unitManager.ownUnitGroup;
        var unit = unitManager.ownUnitGroup.Leader;

        // Falls back to cell (5,5) when no start room was generated; otherwise uses the start
        // room's startGridPos, or the centre cell of its inside rect.
        Vector2I startGridPos = new Vector2I(5, 5);
        if (this.stage.startRoom != null)
        {
            var room = this.stage.startRoom;
            startGridPos = room.startGridPos ?? this.tileMap.grid.GetGridRectCenterGridPos(room.insideGridRect);
        }
        unit.GridPos = startGridPos;

        if (false == stage.CanStand(ref startGridPos, unit))
        {
        }

        stage.unitSheet.PutUnit(unit);

        unitGroup.View.SyncDir();
        unitGroup.View.SyncPos();
        unitGroup.View.OpenPosition();

        hud.blockNameText.Text = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.blockName;
        // Floor labels are floorIndex plus the sector's floorStart. Example: floorStart 11,
        // floorIndex 0 and FloorCount 5 show "B11" now and "B15" as the base floor.
        hud.nowFloorText.Text = string.Format("B{0}", rule.floorIndex + SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.sector.floorStart);
        hud.baseFloorText.Text = string.Format("B{0}", SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.sector.floorStart + concept.FloorCount - 1);

        // Minimap
        hud.minimap.SetupFloor();

        hud.minimap.SetPlayerGridPosition(unitManager.ownUnit.GridRect.position);
    }

    /// <summary>
    /// Runs the generator with callbacks. The size callback must fire before any room callback,
    /// because floorImage stays null until it runs and the room callback draws into it.
    /// </summary>
    private void SetupBossFloorGenerate()
    {
        var concept = this.rule.ConceptModel;
        var floor = concept.GetFloor();
        this.stage.tileMap.LoadTileMap(concept.Tileset);

        IngameTileImage floorImage = null;
        int floorW = 0;
        int floorH = 0;

        IngameBossFloorGeneration gen = new IngameBossFloorGeneration();
        gen.Generate(
            this.rule,
            ( (int _floorW, int _floorH) => {
                floorW = _floorW;
                floorH = _floorH;
                floorImage = IngameTileImage.CreateEmpty(floorW, floorH, 0);
                this.stage.SetSize(floorW, floorH);
                this.stage.tileMap.baseTileMapData = floorImage;
            }),
            ((int x, int y, IngameRoom room) => {
                // Room ids are 1-based in add order: the first room gets 1, the second 2.
                room.stageRoomId = stage.rooms.Count + 1;
                this.stage.rooms.Add(room);
                if(room.isStart)
                {
                    this.stage.startRoom = room;
                }
                floorImage.DrawImage(x, y, room.image);
                // Calls back once per inside cell, shifted by the room's position, so roomSheet
                // maps each floor cell of the room's interior to that room.
                IngameTileImage.DrawImage(
                    new Rect(0, 0, floorW, floorH),
                    new Rect(0, 0, room.insideGridRect.width, room.insideGridRect.height),
                    new Rect(0, 0, room.insideGridRect.width, room.insideGridRect.height),
                    room.insideGridRect.position,
                    (int wx, int wy, int sx, int sy) =>
                    {
                        this.stage.roomSheet.Set(wx, wy, room);
                    });
            }),
            AddBossPiece,
            AddExtraObstacle,
            AddBossPartPiece,
            AddBossFloorPiece
            );

        // The composed floor image becomes the base tile image only after every room has been
        // drawn into it.
        this.stage.tileMap.SetBaseTileImage(floorImage);
    }


    public float waitInput_formationOpenStartSec; //foldingのアニメーション待機
    public float waitInput_cameraUnzoomStartSec;
    IngameSceneState.WaitInputSubState waitInputSubState;

    /// <summary>
    /// 注目しているユニット
    /// </summary>
    public IngamePieceController focusedUnit;

    //アイテム拾いに移動したりしたり
    Transform cameraSecondTarget = null;

    /// <summary>
    /// カメラ固定位置
    /// 今のところしないことが多いので、試作段階
    /// </summary>
    Transform cameraFiexedTarget = null;

    public PlayerCamera playerCamera;

    #region シーケンス

    SingleCoroutineUpdater playerCameraMoveUpdater;

    #endregion

    UnitActionGroups lastActionGroups;
    int nowRoomId;
    int startTurn;
}
