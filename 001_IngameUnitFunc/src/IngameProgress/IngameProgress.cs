/*
 * Serializable save state of a quest in progress. PrestartInfo holds the choices made before
 * starting, Quest holds the running totals and the player's unit pieces, and Floor holds every
 * piece of the current floor. The piece classes share Piece's position, room, hp and drop fields.
 * Lists are created empty at declaration, so a new object never holds a null list.
 */
using System;

using UnityEngine;
using System.Collections.Generic;


namespace IngameProgress{
	/// <summary>
	/// Set before the quest starts. ownUnits can also contain guest or friend units, told apart by
	/// playerId.
	/// </summary>
	[Serializable]
	public class PrestartInfo{
		public List<PlayerUnitBaseModel>	ownUnits = new List<PlayerUnitBaseModel>();	//プレイヤーが出撃するユニット
		public Types.QuestFormatType		questFormatType;	//クエストフォーマットタイプ
		public int							questType;			//クエストタイプ
		public int							deckId;				//デッキ番号
		public long							mapId;				//マップID
		public int							sectorId;			//サーバーから返ってきたsecterID　チュートリアル用
		public int							rescueTargetPlayerId;//プレイID
		public int							rescueTargetDeckId;	//デッキ番号
		public QuestList.FriendModel		activeFriend;		//協力者
		public PlayerMapModel				activeMapData;		//イベントクエストのデータ
		public bool							isSkip;				//スキップ
		public int							skipItemId;			//スキップアイテムID
		public int							techQuestId;		//テクニカルクエスト用のクエストID

		public PrestartInfo()
		{
		}
		
		/// 自分のユニットのみを返します。
		public List<PlayerUnitBaseModel> GetMineUnits()
		{
			// Returns a new list with only the units whose playerId matches the logged-in user;
			// guest and friend units are left out.
			return ownUnits.FindAll(u => u.playerId == UserManager.Instance.User.id);
		}

		/// <summary>
		/// Maps StoryOrEvent to 1, Map to 3 and Tech to 4, and every other format to 0.
		/// IngameProgressModel.OnLoad uses it to fill a questType saved as 0.
		/// </summary>
		public static int GetQuestTypeFromQuestFormatType(Types.QuestFormatType questFormatType)
		{
			switch (questFormatType)
			{
				case Types.QuestFormatType.StoryOrEvent: return 1;
				case Types.QuestFormatType.Map: return 3;
				case Types.QuestFormatType.Tech: return 4;
				default: return 0;
			}
		}
	}

	/// <summary>
	/// Running state of the quest, kept across floors.
	/// </summary>
	[Serializable]
	public class Quest{
		public List<QuestResult.ItemTradeModel>	trades	= new List<QuestResult.ItemTradeModel>();	//対立交換
		public List<PlayerUnitPiece>			playerUnits = new List<PlayerUnitPiece>();	//プレイヤーキャラクター
		public List<QuestIngameConcepts.RescueModel>		rescued		= new List<QuestIngameConcepts.RescueModel>();//救助された人達
		public List<QuestResult.ItemModel>				tickets		= new List<QuestResult.ItemModel>();		//使用したチケット

		public int										playerExp;			//戦闘終了後のピレイヤーの経験値
		public int										dropCoin;			//獲得したコイン枚数
		public int										rescuePlayerId;		//救助対象プレイヤーID
		public byte										rescueDeckId;		//救助対象プレイヤーのデッキ番号

		public int										floorIndex;			//フロアのインデックス。フロアによって1から4までの値をとる。

		public int										turnCount;				//ターン数
		public int										turnIndex;				//ターン番号

		public bool										isTurnOver;				//プレイヤーが行動を終えたか

		public int										standActCount;		//待機した回数
		public int										restStandActCount;	//使用されていない待機した回数 各フロアの終了時に覚える
		public int										score;				// BCスコア
		public int										comboCount;			// コンボ数
		public int										trade;				//交換回数
		public int										deadEnemyCount;		//倒した敵ユニットの数
		public int 										lastStagePieceId;	//最後に変化した位置のピースid
		public int 										lastStageUnitGroupId;	//最後に変化した位置のユニットグループのグループid
		public List<DropedItem>						dropedItems = new List<DropedItem>();	//ドロップアイテム
		public UnitGroup								playerUnitGroup;		//プレイヤーユニットグループ

