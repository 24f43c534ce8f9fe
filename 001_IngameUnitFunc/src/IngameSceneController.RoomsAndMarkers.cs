/*
 * Plays back clip events and decides what happens when the player's group stands on a piece.
 * UnitLogicOverPiece runs on the logic side: it updates stage, rule and progress data at once,
 * removes or clears the piece, and queues clip events through PushClipEvent, AddClipEvent and
 * sequenceMaker. The Routine_* coroutines later consume those events to play effects, sounds and
 * camera motion, and set IsNeedFree on pieces the logic side has finished with. Routine_CloseRoom
 * and Routine_BossSpawn share the cameraSecondTarget field: the close leaves it on the last wall
 * shown, and the boss spawn copies that position before shaking. The remaining methods read attack
 * ranges to turn attack markers and element icons on units on and off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using IngameSequence;

public partial class IngameSceneController : SceneController
	{
	/// <summary>
	/// Runs in a fixed order: gather the walls, silence the log and music, freeze the leader's
	/// animation, play the flash and wait for it to end, then reveal the walls one by one, 0.8
	/// seconds apart.
	/// </summary>
	private IEnumerator Routine_CloseRoom( BaseClipEvent _clip ){

		var clip = ( BaseClipEvent.CloseRoom )_clip;
		// clip.roomId must match a room in stage.rooms, because room is used below without a null
		// check.
		var room = stage.rooms.Find(r => ( r.roomId == clip.roomId) );

		var obstacleList = new List< IngamePieceController >();
		if( room.isBossRoom == false )
		{
			//最後の壁
			foreach( var obstacleId in room.obstacleIds )
			{
				// Each obstacle id must resolve to a piece, because ObstacleSort and the reveal
				// loop dereference every entry.
				obstacleList.Add( unitManager.GetPiece( obstacleId ) );
			}
		}
		//ボス戦開始
		else
		{
			// For a boss room, the room's own obstacleIds are not read; the walls come from every
			// room that FindClosableRoomsForBossFloor returns.
			foreach( var closableRoom in stage.FindClosableRoomsForBossFloor() )
			{
				foreach( var obstacleId in closableRoom.obstacleIds )
				{
					obstacleList.Add( unitManager.GetPiece( obstacleId ) );
				}
			}
		}

		// 退避
		hud.logController.IsLogActive = false;
		//元ある曲を止める
		SingletonMonoBehaviour<SoundManager>.Instance.StopMusic();
		//ユニットは動かないように
		unitManager.ownUnit.Leader.UnitBody.IsAnime = false;
		//画面フラッシュ
		{
			// The flash is parented under screenEffectAnchorObj, so it stays fixed on screen, and
			// its local z offset puts it at the HudMessage layer depth.
			EffectContainer effect = worldEffectManager.CreateUI_Effect((int)EffectMasterModel.ID.INGAME_EXIT_ROOM);
			effect.transform.parent = screenEffectAnchorObj.transform;
			effect.transform.localPosition = Vector3.zero + ( Vector3.forward * IngameConst.Layers.HudMessage );
			SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot( 3012 );
			// Unity's overloaded == makes a destroyed object compare equal to null, so this waits
			// until the effect removes itself; an effect that never does keeps the routine here.
			while( effect != null )
			{
				yield return null;
			}
		}
		//アニメ後少し待機
		yield return IngameHelper.SecToFxFrame( 0.1f );

		//ステージオブジェクトを出現
		obstacleList = ObstacleSort(obstacleList);
		foreach( var piece in obstacleList )
		{
			// The camera follows each wall as it appears, and cameraSecondTarget is left on the
			// last wall when the loop ends.
			cameraSecondTarget = piece.BodyObj.transform;
			piece.BodyObj.SetActive( true );
			// The appear effect is placed at the wall's world position after PutToWorld attaches
			// it to the world.
			EffectContainer effect = worldEffectManager.CreateWorldEffect( 17, (int)IngameConst.Layers.Effect );
			PutToWorld( effect.transform );
			effect.transform.position = piece.BodyObj.transform.position;
			
			yield return IngameHelper.SecToFxFrame( 0.8f );
		}
	}

	//背水の陣用の部屋が閉じるエフェクトの並び順を変更
	private List< IngamePieceController > ObstacleSort(List< IngamePieceController > obstacleList)
	{
		// Puts the wall directly behind the player's group first so the room seals from behind;
		// the other walls keep their original order.
		List< IngamePieceController > resultList = new List<IngamePieceController>();

		// The target cell is one step against the group's facing. Example: the group at (5,5)
		// facing (0,1) gives (5,4).
		Vector2I targetPos = unitManager.ownUnitGroup.GridPos + (unitManager.ownUnitGroup.GridDir * (-1));

		//背後から扉が閉じるように
		IngamePieceController wall;
		foreach(var piece in obstacleList)
		{
			wall = piece;
			if(wall.GridPos == targetPos)
			{
				resultList.Add(wall);
				// The break right after Remove ends the foreach before the enumerator advances;
				// going on after changing the list would throw InvalidOperationException. The
				// caller's list also loses this element, and the caller replaces it with the
				// result.
				obstacleList.Remove(wall);
				break;
			}
		}

		// When no wall sits behind the group, the result holds the same pieces in the same order
		// as the input.
		resultList.AddRange(obstacleList);

		return resultList;
	}

		/// <summary>
		/// Every boss appears at once in the logic state. A boss wider or taller than one cell also
		/// drops in from 200 units up the z axis, lands with a sound, and shakes the camera for one
		/// second.
		/// </summary>
		private	IEnumerator	Routine_BossSpawn( BaseClipEvent _clip )
		{

		var clip = ( BaseClipEvent.BossSpawn )_clip;
		IngameUnitPieceController bossUnit = clip.bossUnit;

		Vector2I bossSize = bossUnit.GridSize;
		// Example: a size of (2,1) or (1,2) counts as big, and (1,1) does not.
		bool isBigBoss = (bossSize.x >= 2 || bossSize.y >= 2);
		Vector3 originPos = new Vector3(0, 0, 0);

		if( isBigBoss )
		{
			//出現前と後の座標を計算
			originPos = bossUnit.Group.View.transform.position;
			Vector3 startPos = new Vector3( originPos.x, originPos.y, originPos.z + 200f	);

			//開始地点に移動
			bossUnit.Group.View.transform.position = startPos;
		}

		// The boss is marked Spawned and put into the unit sheet before any animation, so logic
		// state is final at once and the rest only changes the view.
		bossUnit.UnitBody.IsAnime = false;
		bossUnit.SpawnState = IngameUnitSpawnState.Spawned;
		stage.unitSheet.PutUnit( bossUnit );
		bossUnit.SpawnLog(sequenceMaker);

		EffectContainer effect = worldEffectManager.CreateWorldEffect( 95, (int)IngameConst.Layers.Effect );
		PutToWorld( effect.transform );
		effect.transform.position = bossUnit.Group.View.transform.position;
		bossUnit.SetRenderFlag(IngamePieceRenderFlags.Spawned, true );
		// The boss always ends up facing (0,-1), and SyncDir applies that to the view.
		bossUnit.GridDir = new Vector2I( 0, -1 );
		bossUnit.Group.View.SyncDir();

		yield return IngameHelper.SecToFxFrame( 0.3f );

		if( isBigBoss )
		{
			//出現前と後の座標を計算
			Vector3 startPos = bossUnit.Group.View.transform.position;
			Vector3 endPos = originPos;

			// t runs from 0 to (frame-1)/frame and never reaches 1, so the exact origin is set
			// after the loop. When frame is 0 the loop is skipped and the boss snaps to place.
			int frame = IngameHelper.SecToFxFrame( 0.6f );
			for( int frameI = 0; frameI < frame; frameI++ )
			{
				bossUnit.Group.View.transform.position = VectorHelper.Lerp( startPos, endPos, (float)frameI/frame, EasingFuncs.EaseInCubic );
				yield return null;
			}

			//大型なら直で座標セット！
			SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot( 3109 );
			bossUnit.Group.View.transform.position = originPos;
			// SyncPos is called after the final position is written, so the view and the stored
			// position agree before the shake reads it.
			bossUnit.Group.View.SyncPos();
		}

		if( isBigBoss )
		{
			//1秒振動！
			int vibeFrame = IngameHelper.SecToFxFrame( 1f );
			// The shake is centred on the boss's landed position, not on the point the camera was
			// following.
			originPos = bossUnit.Group.View.transform.position;

			// The last followed position is copied into cameraFiexedTarget, which then becomes the
			// target, so the shake moves that transform and not the wall or other object
			// cameraSecondTarget pointed at. cameraSecondTarget must be non-null here.
			cameraFiexedTarget.position = cameraSecondTarget.position;
			cameraSecondTarget = cameraFiexedTarget;

			for( int i = 0; i < vibeFrame; i++ )
			{
				float randX;
				float randY;

				randX = GetIntOr( -10, 10 );
				randY = GetIntOr( -10, 10 );

				// Each frame is offset from the fixed origin, so offsets never add up; x and z
				// each move by exactly 10 in either direction and y stays the same.
				cameraSecondTarget.position = new Vector3( originPos.x + randX, originPos.y, originPos.z + randY );

				yield return null;
			}

			SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot( 3023 );
		}
		yield break;
	}

	///**
	// * @brief 指定値(int)をランダムに変える(50%の確率)
	// */
	private int GetIntOr(int first,int second)
	{
		// Only the two arguments can come back, never a value between them, so GetIntOr(-10, 10)
		// gives -10 or 10.
		var randWrap = RandomWrapper.DefaultInstance;
		bool isValChange = randWrap.Bool_100( 50 );
		int retX = 0;
		if( isValChange )
		{
			retX = first;
		} else {
			retX = second;
		}
		return retX;
	}

	/// <summary>
	/// Works like the flash in Routine_CloseRoom, but the effect id comes from the clip and no
	/// sound plays.
	/// </summary>
	private IEnumerator Routine_UiEffect( BaseClipEvent _clip ){

		var clip = ( BaseClipEvent.UiEffect )_clip;
		int effectId = clip.effectId;

		//エフェクト
		EffectContainer effect = worldEffectManager.CreateUI_Effect( effectId );
		effect.transform.parent = screenEffectAnchorObj.transform;
		effect.transform.localPosition = Vector3.zero + ( Vector3.forward * IngameConst.Layers.HudMessage );
		while( effect != null )
		{
			yield return null;
		}
	}

	private IEnumerator	Routine_BpChange( BaseClipEvent _clip )
	{
		var clip = ( BaseClipEvent.BpChange )_clip;

		// Only the HUD unit changes, taking the after value; GetUIUnit's result is used without a
		// null check, so srcStageUnitId must have a HUD entry.
		UIUnit2BaseController uiUnit = hud.UINeutralMenu.uiUnitGroup.GetUIUnit( clip.srcStageUnitId );
		uiUnit.ChangeBp( clip.bpDiff.after ); 

		//フィールド上では何もなさ

		yield break;
	}

	/// <summary>
	/// Same lookup as Routine_BpChange, but it calls FullBp with the after value.
	/// </summary>
	private IEnumerator	Routine_BpFull( BaseClipEvent _clip )
	{
		var clip = ( BaseClipEvent.BpFull )_clip;

		UIUnit2BaseController uiUnit = hud.UINeutralMenu.uiUnitGroup.GetUIUnit( clip.srcStageUnitId );
		uiUnit.FullBp( clip.bpDiff.after ); 

		//フィールド上では何もなさ

		yield break;
	}

	/// <summary>
	/// The HUD unit is looked up first, but the AP change and any popup happen only when the unit
	/// also exists on the field.
	/// </summary>
	private IEnumerator	Routine_ApChange( BaseClipEvent _clip )
	{
		var clip = ( BaseClipEvent.ApChange )_clip;

		UIUnit2BaseController uiUnit = hud.UINeutralMenu.uiUnitGroup.GetUIUnit( clip.srcStageUnitId );

		IngameUnitPieceController targetUnit = unitManager.GetUnit(clip.srcStageUnitId);
		if(targetUnit != null)
		{
			uiUnit.ChangeAp( clip.apDiff.after ); 
			
			//回復時のみここでエフェクト発動
			bool isApHeal = (clip.apDiff.after > clip.apDiff.before);
			// A heal is detected when after > before, and the popup shows apDiff.add. Example:
			// before 3, after 5 shows the add value from the clip.
			if(isApHeal) 
			{
				// If the pool gives back null, the popup is skipped but the AP change above still
				// stands.
				var effect = worldEffectManager.damageEffectPool.Alloc();
				if(effect != null)
				{
					//エフェクト発生時の補正値
					Vector3 moveAmount = Vector3.forward * 70;

					// The popup starts at the unit's body, rises 70 along forward, and sorts one
					// above the Hud layer.
					effect.textMesh.SortingOrder = ((int)IngameConst.Layers.Hud) + 1;
					effect.StartEffect( 
					                   targetUnit.UnitBody.transform.position,
					                   targetUnit.UnitBody.transform.position + moveAmount,
					                   clip.apDiff.@add, 
					                   IngameDamageEffectController.EnType.Ap);
				}
			}
		}

		yield break;
	}

		
		/// <summary>
		/// The wait is tied to sequenceMaker.lastClipId, and the 0.5 second delay comes before the
		/// story is queued.
		/// </summary>
		public void UnitLogicTheaterStory( int storyId )
		{
			//UI表示しといて
			PushClipEvent(BaseClipEvent.CreateWait( sequenceMaker.lastClipId ));
			sequenceMaker.AddDelaySec( 0.5f );
			PushClipEvent( BaseClipEvent.CreateTheaterStory( storyId ) );
		}
		public void UnitLogicTheaterStory( int triggerId, System.Predicate<TheaterStoryMasterModel> f )
		{
			// The list comes from MasterManager, filtered by the trigger id and the predicate. The
			// wait and delay are added once, only when the list is not empty; then each story is
			// queued in list order.
			var list = SingletonMonoBehaviour<MasterManager>.Instance.GetPlayableTheaterStory( triggerId, f );

			//再生可能なストーリーが1つ以上あり（must_play=0の条件を満たない場合、empty判定）
			//なおかつmust_play=0のストーリーが存在する場合
			if( !list.IsEmpty() )
			{
				//UI表示しといて
				PushClipEvent(BaseClipEvent.CreateWait( sequenceMaker.lastClipId ));
				sequenceMaker.AddDelaySec( 0.5f );
			}

			//存在すれば再生開始
			foreach( var model in list )
			{
				PushClipEvent( BaseClipEvent.CreateTheaterStory( model.id ) );
			}
		}
		/// <summary>
		/// Only treasure, rescue and trap pieces are handled. Other piece types, or an id with no
		/// piece, do nothing beyond OpenPosition.
		/// </summary>
		public void UnitLogicOverPiece( int pieceId )
		{
			unitManager.ownUnitGroup.View.OpenPosition();

			var coreUnit = unitManager.ownUnit;
			var piece = unitManager.GetPiece( pieceId );
			if( piece == null )
			{
				return;
			}
			switch( piece.PieceTypeId )
			{
				case IngamePieceController.TYPE_TREASURE:
				{
					// The wait ties this piece's events to the last clip already queued.
					PushClipEvent(BaseClipEvent.CreateWait( sequenceMaker.lastClipId ));

					var clip = ( IngameTreasurePieceController )piece;

					var itemId = clip.itemId;
					var itemNum = clip.itemNum;
					// The floor's bonus box (a handle of the end room's box) is the quest's treasure of this floor.
					if( IngameState.FloorArguments.endRoom.handleList.Contains( pieceId ) ) {
						SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.treasureGotFloorIndex = rule.floorIndex;
					}
					var isUnit = MasterDataId.IsAnyUnit( itemId );
					// A positive SummonUnitStageId marks a box that holds a unit, and itemMaster
					// is skipped only when the item is also a unit id.
					var isSummonUnit = ( clip.SummonUnitStageId > 0 );

					//宝箱を空ける
					var itemMaster = ( isUnit && isSummonUnit )? null : SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster( itemId );
					bool isInstantItem = ( itemMaster != null ) ? itemMaster.IsInstantItem : false;
					bool isNormalItem = !isInstantItem && !isUnit && !isSummonUnit;
					//本当に開ける
					if( clip.isInbox )
					{
						//unitは特別エフェクト
						if( isSummonUnit )
						{
							// If the summon unit cannot be found, the piece stays on the stage and
							// no log is added; only CheckFoot below runs.
							var replaceUnit = unitManager.GetUnit( clip.SummonUnitStageId );
							if( replaceUnit != null )
							{
								coreUnit.KnockBackByTreasure();

								//宝箱の位置をユニットが通過する設定に切り替え
								replaceUnit.GridDir = coreUnit.GridDir;
								replaceUnit.SpawnState = IngameUnitSpawnState.Spawned;
								stage.unitSheet.PutUnit( replaceUnit );

								//演出の生成
								AddClipEvent(
									BaseClipEvent.CreateMimicSpawn
									(
										replaceUnit.StagePieceId, 
										@pieceId
									)
								);

								//ピース削除
								stage.RemovePiece( piece );

								//死んだ判定リストに追加
								ListHelper.AddIfUnexistsWithAssert( rule.deadPieceIds, pieceId );

								sequenceMaker.AddNormalLog( TextHelper.Get(15063), IngameSequence.LogItem.Tag.Default );
								sequenceMaker.AddNormalLog( string.Format(TextHelper.Get(15062), replaceUnit.RichName ), IngameSequence.LogItem.Tag.Default );

							}
						}
						//unit以外は普通にアイテムを生成
						else
						{
							//宝箱を空ける
							AddClipEvent(
								BaseClipEvent.CreateTreasureOpen	( pieceId )
							);

							sequenceMaker.AddNormalLog( TextHelper.Get(15063), IngameSequence.LogItem.Tag.Default );


							coreUnit.KnockBackByTreasure();

							stage.RemovePiece( piece );

							//死んだ判定リストに追加
							ListHelper.AddIfUnexistsWithAssert( rule.deadPieceIds, pieceId );

							//オブジェクトをフィールドから落とす
							string message = string.Empty;	 
							// itemMaster is set in this branch because isSummonUnit is false here.
							// Coins and normal items both log the name with a count; a unit id
							// logs a fixed text, and any other case leaves the message empty.
							if( isInstantItem ) {
								message = itemMaster.RichNameForLog;
							}
							else if( itemId == (int)ItemMasterModel.ID.COIN ) {
								message = itemMaster.GetRichNameWithCountForLog( itemNum );
							}
							else if( isNormalItem ) {
								message = itemMaster.GetRichNameWithCountForLog( itemNum );
							}
							else if( isUnit ){
								message = TextHelper.Get(15067);	//not_have;
							}

							string logStr = string.Format( TextHelper.Get(15064), message );
							// The drop is handed to UnitLogicDropItem at the box's grid cell,
							// together with the formatted log text.
							UnitLogicDropItem( @itemId , @itemNum, clip.GridPos, logStr, false);
						}

						//宝箱を空けた後、ステージ移動処理を行う
						CheckFoot();
					}
					//ガチャ
					else
					{
						// before and after become the ValueDiffI on the Treasure event, which
						// Routine_Treasure passes on as itemCountDiff. Instant items go to
						// UnitLogic_InstantItem and queue no Treasure event.
						int before = 0;
						int after = 0;

						if( isInstantItem )
						{
							UnitLogic_InstantItem( clip, itemMaster );

						}
						else if( itemId == (int)ItemMasterModel.ID.COIN )
						{
							// Coins add to rule.dropCoin, and the diff holds the totals. Example:
							// dropCoin 120 plus itemNum 30 gives (120,150).
							before = rule.dropCoin;
							rule.dropCoin += itemNum;
							after = rule.dropCoin;

							//値が0でもイベントは発火（硬化時続けてガチャできるように）

								AddClipEvent( 
									BaseClipEvent.CreateTreasure
									(
										pieceId,  
										clip.itemId,
										new ValueDiffI( before, after )
									)
								);
								sequenceMaker.AddNormalLog( string.Format(TextHelper.Get(15065), itemMaster.GetRichNameWithCountForLog( itemNum ) ), IngameSequence.LogItem.Tag.ItemGet );
						}
						else if( isNormalItem )
						{
							// Normal items are recorded at level 0, with a diff of (0,itemNum).
							rule.dropedItems.Add
							(
									new IngameProgress.DropedItem
									(
										clip.itemId,
										clip.itemNum,
										0
									)
							);

							after = clip.itemNum;

							AddClipEvent( 
								BaseClipEvent.CreateTreasure
								(
									pieceId,  
									clip.itemId,
									new ValueDiffI( before, after )
								)
							);
							sequenceMaker.AddNormalLog( string.Format(TextHelper.Get(15065), itemMaster.GetRichNameWithCountForLog( itemNum ) ), IngameSequence.LogItem.Tag.ItemGet );
						}
						else if( isUnit )
						{
							// A unit is recorded as one unit at the floor's dropLevel, with a diff
							// of (0,1).
							rule.dropedItems.Add
							(
									new IngameProgress.DropedItem
									(
										clip.itemId,
										1,
										rule.FloorModel.dropLevel
									)
							);

							after = 1;

							AddClipEvent( 
								BaseClipEvent.CreateTreasure
								(
									pieceId,  
									clip.itemId,
									new ValueDiffI( before, after )
								)
							);
							sequenceMaker.AddNormalLog( TextHelper.Get(15068), IngameSequence.LogItem.Tag.ItemGet );
						}

						// Stories are matched to the item gained, and the piece is removed and
						// marked dead on every branch of this path.
						UnitLogicTheaterStory( 302, m => ( m.targetId == itemId ) );

						//消す
						stage.RemovePiece( piece );
						
						//死んだ判定リストに追加
						ListHelper.AddIfUnexistsWithAssert( rule.deadPieceIds, pieceId );
					}

					break;
				}
					
				case IngamePieceController.TYPE_RESCUE:
				{
					// Rescue data is copied into rule and appended to the quest's rescued list
					// before the piece is cleared.
					PushClipEvent(BaseClipEvent.CreateWait( sequenceMaker.lastClipId ));

					//登録
					rule.rescuePlayerId = rule.rescueData.playerId;
					rule.rescueDeckId = rule.rescueData.deckId;
					SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.quest.rescued.Add( rule.rescueData );

					//消す
					RectI rect = piece.GridRect;
					// Every cell of the piece's GridRect in pieceIdGrid is set to 0, so a piece
					// covering several cells is cleared whole; stage.RemovePiece is not called
					// here.
					stage.pieceSheet.pieceIdGrid.SafeSet(ref rect, 0);
					ListHelper.AddIfUnexistsWithAssert( rule.deadPieceIds, pieceId );


					//エフェクト
					AddClipEvent( 
						BaseClipEvent.CreateRescue( pieceId, rule.rescueData.playerName )
					);

					sequenceMaker.AddNormalLog( string.Format(TextHelper.Get(15069), rule.rescueData.playerName ), IngameSequence.LogItem.Tag.Default );
					break;
				}
				// Traps act only while CanFire is true. Panel traps fire only on the step onto
				// them; other traps fire on every call.
				case IngamePieceController.TYPE_TRAP:
				{
					//罠を踏んだら起動
					var trap = ( IngameTrapPieceController )piece;

					//発動条件(発光中)
					if( trap.CanFire ){
						//床上トラップ
						if( trap.IsPanel ){
							//踏みたてなら起動
							bool isFootOn = (unitManager.ownUnitGroup.UnderPanelPieceId != pieceId);
							unitManager.ownUnitGroup.UnderPanelPieceId = pieceId;
							if( isFootOn == false ){
								break;
							}

							//trap保存
							unitManager.ownUnitGroup.UnderPanelPieceId = trap.StagePieceId;
						}
						//起動
						UnitLogic_Trap( trap );
					}

					break;
				}
			}
		}
		

		/// <summary>
		/// The effect's sprite is switched to the box's current body sprite name so the opening box
		/// looks like the one that was on the stage.
		/// </summary>
		private IEnumerator	Routine_TreasureOpen( BaseClipEvent baseClipEvt )
		{
			var evt = ( BaseClipEvent.SoloUnit )baseClipEvt;

			unitManager.ownUnitGroup.View.OpenPosition();

		//表示と引き換えにロジック側のリソースを消す
		var piece = unitManager.GetPiece<IngameTreasurePieceController>( evt.srcStageUnitId );

		//宝箱を開けるエフェクト
		EffectContainer effect = worldEffectManager.CreateWorldEffect( (int)EffectMasterModel.ID.INGAME_TREASURE_OPEN, (int)IngameConst.Layers.Effect );
		PutToWorld( effect.transform );
		effect.transform.position = piece.BodyObj.transform.position;

		var treasure = effect.EffectObj.GetComponentWithAssert<IngameTreasureOpenController>();
		BundleSpriteSwitcher.AddComponentTo( treasure.sprite )
			.SwitchJustForSingleSprite( piece.PieceView.bodySprite.GetCurrentSpriteDef().name );

		//宝箱を開けるアニメ
		treasure.coroutineUpdater.StartCoroutine(
				treasure.Routine_Start
					(
						( startObj ) => {
						}
					)
		);

		// The piece is only flagged here; the logic side already removed it from the stage.
		piece.IsNeedFree = true;
		yield break;
	}
	/// <summary>
	/// The summoned unit was already put into the unit sheet by UnitLogicOverPiece; this routine
	/// only hides the box, plays the appear effect, turns the unit's Spawned render flag on and
	/// flags the box for freeing.
	/// </summary>
	private IEnumerator	Routine_MimicSpawn( BaseClipEvent baseClipEvt )
	{
		var evt = ( BaseClipEvent.MimicSpawn )baseClipEvt;
		var summonUnit = unitManager.GetUnit(evt.srcStageUnitId);
		var treasurePiece = unitManager.GetPiece<IngameTreasurePieceController>(evt.treasurePieceId);

		unitManager.ownUnitGroup.View.OpenPosition();
		
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot( 3021 ); 
		
		//宝箱を非表示に
		treasurePiece.PieceView.SetRender( IngamePieceViewController.EnRenderTargets.Body, false );
		
		//ユニット出現エフェクト
		EffectContainer effect = worldEffectManager.CreateWorldEffect( 95, (int)IngameConst.Layers.Effect );
		PutToWorld( effect.transform );
		effect.transform.position = summonUnit.UnitBody.transform.position;

		//ユニットを出現
		summonUnit.SetRenderFlag( IngamePieceRenderFlags.Spawned, true );

		//宝箱の削除
		treasurePiece.IsNeedFree = true;

		yield break;
	}
	/// <summary>
	/// evt.itemCountDiff carries the before and after values set in UnitLogicOverPiece, and coins
	/// take a separate firing call from other items.
	/// </summary>
	private IEnumerator	Routine_Treasure( BaseClipEvent baseClipEvt )
	{
		var evt = ( BaseClipEvent.Treasure )baseClipEvt;

		unitManager.ownUnitGroup.View.OpenPosition();

		var piece = unitManager.GetPiece<IngameTreasurePieceController>( evt.stagePieceId );

		//宝箱の場合
		if( piece.isInbox )
		{
			//ピースの宝箱を開けるエフェクト
			EffectContainer effect = worldEffectManager.CreateWorldEffect( (int)EffectMasterModel.ID.INGAME_TREASURE_OPEN, (int)IngameConst.Layers.Effect );
			PutToWorld( effect.transform );
			effect.transform.position = piece.BodyObj.transform.position;

			//宝箱の紙吹雪
			var treasure = GameObjectHelper.GetComponent<IngameTreasureOpenController>( effect.EffectObj );
			BundleSpriteSwitcher.AddComponentTo( treasure.sprite )
				.SwitchJustForSingleSprite( piece.PieceView.bodySprite.GetCurrentSpriteDef().name );

			//ガチャコインだけ、ガチャコインの発射のみ
			if( evt.itemId == (int)ItemMasterModel.ID.COIN )
			{
				treasure.coroutineUpdater.StartCoroutine(
					treasure.Routine_Start
						(
							( startObj ) => {
								FireTreasureCoin( startObj, evt.itemCountDiff );
							}
						)
				);

			} else {

				//アイテムを発射する
				treasure.coroutineUpdater.StartCoroutine(
					treasure.Routine_Start
						(
							( startObj ) => {
								FireTreasureItem( startObj, evt.itemId, evt.itemCountDiff );
							}
						)
				);
			}
		}
		//宝箱ではない場合
		else
		{
			// A piece that is not in a box fires its item straight from its view object, with no
			// open effect.
			FireTreasureItem( piece.PieceView.gameObject, evt.itemId, evt.itemCountDiff );
		}

		// IsNeedFree is set at once, without waiting for the open animation started above.
		piece.IsNeedFree = true;
		yield break;
	}

	private IEnumerator	Routine_Rescue( BaseClipEvent baseClipEvt )
	{
		var evt = ( BaseClipEvent.Rescue )baseClipEvt;
		var piece = unitManager.GetPiece( evt.stagePieceId );

		unitManager.ownUnitGroup.View.OpenPosition();

		// The rescue effect is wrapped in a new container object placed at the piece body's parent
		// and local position, and it runs on that container's updater with a delay of 0.0 and an
		// empty callback.
		IngameEffectContainer effectContainerWithChangeSprite
		= new GameObject("effect_container").AddComponent<IngameEffectContainer>();
		
		EffectContainer effectSoul = worldEffectManager.CreateWorldEffect( (int)EffectMasterModel.ID.INGAME_EFFECT_RESCUE_EFFECT, (int)IngameConst.Layers.Effect );
		effectContainerWithChangeSprite.SetEffect( effectSoul.gameObject );
		effectContainerWithChangeSprite.transform.parent = piece.BodyObj.transform.parent;
		effectContainerWithChangeSprite.transform.localPosition = piece.BodyObj.transform.localPosition;

        IEnumerator routine = IngameEffectContainer.Routine_Effect_Rescue(effectContainerWithChangeSprite,0.0f, 
			()=>{

		});
        effectContainerWithChangeSprite.coroutineUpdater.StartCoroutine(routine);

		// A second world effect is placed at the piece body's world position.
		EffectContainer effect = worldEffectManager.CreateWorldEffect( 8, (int)IngameConst.Layers.Effect );
		PutToWorld( effect.transform );
		effect.transform.position = piece.BodyObj.transform.position;

		piece.IsNeedFree = true;
		yield break;
	}

	/// <summary>
	/// Only treasure pieces are shown; any other piece type, or a missing piece, makes the as-cast
	/// give null and the routine ends.
	/// </summary>
	private IEnumerator Routine_ShowMimic( BaseClipEvent baseClipEvt ){

		var evt = ( BaseClipEvent.SoloUnit )baseClipEvt;

		//ミミック表示
		var piece = unitManager.GetPiece( evt.srcStageUnitId ) as IngameTreasurePieceController;
		//おびき寄せられたミミックを表示

		if(piece == null)
		{
			yield break;
		}

		//こちらを使った方がエフェクトの場所がずれずに済む
		var mistEffectObj = GameObjectHelper.GetPrefab("Effects/effect_mimic_appear");
		var mistEffect = GameObjectHelper.Instantiate(mistEffectObj);
		IngameHelper.SetLayerParams2( mistEffect, "Ingame", "Ingame", (int)IngameConst.Layers.Effect );

		// Each effect is parented to the piece body, so it follows the piece.
		mistEffect.transform.parent = piece.BodyObj.transform;
		mistEffect.transform.localPosition = Vector3.zero;

		//少し待機
		yield return IngameHelper.SecToFxFrame( 0.8f );

		var mimicMarkerObj = GameObjectHelper.GetPrefab("Effects/mimic_marker_icon");
		var mimicMarker = GameObjectHelper.Instantiate(mimicMarkerObj);
	
		// playAutomatically is turned off so the marker plays only mimic_marker_appear, started
		// after it is positioned.
		var iconAnim = mimicMarker.gameObject.GetComponent<Animation>();
		iconAnim.playAutomatically = false;
		IngameHelper.SetLayerParams2( mimicMarker, "Ingame", "Ingame", (int)IngameConst.Layers.HudLogMsg );
		mimicMarker.transform.parent = piece.BodyObj.transform;
		mimicMarker.transform.localPosition = Vector3.zero;
		iconAnim.Play("mimic_marker_appear");

		var textEffectObj = GameObjectHelper.GetPrefab("Effects/dress_text_effect");
		var textEffect = GameObjectHelper.Instantiate(textEffectObj);
		IngameHelper.SetLayerParams2( textEffect, "Ingame", "Ingame", 69 );
		var effectSprite = textEffect.GetComponent<tk2dSprite>();
		effectSprite.SetSprite("dress_text_mimic");
		textEffect.transform.parent = piece.BodyObj.transform;
		textEffect.transform.localPosition = new Vector3(0,50,0);
		textEffect.transform.localRotation = Quaternion.Euler(0,0,0);

		// Waits until the mist effect destroys itself. Then the marker is destroyed and
		// IsShowMimic is set; the text effect is not destroyed here and stays under the piece
		// body.
		while( mistEffect != null )
		{
			yield return null;
		}

		GameObject.Destroy (mimicMarker);
		piece.IsShowMimic = true;

		yield break;
	}

	/// <summary>
	/// Only one cell is checked: the unit rect's origin shifted one step in dirId. Example: origin
	/// (3,4) with a step of (1,0) checks (4,4), and the other cells of a larger unit are ignored.
	/// </summary>
	List< IngameUnitPieceController > GetAttackRangeInsiders( IngameUnitPieceController unit, int dirId )
	{
		// 攻撃範囲の位置が敵だったらターゲット
		Vector2I dirVec = IngameDir8.GetXY_By( dirId );
		RectI rect = unit.GridRect;
		rect.position += dirVec;

		Vector2I insidePos = rect.position;
		IngameUnitPieceController insideTargetUnit = null;
		// GetOr passes 0 as the id when the cell is off the grid.
		insideTargetUnit = unitManager.GetUnit( stage.unitSheet.unitIdGrid.GetOr(ref insidePos,0) );

		// The result holds at most one unit, and only if that unit is alive.
		if ( null != insideTargetUnit && insideTargetUnit.IsAlive )
		{
			var attackables = new List< IngameUnitPieceController >();
			attackables.Add( insideTargetUnit );
			return attackables;
		}

		return new List< IngameUnitPieceController >();
	}

	// 引数はストーリータイプのユニットを前提
	private IList< Vector2I > GetGroupAttackRange( IngameUnitGroup unitGroup )
	{
		// Builds the union of attack cells from members that pass CanNActSelf; Contains keeps each
		// position once, and the cost grows with the square of the cell count.
		List< Vector2I > list = new List<Vector2I>();

		for( int i = 0; i < unitGroup.units.Count; ++ i )
		{
			IngameUnitPieceController unit = unitGroup.GetAt( i );

			if( !unit.CanNActSelf ) continue;

			IList< UnitAtkRangeCell > cells = unit.SelectedNAct.FirstFunc.AtkRange.GetCells( unit.GridRect, unit.GridDir );

			for( int j = 0; j < cells.Count; ++ j )
			{
				UnitAtkRangeCell cell = cells[ j ];
				if( !list.Contains( cell.Pos ) )
				{
					list.Add( cell.Pos );
				}
			}
		}

		return list;
	}

	// グループ攻撃出来る？ファースタータイプのユニットを前提
	private bool CanAttack( IngameUnitGroup unitGroup )
	{
		// Returns true on the first member that has a living unit in the cell in front of it,
		// judged by its own facing; an empty group returns false.
		for( int i = 0; i < unitGroup.units.Count; ++ i )
		{
			IngameUnitPieceController unit = unitGroup.GetAt( i );

			if( CanAttack( unit, IngameDir8.GetIdBy( unit.GridDir ) ) )
			{
				return true;
			}
		}

		return false;
	}

	public void UpdateEnemyAttackMarker( IngamePieceController actor, UnitFuncMasterModel unitFunc ){
		//とりあえずOFFにして…
		foreach( var target in unitManager.GetUnits()) {
			target.UnitBody.IsAttacMarker = false;
		}

		//攻撃が届くやつだけONにしていく
		IList< IngamePieceController > attackables = IngameAtkRangeHelper.GetAttackables( actor, actor.GridDir, unitFunc );
		foreach( var attackable in attackables )
		{
			if( attackable.IsEnemySide )
			{
				//味方正面ならアタックマーカー
				if( attackable.AsUnit != null 
				   && attackable.IsRender)
				{
					var targetUnit = attackable.AsUnit;
					targetUnit.UnitBody.IsAttacMarker = true;
				}
			}
		}
	}
	public void UpdateElemIconInAttackRange( IngamePieceController actor, UnitFuncMasterModel unitFunc )
	{
		//とりあえずOFFにして…
		foreach( var target in unitManager.GetEnemyUnits() ) {
			target.UnitBody.IsElemIcon = false;
		}
		
		//攻撃が届くやつだけONにしていく
		IList< IngamePieceController > attackables = IngameAtkRangeHelper.GetAttackables( actor, actor.GridDir, unitFunc );
		foreach( var attackable in attackables )
		{
			if( attackable.IsEnemySide && attackable.IsRender )
			{
				//味方正面ならアタックマーカー
				Types.ElementType actorFuncElem = unitFunc.GetElemTypeOrigin();
				UpdateElemIcon( actor, attackable, actorFuncElem, attackable.ElemType, false );
			}
		}
	}

	/// <summary>
	/// Adds two percentages: the target's defence against the function element (or against the
	/// actor's own element when the function has none) and an attack modifier against the target's
	/// element. A positive sum shows the advantage icon, a negative sum the weak icon, and zero
	/// returns with the icon unchanged.
	/// </summary>
	public void UpdateElemIcon( IngamePieceController actor, IngamePieceController target, Types.ElementType actorFuncElem, Types.ElementType targetElem, bool isBattle ){
		if( target.AsUnit == null ) return;

		bool hasFuncElem = MathHelper.IsInRange( (int)actorFuncElem, 1, 5 );
		// The attack side comes from another table only when the function's element is set and
		// differs from the actor's own.
		bool isHitByFuncElem = actorFuncElem == actor.ElemType ? false : hasFuncElem;

		//受ける側の属性補正
		int actorInPercent = 0;
		if( hasFuncElem )
		{
			actorInPercent = target.ElemDfsDamageRevMap.GetPercent( actorFuncElem );
		}
		else
		{
			actorInPercent = target.ElemDfsDamageRevMap.GetPercent( actor.ElemType );
		}
		
		//もとの属性と相手との比較
		int funcInPercent = 0;
		if( isHitByFuncElem )
		{
			//もとの属性表から取得
			var actorUnitM
				= SingletonMonoBehaviour<UnitManager>.Instance.UnitMasters
					.GetOrNullWithAssert( (int)actorFuncElem, string.Empty );
			if( actorUnitM != null )
			{
				funcInPercent = actorUnitM.ElemAtkDamageRevMap.GetPercent( targetElem );
			}
		}
		else
		{
			funcInPercent = actor.ElemAtkDamageRevMap.GetPercent( targetElem );
		}
		
		IngameUnitPieceController unit = target.AsUnit;
		
		// Example: funcInPercent 20 and actorInPercent -10 sum to 10, so the advantage icon is
		// shown.
		bool result
			= ( ( funcInPercent + actorInPercent ) > 0 );
		bool ret2
			= ( ( funcInPercent + actorInPercent ) < 0 );
		if( result )
		{//相性有利
			unit.UnitBody.elemIcon.SetAdvantageElemIcon( isBattle );
		}
		else if( ret2 )
		{//相性不利
			unit.UnitBody.elemIcon.SetWeakElemIcon( isBattle );
		}
		else
		{//変動なし
			return;
		}
		unit.UnitBody.IsElemIcon = true;
	}

	public bool TargetInAttackRange( IngameUnitPieceController targetUnit, UnitFuncMasterModel selectAction )
	{
		UnitFuncMasterModel unitFunc = selectAction;
		// The range is computed from the player's own unit, not from any other actor, and a match
		// needs the target rect's origin to equal a range cell.
		IList< UnitAtkRangeCell > attackables = unitFunc.AtkRange.GetCells( unitManager.ownUnit.GridRect, unitManager.ownUnit.GridDir );
		bool defeatableFlag = false;
		foreach( var attackable in attackables ){
			if( targetUnit.GridRect.position == attackable.Pos)
			{
				defeatableFlag = true;
			}
		}
		return defeatableFlag;
	} 

	/// <summary>
	/// Same one-cell check as GetAttackRangeInsiders, reduced to a bool.
	/// </summary>
	bool CanAttack( IngameUnitPieceController unit, int dirId )
	{
		return ( GetAttackRangeInsiders( unit, dirId ).Count > 0 );
	}
	public void PlayEmotion( int stageUnitId ){
		// The emotion is queued as a unit effect with no delay on the given stage unit.
		AddClipEvent( 
			BaseClipEvent.CreateUnitEffect( 0.0f, stageUnitId, (int)EffectMasterModel.ID.INGAME_EMOTE_NEGLECTED )
			);
	}
}
