/*
 * Builds one dungeon floor for the in-game scene. SetupStage reads the stored progress into a new
 * rule, creates the player units and registers them as the own group. SetupConceptFloor, run as a
 * coroutine, then relies on that rule and group: it reseeds the random generators, has
 * SetupConceptGenerate draw the map and collect rooms, and fills the rooms in order: special-room
 * pieces and enemies, random room pieces and enemies, then floor-wide treasure. Last it places the
 * leader on the start tile and fills the HUD. The Add helpers take cells from a position list the
 * caller owns, so pieces placed together never reuse a cell.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UniRx;

public partial class IngameSceneController : SceneController {

//------------------------
//sub
//------------------------
	void AddEnemiesToBossRoom( IngameRoom room, List<EnemyUnitModel> enemyUnitModels, List<Vector2I> poses, int popType = 0 )
	{
		// Each enemy takes the first cell left in poses, and that cell is removed at the end of
		// the pass. Cells are used in list order, so the caller decides the layout. Once poses is
		// empty, the remaining enemies are skipped and never created.
		if( 0 < poses.Count ){
			int	enemyNumMax = enemyUnitModels.Count;
			for( int enemyNum = 0 ; enemyNum < enemyNumMax ; ++enemyNum ){
				if( 0 == poses.Count ){ continue; }
				Vector2I		randomPos = poses[ 0 ];
				EnemyUnitModel	enemyUnitModel = enemyUnitModels[ enemyNum ];
				// A non-zero id means the enemy hides behind a trap piece and is summoned from it,
				// not spawned directly.
				int				enemyTrapId = enemyUnitModel.UnitWithLv.GetReplasableTrapId();
				IngameUnitPieceController	unit = unitManager.CreateSoloUnit( enemyUnitModel, IngameUnitWorkType.Enemy );
				if( 0 != enemyTrapId ){
					unit.SpawnTriggerType = UnitSpawnTriggerType.Summon;
					IngameTreasurePieceController	trap = new IngameTreasurePieceController();
					// The trap records the unit's stage id so the trap knows which unit to summon;
					// it sits on the same cell as the unit.
					trap.SummonUnitStageId = unit.StagePieceId;
					trap.Setup( 0, 0, true );
					unitManager.RegisterPiece( trap );
					trap.StartGridPos = randomPos;
					trap.GridPos = randomPos;
					stage.pieceSheet.pieceIdGrid.SafeSet( trap.GridRect, trap.StagePieceId );
					trap.BodyObj.transform.position = tileMap.grid.GetGridRectCenterWorldPos( trap.GridRect );
				}
				// Without a trap, a non-zero popType overrides the trigger set in the master data;
				// a popType of 0 keeps the master-data value.
				if( 0 == enemyTrapId ){
					if( 0 != popType ){
						unit.SpawnTriggerType = (UnitSpawnTriggerType)popType;
					}else{
						unit.SpawnTriggerType = enemyUnitModel.UnitWithLv.SpawnTriggerType;
					}
				}
				room.enemyIds.Add( unit.StagePieceId );
				// One boss in the room is enough to make the room closable.
				if( unit.IsBoss ){
					room.isClosable = true;
				}
				// For trap-free enemies, this replaces the trigger chosen above, so the Infroor
				// check below sees Inroom for them.
				if( 0 == enemyTrapId ){
					//出現条件をルームに
					unit.SpawnTriggerType = UnitSpawnTriggerType.Inroom;
				}
				unit.StartRoomId = room.stageRoomId;
				unit.StartGridPos = randomPos;
				unit.GridPos = randomPos;
				unit.GridDir = rule.rnd.GetAtRandom( IngameHelper.Around4Grid );

				// Units with the Infroor trigger are live at once; all others start asleep, and
				// the render flag below follows that state.
				if( unit.SpawnTriggerType == UnitSpawnTriggerType.Infroor ){
					unit.SpawnState = IngameUnitSpawnState.Spawned;
				}else{
					unit.SpawnState = IngameUnitSpawnState.Sleep;
				}
				unit.SetRenderFlag( IngamePieceRenderFlags.Spawned, unit.IsSpawned );

				// The view needs direction and position synced before the unit is put on the unit
				// sheet, or it would draw at its old transform.
				unit.Group.View.SyncDir();
				unit.Group.View.SyncPos();

				stage.unitSheet.PutUnit( unit );
				poses.RemoveAt( 0 );
			}
		}
	}

	void SetupStage()
	{
		// The rule is rebuilt from the stored progress every time, so any rule state from an
		// earlier floor is dropped here.
		IngameProgressModel	gameProgress = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress;

		rule = new IngameRule();
		rule.Read( gameProgress );

//周囲プレイヤー情報、自分の座標を設定

		List<IngameUnitPieceController>	playerUnits = new List<IngameUnitPieceController>();

		List<PlayerUnitBaseModel>		ownUnits = gameProgress.preStartInfo.ownUnits;
		for( int ownUnitNum = 0 ; ownUnitNum < ownUnits.Count ; ++ownUnitNum ){
			PlayerUnitBaseModel	ownUnit = ownUnits[ ownUnitNum ];
			// Serial numbers are 1-based, so the first unit in ownUnits gets 1.
			int					unitSerialNo = ownUnitNum + 1;
			PlayerUnitModel		unitModel = new PlayerUnitModel( ownUnit );
			// With realtime level-up, the saved level is ignored and each unit starts at level 1
			// with 0 exp. If the quest keeps per-unit data, it is read by the same index as
			// ownUnits, so both lists must stay in the same order.
			if( SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.IsEnableRealtimeLvup ){
				unitModel.level = 1;
				unitModel.exp = 0;
				if( ( null != gameProgress.quest ) && ( false == ListHelper.IsNullOrEmpty( gameProgress.quest.playerUnits ) ) ){
					IngameProgress.PlayerUnitPiece	playerPieceData = gameProgress.quest.playerUnits.GetOrException( ownUnitNum, "playerUnits" );
					unitModel.level = playerPieceData.lv;
					unitModel.exp = playerPieceData.earnedExp;
				}
			}

			IngameUnitPieceController	playerUnit;
			// Only the unit whose playerId matches the local uid becomes OwnPlayer; every other
			// unit is a friend.
			if( SingletonMonoBehaviour<GameRuleManager>.Instance.Uid == ownUnit.playerId ){
				playerUnit = unitManager.CreateUnit( unitModel, IngameUnitWorkType.OwnPlayer, unitSerialNo );
			}else{
				playerUnit = unitManager.CreateUnit( unitModel, IngameUnitWorkType.FriendPlayer, unitSerialNo );
			}
			playerUnits.Add( playerUnit );
		}

//ユニットグループ

		IngameUnitGroup				unitGroup = new IngameUnitGroup( 1, playerUnits );
		// The group gets id 1 and becomes the own group that SetupConceptFloor later reads to find
		// the leader.
		unitManager.RegisterGroup( unitGroup );
		unitManager.ownUnitGroup = unitGroup;

//周囲プレイヤー情報、自分の座標を設定
		IngameUnitGroup	ownGroup = unitManager.ownUnitGroup;
		// Player units are marked spawned straight away, unlike enemies, and each one logs its
		// spawn into the sequence maker.
		for( int ownUnitNum = 0 ; ownUnitNum < ownGroup.units.Count ; ++ownUnitNum ){
			IngameUnitPieceController	playerUnit = ownGroup.GetAt( ownUnitNum );
			playerUnit.SpawnState = IngameUnitSpawnState.Spawned;
			playerUnit.SetRenderFlag( IngamePieceRenderFlags.Spawned, playerUnit.IsSpawned );
			playerUnit.SpawnLog( sequenceMaker );
		}

		hud.UINeutralMenu.uiUnitGroup.Setup( ownGroup );

		// The coin counter starts from the rule's dropCoin, not from zero like the other counters.
		hud.GotCoinCount.Value = rule.dropCoin;
		hud.GotUnitCount.Value = 0;
		hud.GotItemCount.Value = 0;
		hud.GotScoreCount.Value = 0;
	}

//トラップ
	void AddTrap( int trapId, int trapLevel, List<Vector2I> poses )
	{
		// The trap is created before the cell is checked, so a trap is made even when no usable
		// cell is left and the method returns.
		Vector2I	randomPos = ListHelper.Shift( poses );
		IngameTrapPieceController	trap = unitManager.CreateTrap( trapId, trapLevel );
		int	mapTileId = stage.tileMap.GetSimpleTileId( ref randomPos );
		// A cell whose simple tile id is 2 is swapped for the next cell only once; that second
		// cell is not checked again.
		if( 2 == mapTileId ){
			if( 0 == poses.Count ){ return ; }
			randomPos = ListHelper.Shift( poses );
		}
		trap.StartGridPos = randomPos;
		trap.GridPos = randomPos;
		// Writing the piece id into pieceIdGrid marks the cells as taken, which ArrangeExtraPiece
		// checks through GetOr.
		stage.pieceSheet.pieceIdGrid.SafeSet( trap.GridRect, trap.StagePieceId );
		trap.BodyObj.transform.position = tileMap.grid.GetGridRectCenterWorldPos( trap.GridRect );
	}

//障害物
	void AddObstacle( int obstacleId, int obstacleLevel, List<Vector2I> poses )
	{
		Vector2I	randomPos = ListHelper.Shift( poses );
		IngameObstaclePieceController	obstacle = new IngameObstaclePieceController();
		obstacle.Setup( obstacleId, obstacleLevel );
		unitManager.RegisterPiece( obstacle );
		int	mapTileId = stage.tileMap.GetSimpleTileId( ref randomPos );
		// Same tile-2 retry as AddTrap; the obstacle is already registered at this point.
		if( 2 == mapTileId ){
			if( 0 == poses.Count ){ return ; }
			randomPos = ListHelper.Shift( poses );
		}
		obstacle.StartGridPos = randomPos;
		obstacle.GridPos = randomPos;
		stage.pieceSheet.pieceIdGrid.SafeSet( obstacle.GridRect, obstacle.StagePieceId );
		obstacle.BodyObj.transform.position = tileMap.grid.GetGridRectCenterWorldPos( obstacle.GridRect );
	}

//アイテム
	void AddTreasure( int itemId, int itemNum, List<Vector2I> poses )
	{
		Vector2I	randomPos = ListHelper.Shift( poses );
		int	mapTileId = stage.tileMap.GetSimpleTileId( ref randomPos );
		// Here the cell is checked before any piece is created, so returning early leaves nothing
		// behind.
		if( 2 == mapTileId ){
			if( 0 == poses.Count ){ return ; }
			randomPos = ListHelper.Shift( poses );
		}

		IngamePieceController	newPiece;
		// Item ids that are trap ids become a level-0 trap marked as an item; other ids become a
		// treasure piece holding itemNum.
		if( MasterDataId.IsTrap( itemId ) ){
			IngameTrapPieceController	newTrap = unitManager.CreateTrap( itemId, 0 );
			newTrap.IsItem = true;
			newPiece = newTrap;
		}else{
			IngameTreasurePieceController	newTreasure = new IngameTreasurePieceController();
			ItemMasterModel	itemMaster = SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster( itemId );
			bool			isFree = true;
			newTreasure.Setup( itemId, itemNum, isFree );
			unitManager.RegisterPiece( newTreasure );
			newPiece = newTreasure;
		}

		// Unlike traps and obstacles, item pieces get only GridPos, with no StartGridPos.
		newPiece.GridPos = randomPos;
		stage.pieceSheet.pieceIdGrid.SafeSet( newPiece.GridRect, newPiece.StagePieceId );
		newPiece.BodyObj.transform.position = tileMap.grid.GetGridRectCenterWorldPos( newPiece.GridRect );
	}

	//--------------------------------
	//	sec
	//--------------------------------
	void AutomaticRoomTreasureTrap() {
		SectorConceptModel	concept = rule.ConceptModel;
		RandomWrapper		rnd = rule.rnd;

		for( int sectionRoomNum = 0 ; sectionRoomNum < stage.rooms.Count ; sectionRoomNum++ ){
			IngameRoom					room = stage.rooms[ sectionRoomNum ];

			// Rooms with no normals entry get no random pieces.
			if( null == room.ConceptRoom.normals ){ continue; }

			List<Vector2I>				poses = new List<Vector2I>();

			// Cells come from the room interior that pass IsPiecePutableTile, minus the cells in
			// the room's removeList.
			poses = IngameHelper.GetGridPoses( room.insideGridRect, IsPiecePutableTile );
			foreach( Vector2I pos in room.removeList ){
				poses.Remove( pos );
			}
			rnd.ShuffleList( poses );

			// Items, traps and obstacles draw from one shuffled list, so items claim cells first
			// and obstacles get what is left. Each pop is a count of copies, and filling stops
			// quietly when the room runs out of cells.
			foreach( QuestIngameConcepts.TreasureModel itemNumSet in room.ConceptRoom.normals.items ){
				for( int i = 0 ; i < itemNumSet.pop ; i++ ){
					if( 0 == poses.Count ){
						break;
					}
					AddTreasure( itemNumSet.itemId, itemNumSet.itemNum, poses );
				}
			}

			foreach( QuestIngameConcepts.TrapModel trapSet in room.ConceptRoom.normals.traps ){
				for( int i = 0 ; i < trapSet.pop ; i++ ){
					if( 0 == poses.Count ){
						break;
					}
					AddTrap( trapSet.trapId, trapSet.trapLevel, poses );
				}
			}
			foreach( QuestIngameConcepts.ObstacleModel obstacleSet in room.ConceptRoom.normals.obss ){
				for( int i = 0 ; i < obstacleSet.pop ; i++ ){
					if( 0 == poses.Count ){
						break;
					}
					AddObstacle( obstacleSet.obsId, obstacleSet.obsLevel, poses );
				}
			}
		}
	}

	void AutomaticRoomEnemies() {
		QuestIngameConcepts.FloorModel	floorModel = rule.FloorModel;
		RandomWrapper		rnd = rule.rnd;

		//選択漏れの敵を抽選
		var	useForceScatterEnemies = new Dictionary<int,List<QuestIngameConcepts.EnemyModel>>();

		//選択漏れがあれば作成
		if( ( null != floorModel.enemies ) && ( 0 < floorModel.enemies.Length ) ) {
			// Every room gets a bucket, including rooms with no normals, so a room without its own
			// enemies can still receive scattered floor enemies. Dictionary.Add throws if two
			// rooms share a roomId.
			foreach( IngameRoom room in stage.rooms ) {
				useForceScatterEnemies.Add( room.roomId, new List<QuestIngameConcepts.EnemyModel>() );
			}

			// Each floor-level enemy goes to one room picked at random, so one room can get
			// several and others none.
			foreach( QuestIngameConcepts.EnemyModel enemyModel in floorModel.enemies ) {
				IngameRoom	rndRoom = rnd.GetAtRandom( stage.rooms );
				useForceScatterEnemies[  rndRoom.roomId ].Add( enemyModel );
			}
		}

		SectorConceptModel	concept = rule.ConceptModel;
		for( int sectionRoomNum = 0 ; sectionRoomNum < stage.rooms.Count ; sectionRoomNum++ ){
			IngameRoom					room = stage.rooms[ sectionRoomNum ];

		//モンスターの生成

			List<EnemyUnitModel>	enemyUnitModels = ( null == room.ConceptRoom.normals ) ? new List<EnemyUnitModel>() : SectorConceptModel.toEnemyList(
					room.ConceptRoom.normals.enemies, floorModel.floorLevelWidth
				);

//エンドレス追加エネミー
			if( useForceScatterEnemies.ContainsKey( room.roomId ) ) {
				// Scattered floor enemies join the room's own list before shuffling, so both kinds
				// mix in the placement order.
				enemyUnitModels.AddRange(
					SectorConceptModel.toEnemyList( useForceScatterEnemies[ room.roomId ].ToArray() , floorModel.floorLevelWidth )
				);
			}


			rule.rnd.ShuffleList( enemyUnitModels );
			var	enemyOrders = new SortedDictionary<int,IList<EnemyUnitModel>>();
			var	newEnemySortedList = new Func<int,IList<EnemyUnitModel>>( (int key) => { return new List<EnemyUnitModel>(); });
			// poses is only counted here, not passed on or used up, so the break below fires only
			// when the room has no plane tile at all.
			List<Vector2I>	poses = IngameHelper.GetGridPoses( room.insideGridRect, ( p ) => stage.tileMap.planeTileMatcher.IsMatch( ref p ) );
			if( room.isStart ) {
				// The start cell (or the room centre when no start cell is set) is taken out of
				// the count.
				poses.Remove( room.startGridPos ?? room.insideGridRect.center );
			}
			foreach( var enemyUnitModel in enemyUnitModels ){
				if( 0 == poses.Count ){ break; }
				// Unit ids of type 20000 are placed one by one at once, before any sized group.
				if( MasterDataId.TypeEq( enemyUnitModel.unitId, 20000 ) ){
					AddEnemiesToRoom( room, new List<EnemyUnitModel>{ enemyUnitModel } );
				}else{
					Vector2I	enemyGridSize = enemyUnitModel.GridSize;
					// The key sorts taller enemies first, then narrower ones of equal height. A
					// 2x2 enemy gives 100-20+2=82 and a 1x1 gives 91, so with the ascending
					// SortedDictionary the 2x2 group is placed first.
					int	scatterOrderKey = 100 - enemyGridSize.y * 10 + enemyGridSize.x;
					var	enemies = enemyOrders.GetOrSetGet( scatterOrderKey, newEnemySortedList );
					enemies.Add( enemyUnitModel );
				}
			}

//大きいエネミーの順番に分離
			foreach( var enemyUnitModels2 in enemyOrders.Values ){
				// Each size group is placed as one batch, in key order.
				AddEnemiesToRoom( room, enemyUnitModels2 );
			}
		}
	}

	//--------------------------------
	//	sec
	//--------------------------------
	void AutomaticSpecialRoomTreasureTrap() {
		SectorConceptModel	concept = rule.ConceptModel;
		RandomWrapper		rnd = rule.rnd;

		for( int sectionRoomNum = 0 ; sectionRoomNum < stage.rooms.Count ; sectionRoomNum++ ){
			IngameRoom					room = stage.rooms[ sectionRoomNum ];

			// Only rooms with a non-zero setupId have a fixed layout; all others are skipped.
			if( 0 == room.ConceptRoom.setupId ){ continue; }

		//アイテム
			List<Vector2I>				treasurePoses = room.arrange.GetArrangeTargets( 3 );
			// Arrange target 3 marks treasure cells. Each item entry places exactly one piece
			// here, whatever its pop, unlike traps and obstacles.
			if( 0 < treasurePoses.Count ){
				rnd.ShuffleList( treasurePoses );
				foreach( QuestIngameConcepts.TreasureModel itemNumSet in room.ConceptRoom.specials.items ){
					if( 0 == treasurePoses.Count ){
						break;
					}
					AddTreasure( itemNumSet.itemId, itemNumSet.itemNum, treasurePoses );
				}
			}
		//トラップ
			List<Vector2I>				trapPoses = room.arrange.GetArrangeTargets( 2 );
			if( 0 < trapPoses.Count ){
				rnd.ShuffleList( trapPoses );
				foreach( QuestIngameConcepts.TrapModel trapSet in room.ConceptRoom.specials.traps ){
					for( int i = 0 ; i < trapSet.pop ; i++ ){
						if( 0 == trapPoses.Count ){
							break;
						}
						AddTrap( trapSet.trapId, trapSet.trapLevel, trapPoses );
					}
				}
			}
		//障害物
			List<Vector2I>				obsPoses = room.arrange.GetArrangeTargets( 4 );
			if( 0 < obsPoses.Count ){
				rnd.ShuffleList( obsPoses );
				foreach( QuestIngameConcepts.ObstacleModel obstacleSet in room.ConceptRoom.specials.obss ){
					for( int i = 0 ; i < obstacleSet.pop ; i++ ){
						if( 0 == obsPoses.Count ){
							break;
						}
						AddObstacle( obstacleSet.obsId, obstacleSet.obsLevel, obsPoses );
					}
				}
			}
		}
	}

	void AutomaticSpecialRoomEnemies() {
		QuestIngameConcepts.FloorModel	floorModel = rule.FloorModel;
		SectorConceptModel	concept = rule.ConceptModel;
		for( int sectionRoomNum = 0 ; sectionRoomNum < stage.rooms.Count ; sectionRoomNum++ ){
			IngameRoom					room = stage.rooms[ sectionRoomNum ];

			if( 0 == room.ConceptRoom.setupId ){ continue; }
			// An empty specials enemy array skips the room before any list is built.
			if( 0 >= room.ConceptRoom.specials.enemies.Length ){ continue; }

			List<EnemyUnitModel>	enemyUnitModels = SectorConceptModel.toEnemyList(
					room.ConceptRoom.specials.enemies, floorModel.floorLevelWidth
				);
			rule.rnd.ShuffleList( enemyUnitModels );
			var	enemyOrders = new SortedDictionary<int,IList<EnemyUnitModel>>();
			var	newEnemySortedList = new Func<int,IList<EnemyUnitModel>>( (int key) => { return new List<EnemyUnitModel>(); });
			// Enemies may go only on plane tiles that the room layout marks with arrange id 1.
			List<Vector2I>	poses = IngameHelper.GetGridPoses(
					room.insideGridRect ,
					// 配置できるタイルの確認
					( p ) => ( stage.tileMap.planeTileMatcher.IsMatch( ref p ) && ( room.arrange.GetArrangeId( p ) == 1 ) )
			);

			if( room.isStart ) {
				poses.Remove( room.startGridPos ?? room.insideGridRect.center);
			}

			// The check runs once, before the loop, after the start cell is removed.
			if( 0 == poses.Count ){ continue; }	// 配置できる場所がなくなったら抜ける

			foreach( var enemyUnitModel in enemyUnitModels ){
				// Same ordering as AutomaticRoomEnemies: type-20000 units one by one, then size
				// groups from tallest down.
				if( MasterDataId.TypeEq( enemyUnitModel.unitId, 20000 ) ){
					AddEnemiesToArrangeRoom( room, new List<EnemyUnitModel>{ enemyUnitModel } );
				}else{
					Vector2I	enemyGridSize = enemyUnitModel.GridSize;
					int	scatterOrderKey = 100 - enemyGridSize.y * 10 + enemyGridSize.x;
					var	enemies = enemyOrders.GetOrSetGet( scatterOrderKey, newEnemySortedList );
					enemies.Add( enemyUnitModel );
				}
			}

//大きいエネミーの順番に分離
			foreach( var enemyUnitModels2 in enemyOrders.Values ){
				AddEnemiesToArrangeRoom( room, enemyUnitModels2 );
			}
		}
	}

	//--------------------------------
	//	sec
	//--------------------------------
	void AutomaticFloorTreasure() {
		QuestIngameConcepts.FloorModel	floorModel = rule.FloorModel;
		RandomWrapper		rnd = rule.rnd;

		List<IngameRoom>	haveRooms = new List<IngameRoom>();
		// With no floor items, nothing is shuffled, so the random sequence used by later steps
		// stays the same.
		if( ( null == floorModel.items ) || ( floorModel.items.Length <= 0 ) ) {
		return;}
		for( int i = 0 ; i < stage.rooms.Count ; i++ ){
			haveRooms.Add( stage.rooms[ i ] );
		}
		if( haveRooms.Count <= 0 ){ return; }
		
		//ルームごとの置けるシャッフル済みリストを作る
		List<List<Vector2I>>	posesList = new List<List<Vector2I>>();
		// Each room gets its own shuffled cell list, and the room lists are then shuffled too.
		// That makes the order in which rooms receive items random.
		for( int i = 0 ; i < haveRooms.Count ; i++ ){
			IngameRoom		room = haveRooms[ i ];
			List<Vector2I>	poses = IngameHelper.GetGridPoses( room.insideGridRect, IsPiecePutableTile );
			//removelistを追加できるように
			foreach( var	removePos in   haveRooms[ i ].removeList ){
				poses.Remove( removePos );
			}
			rnd.ShuffleList( poses );
			posesList.Add( poses );
		}
		rnd.ShuffleList( posesList );

		//floorItemにから順に置く
		var	treasures = floorModel.items.GetEnumerator();
		// Each pass of the while loop walks all rooms and gives each room with free cells one
		// piece. setItem is cleared at the start of every pass, so the first room of each pass
		// starts the next entry.
		bool	finish = false;
		while( false == finish ){
			int		haveRoomMax = 0;
			QuestIngameConcepts.TreasureModel	setItem = null;
			foreach( var roomPoses in posesList ){
				if( roomPoses.Count <= 0 ){
					//置ける場所がない
					haveRoomMax++;
					continue;
				}
				// A new entry is fetched when none is current or the current one's pop has run
				// out. Example: three rooms and one entry with pop 2 give one piece each to the
				// first two rooms; the third room finds no entry left, and placing stops.
				if( null == setItem || setItem.pop == 0 ){
					if( !treasures.MoveNext() ){
						finish = true;
						break;
					}

					// The pop counted down below belongs to this new TreasureModel built from the
					// entry; an entry with pop 0 leaves this room empty for the pass.
					setItem = new QuestIngameConcepts.TreasureModel( (QuestIngameConcepts.TreasureModel)treasures.Current );
					//アイテム数がなくなった
					if( 0 == setItem.pop ){ continue; }
				}
				AddTreasure( setItem.itemId, setItem.itemNum, roomPoses );
				setItem.pop--;
			}
			//すべてのルームで置けなくなった
			if( haveRoomMax == posesList.Count ){
				finish = true;
				break;
			}
		}
	}

	//座標
	void SetupConceptGenerate() {
		SectorConceptModel	concept = rule.ConceptModel;
		QuestIngameConcepts.FloorModel	floorModel = concept.GetFloor();

		// The tileset must be loaded before generation, since the callbacks below write tiles
		// against it.
		stage.tileMap.LoadTileMap( concept.Tileset );

		//地図を大きくするわよ〜
		IngameTileImage		floorImage = null;
		int					floorW = 0;
		int					floorH = 0;

		//ルームごとに生成
		var ag = new IngameAutomaticGeneration();
		// The size callback creates floorImage and sizes the stage; the room callback draws into
		// floorImage, so the generator must call the size callback first.
		ag.ConceptGenerate(
			rule,
			(_floorW, _floorH) => {
				//地図生成
				floorW = _floorW; floorH = _floorH;
				floorImage = IngameTileImage.CreateEmpty( floorW, floorH );
				stage.SetSize( floorW, floorH );
				stage.tileMap.baseTileMapData = floorImage;
			},
			(int x, int y, int size, IngameRoom room) => {
				// 配置したルームのインスタンスをリストに追加
				room.stageRoomId = stage.rooms.Count + 1;
				stage.rooms.Add( room );

				// 開始地点を見つけたら記録
				if( room.isStart ) {
					stage.startRoom = room;
				}
				// Each room image is drawn at its grid cell times the cell size in tiles.
				floorImage.DrawImage( x * size, y * size, room.image );

				// Every cell of the room interior, offset by the room's position, gets this room
				// in roomSheet, so a floor cell maps back to its room.
				IngameTileImage.DrawImage(
					// 他のルームとの結合時は「全体」
					new Rect( 0, 0, floorW, floorH ),
					// 結合するルームのサイズは「部分」
					new Rect( 0, 0, room.insideGridRect.width, room.insideGridRect.height ),
					// ルームの画像の位置は「部分」
					new Rect( 0, 0, room.insideGridRect.width, room.insideGridRect.height ),
					room.insideGridRect.position,
					(int wx, int wy, int sx, int sy) => {
						stage.roomSheet.Set( wx, wy, room );

					}
				);

			},
			ArrangeExtraPiece
		);

		// The finished image becomes the base tile image only after every room has been drawn into
		// it.
		stage.tileMap.SetBaseTileImage( floorImage );
	}

	void ArrangeExtraPiece( IList<IngameAutomaticRoom.ExtraPiece> extraPieces, int x, int y, IngameRoom room ) {
		// Type 4 is an obstacle, 5 a trap and 6 a trader; other type ids are ignored. A break
		// inside a case leaves only the switch, so the next piece is still handled.
		if( null == extraPieces ) { return; }
		foreach( var piece in extraPieces ) {
			switch( piece.pieceTypeId ) {
				case 4: {
					IngameObstaclePieceController	obstacle = new IngameObstaclePieceController();
					obstacle.Setup( piece.pieceId, piece.lv );
					unitManager.RegisterPiece( obstacle );
					// Piece positions are relative to the room interior and are turned into floor
					// coordinates here.
					Vector2I	randomPos = piece.pos + room.insideGridRect.position;
					int			mapTileId = stage.tileMap.GetSimpleTileId( ref randomPos );
					if( 2 == mapTileId ){ break; }
					// GetOr falls back to 0, so a cell counts as taken only when pieceIdGrid holds
					// a non-zero id there.
					bool		treasured = ( 0 != stage.pieceSheet.pieceIdGrid.GetOr( randomPos, 0 ) );
					// In the start room, the interior centre is kept free; a startGridPos
					// elsewhere is not checked.
					bool		isStart = room.isStart && randomPos == tileMap.grid.GetGridRectCenterGridPos( room.insideGridRect );
					if( treasured ){ break; }
					if( isStart ){ break; }	// 開始地点には配置しない
					obstacle.StartGridPos = randomPos;
					obstacle.GridPos = randomPos;
					stage.PutPiece( obstacle );
					obstacle.View_MoveToGridCenter();
					break;
				}
				case 5: {
					IngameTrapPieceController	trap = new IngameTrapPieceController();
					trap.Setup( piece.pieceId, piece.lv );
					unitManager.RegisterPiece( trap );
					Vector2I	randomPos = piece.pos + room.insideGridRect.position;
					int			mapTileId = stage.tileMap.GetSimpleTileId( ref randomPos );
					if( 2 == mapTileId ){ break; }
					bool		treasured = ( 0 != stage.pieceSheet.pieceIdGrid.GetOr( randomPos, 0 ) );
					bool		isStart = room.isStart && randomPos == tileMap.grid.GetGridRectCenterGridPos( room.insideGridRect );
					if( treasured ){ break; }
					if( isStart ){ break; }	// 開始地点には配置しない
					trap.StartGridPos = randomPos;
					trap.GridPos = randomPos;
					stage.PutPiece( trap );
					trap.View_MoveToGridCenter();
					break;
				}
				case 6: {
					// Traders are placed without the tile, occupancy or start-cell checks used for
					// obstacles and traps.
					IngameTraderPieceController	trader = new IngameTraderPieceController();
					trader.Setup( piece.pieceId );
					unitManager.RegisterPiece( trader );
					Vector2I	randomPos = piece.pos + room.insideGridRect.position;
					trader.StartGridPos = randomPos;
					trader.GridPos = randomPos;
					stage.PutPiece( trader );
					trader.View_MoveToGridCenter();
					break;
				}
			}
		}
	}

	IngameRoom GetPriorityRoom( RandomWrapper rnd, Func<QuestIngameConcepts.RoomModel,int> priority ) {
		// top starts at 0, so priorities below zero never become the top. Ties are broken at
		// random: with priorities 2, 5 and 5, one of the two rooms scoring 5 is returned.
		int top = 0;
		foreach( var room in stage.rooms ) {
			top = Mathf.Max( top, priority( room.ConceptRoom ) );
		}
		var topRooms = new List<IngameRoom>();
		foreach( var room in stage.rooms ) {
			if( top == priority( room.ConceptRoom ) ) {
				topRooms.Add( room );
			}
		}
		return rnd.GetAtRandom( topRooms );
	}

//フレーム合わせの事前配置
	IEnumerator SetupConceptFloor() {
		SectorConceptModel	concept = rule.ConceptModel;
		QuestIngameConcepts.FloorModel	floorModel = concept.GetFloor();

		// Both generators are reseeded from the floor's seeds, so the same seeds always produce
		// the same layout and placement for this floor.
		rule.rnd = RandomWrapper.CreateXorshift( floorModel.pseed );
		rule.rndFloor = RandomWrapper.CreateXorshift( floorModel.fseed );
		var rnd = rule.rnd;

//フラグの初期化
		rule.endFlags = EnEndFlags.None;
		// The end and wait flags are cleared before generation, so flags from the previous floor
		// are not carried over.
		rule.waitFlags = EnWaitFlags.None;

//ステージ生成
		SetupConceptGenerate();
		
//移動可能範囲の確認
		movableArea = tileMap.grid.GetWorldRectByGridRect( new RectI( 0, 0, tileMap.tileMapData.width, tileMap.tileMapData.height ) );

//ルーム内固定数の設置
		AutomaticSpecialRoomTreasureTrap();
		// Each placement step is followed by a short wait of 0.05 seconds worth of effect frames,
		// spreading the work over several frames. Fixed special-room pieces are placed before
		// random ones.
		yield return IngameHelper.SecToFxFrame( 0.05f );
		AutomaticSpecialRoomEnemies();
		yield return IngameHelper.SecToFxFrame( 0.05f );

//ランダム設置
		AutomaticRoomTreasureTrap();
		yield return IngameHelper.SecToFxFrame( 0.05f );
		AutomaticRoomEnemies();
		yield return IngameHelper.SecToFxFrame( 0.05f );

//アイテム設置
		AutomaticFloorTreasure();

//人救出
		if(( concept.Result.rescue != null )&&(
			concept.GetSector().floorStart + concept.FloorIndex == concept.Result.rescueFloor )) {
			// The grave goes into the room with the highest rescueP, and only on the floor where
			// floorStart plus FloorIndex equals the rescue floor.
			var room = GetPriorityRoom( rnd, (rm) => rm.rescueP );
			AddPiecesToRoom( room, 1, () => {
				var grave = new IngameGravePieceController();
				grave.Setup();
				unitManager.RegisterPiece( grave );
				return grave;
			}, null );
			// The rescue data is stored in the rule only when the grave is placed.
			rule.rescueData = concept.Result.rescue;
		}
		
//ここ以下ゲームシーケンスから使う情報

//初期座標のセット
		IngameUnitGroup				unitGroup = unitManager.ownUnitGroup;
		// Only the group leader is placed on the grid here; the group view then syncs from it.
		IngameUnitPieceController	unit = unitManager.ownUnitGroup.Leader;

		// (5,5) is used only when generation recorded no start room; otherwise the room's
		// startGridPos is used, or its interior centre when that is null.
		Vector2I	startGridPos = new Vector2I( 5, 5 );
		if( stage.startRoom != null ) {
			IngameRoom startRoom = stage.startRoom;
			startGridPos = ( startRoom.startGridPos == null ) ?
				(tileMap.grid.GetGridRectCenterGridPos( startRoom.insideGridRect )) : (startRoom.startGridPos.Value);
		}
		unit.GridPos = startGridPos;
		if( false == stage.CanStand( ref startGridPos, unit ) ) {
		}
		// The unit is put on the sheet whatever CanStand returns.
		stage.unitSheet.PutUnit( unit );
		unitGroup.View.SyncDir();
		unitGroup.View.SyncPos();
		// The view syncs direction and position before OpenPosition so it opens at the start cell.
		unitGroup.View.OpenPosition();

//ルーム名の初期化
		hud.blockNameText.Text = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.blockName;
		// The floor label is "B" plus the floor number. Example: floorIndex 2 with floorStart 1
		// shows "B3".
		hud.nowFloorText.Text = string.Format( "B{0}", rule.floorIndex + SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.sector.floorStart );
		// The base label shows the last floor of the sector. Example: floorStart 1 with FloorCount
		// 5 shows "B5".
		hud.baseFloorText.Text = string.Format( "B{0}", SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.sector.floorStart +concept.FloorCount - 1 );

		// The minimap is set up for the new floor before the player's position is marked on it.
		hud.minimap.SetupFloor();
		hud.minimap.SetPlayerGridPosition( unitManager.ownUnit.GridRect.position );
	}

}