		///スキルなどで使用したアクティブアクションの合計を返します。
		public int CalcUsedSActCount()
		{
			int ret = 0;
			for( var i = 0; i < playerUnits.Count; i++ )
			{
				ret += playerUnits[i].usedSActCount;
			}
			
			return ret;
		}

		/// ピースIDからプレイヤーユニットピースを返します。
		/// プレイヤーユニットが見つからない場合は null を返します。
		public PlayerUnitPiece GetPlayerUnitByStagePieceId(int stagePieceId)
		{
			// Linear search that returns the first piece with a matching stagePieceId.
			for (int i = 0; i < this.playerUnits.Count; i++)
			{
				PlayerUnitPiece playerUnit = this.playerUnits[i];
				if (playerUnit.stagePieceId == stagePieceId)
				{
					return playerUnit;
				}
			}

			return null;
		}

		/// プレイヤーユニットIDからプレイヤーユニットピースを返します。
		/// プレイヤーユニットが見つからない場合は null を返します。
		public PlayerUnitPiece GetPlayerUnitByPlayerUnitId(int playerUnitId)
		{
			// The int argument is widened to compare with the long playerUnitId field; returns the
			// first match.
			for (int i = 0; i < this.playerUnits.Count; i++)
			{
				PlayerUnitPiece playerUnit = this.playerUnits[i];
				if (playerUnit.playerUnitId == playerUnitId)
				{
					return playerUnit;
				}
			}

			return null;
		}
	}

	/// <summary>
	/// The list fields are readonly: their contents change during play, but the lists themselves
	/// are never replaced.
	/// </summary>
	[Serializable]
	public class Floor{
		public readonly List<Room>			rooms			= new List<Room>();			//存在する部屋
		public readonly List<UnitGroup>		enemyUnitGroups	= new List<UnitGroup>();	//一部屋に登場する敵ユニットグループ
		public readonly List<EnemyUnitPiece>	enemyUnits		= new List<EnemyUnitPiece>();	//敵ユニット
		public readonly List<TrapPiece>		traps			= new List<TrapPiece>();		//各部屋のワナ
		public readonly List<Piece>			obstacle		= new List<Piece>();			//障害物
		public readonly List<TreasurePiece>	treasures		= new List<TreasurePiece>();	//アイテムが入っている箱
		public readonly List<TraderPiece>		traders			= new List<TraderPiece>();		//トレーダー
		public readonly List<int>				deadPieceIds	= new List<int>();				//死んだピースIDの一覧
	}

	[Serializable]
	public class DropedItem{
		public int	dropId;
		public int	count;
		public int	level;

		public DropedItem()
		{
		}

		/// <summary>
		/// level is optional and defaults to 0.
		/// </summary>
		public DropedItem(int _dropId, int _count, int _level = 0)
		{
			dropId	= _dropId;
			count	= _count;
			level	= _level;
		}
	}

	/// <summary>
	/// One room of the floor with the enemy and obstacle ids that appear in it.
	/// </summary>
	[Serializable]
	public class Room
	{
		public int			stageRoomId;
		public List<int>	enemyIds		= new List<int>();		//出現する敵のidたち
		public List<int>	obstacleIds	= new List<int>();		//出現する障害物たち
		public int			state;
		public bool			isClosable;				//閉じられるか
		public bool			isRoomFuncStarted;		//この部屋のRoomFuncを使用したか
	}

	/// <summary>
	/// Fields shared by every placed object: its start, current position, size, direction, room,
	/// side, hp and drop.
	/// </summary>
	[Serializable]
	public class Piece{
		public int		startRoomId;		//部屋ID
		public Vector2I		startGridPos;		//初期位置
		public int			sideId;				//陣営ID
		public int			pieceTypeId;		//種族ID
		public int			stagePieceId;		//ID
		public Vector2I		gridPos;			//現在位置
		public Vector2I		gridSize;			//大きさ
		public Vector2I		gridDir;			//向いている方向
		public int			curStageRoomId;		//現在の部屋ID
        public int          antiWalkLv;         // わな覗きレベル
		public bool			isNeedFree;			//討伐対象か
		public int			hp;					//ヒットポイント
		public int			dropId;				//落とすアイテムのドロップid 0はドロップなし
		public int			dropCount;			//落とすアイテムの数
		public int			dropLevel;			//落とすアイテムのレベル
		public bool			isCreateByFunc;		//Funcで作られたかどうか
	}
	
	/// <summary>
	/// A trap piece with its id, level and how many times it has fired.
	/// </summary>
	[Serializable]
	public class TrapPiece : Piece{
		public int		trapId;		//ワナID
		public int		trapLv;		//ワナレベル
		public int		firedCount;	//作動回数
    }
    
    [Serializable]
    public class TraderPiece : Piece
    {
        public int unitId; // 現在は unitId が入っていればトレーダーユニットと認識する
    }

	[Serializable]
	public class TreasurePiece : Piece{
		public bool	isInBox;		//箱に入っているかどうか
		public int	itemId;			//中にいる場合はアイテムID
		public int	itemCount;		//アイテム個数
		public int	unitLevel;		//ユニットのレベル
		public int	summonUnitId;	//召喚にするユニットのid
		public bool	isShowMimic;	//ミミックかどうか
	}

	/// <summary>
	/// Piece fields shared by player and enemy units: dress data, spawn state and the turn ordering
	/// counters.
	/// </summary>
	[Serializable]
	public class UnitPiece : Piece{
		public int			unitId;				//ユニットID
		public IngameUnitFunc.DressBase[]	dresses;			//着せ替え情報
		public int			spawnState;			//現在の登場状態 開始直後はスポーンしてないのでSpawn.Bigin
		public bool			isAbilityStarted;	//このユニットのアビリティを使用したか
		public int			extraInturnActCount;//ターン内の追加のインパルス回数
		public int			extraInturnMoveCount;//ターン内の追加のイクシトス回数
		public int			inturnActIndex;		//ターン内の行動順番
		public int			inturnMoveIndex;	//ターン内の移動順番
		public int			penaltyTurnIndex;	//硬直時間
		public int			countDownTurn;		//カウントダウンのターン数
	}

	/// <summary>
	/// A player unit on the board, identified by the long playerUnitId.
	/// </summary>
	[Serializable]
	public class PlayerUnitPiece : UnitPiece{
		public long			playerUnitId;		//個体ID
		public int			lv;					//レベル
		public int			earnedExp;			//クエスト内でスタートしてから獲得混んだ経験値
		public int			ap;					//攻撃力
		public int			bp;					//防御力
		public int			usedSActCount;		//アクティブスキルで使用したアクションのカウントを保存する
	}

	/// <summary>
	/// An enemy unit on the board, with its level added.
	/// </summary>
	[Serializable]
	public class EnemyUnitPiece : UnitPiece{
		public int			enemyLv;			//敵レベル
	}

	/// <summary>
	/// A group of units moving together; firstForm is its formation at the start and curForm its
	/// current formation.
	/// </summary>
	[Serializable]
	public class UnitGroup{
		public int			stageUnitGroupId;		//クエスト上のユニットグループ登場ID
		public IngameUnitFunc.DressBase[]	dresses;				//着せ替え情報
		public int[]		firstForm;				//開始時の隊形
		public int[]		curForm;				//現在の隊形
		public int			extraInturnActCount;	//ターン内の追加の行動回数
		public int			inturnActIndex;			//ターン内の行動順番
		public int			penaltyTurnIndex;		//硬直時間
        public int          underPanelPieceId = 0;  //パネルの上にいる先頭のユニットの上に居るパネルのピースIDをいれる

	}
}
