using System;
using System.Collections.Generic;

using UnityEngine;


/// <summary>
/// The whole resumable quest: pre-start choices, quest progress and the floor layout.
/// </summary>
[Serializable]
public class IngameProgressModel
{
	public IngameProgress.PrestartInfo	preStartInfo = new IngameProgress.PrestartInfo();//プレスタートに使用する情報
	public IngameProgress.Quest			quest = new IngameProgress.Quest();				//クエスト
	public int							state;				//状態
	public int							continuedCnt;		//コンティニューした回数
	public int							rescueState;		//コンティニュー時救助するかどうかを決める Types.RescueState
	public QuestIngameConcepts.StartOperationResult			playSector;			//ダメージ計算、エフェクトに必要なセクターデータ
	public IngameProgress.Floor			floor;				//フロア
	
	public IngameProgressModel()
	{
	}


	//状態をEnum値で返す
	public IngameProgressStates State
	{
		get
		{
			// The state is stored as an int and cast on read; SetState writes it back the same
			// way.
			return (IngameProgressStates)state;
		}
	}

	public void SetState(IngameProgressStates _state)
	{
		state = (int)_state;
	}

	public PlayerQuestStateModel PlayerQuestState
	{
		get
		{
			//リトライしても入手コインコンティニュー回数をリセットしない
			PlayerQuestStateModel model = UserManager.Instance.User.GetQuestState(preStartInfo.deckId);
			// If the user has no state for this deck, a new model is built from preStartInfo on
			// each call and never stored.
			if(model == null)
			{
				PlayerQuestStateModel preModel = new PlayerQuestStateModel();
				preModel.deckId   = preStartInfo.deckId;
				preModel.sectorId = preStartInfo.sectorId;
				preModel.mapId    = preStartInfo.mapId;
				return preModel;
			}
			return model;
		}
	}

	//コンティニューしているかを返す
	public bool IsInContinue
	{
		get
		{
			// True once the user's continue count has gone past the count recorded here.
			return continuedCnt < PlayerQuestState.continuedCnt;
		}
	}

	//救助開始になったかどうか
	public bool IsInRescueRecover
	{
		get
		{
			// True only when rescueState is 2 and the deck's rescue flag is False.
			UnitDeckModel deck = GetDeck();
			return rescueState == 2 && deck.rescue == (int)Types.BoolNum.False;//サーバーによって0が入っている
		}
	}

	// クエスト開始時に決定されたデッキモデルを返します。
	public UnitDeckModel GetDeck()
	{
		return UserManager.Instance.User.GetDeck(preStartInfo.deckId);
	}

	/// テクニカルクエストで使用する固定デッキを返します。
	public FixedDeckModel GetFixedDeckForTechquest()
	{
		// Five slots. Slots left empty stay null, and FixedDeckModel clears them to zeros.
		var units = new PlayerUnitBaseModel[FixedDeckModel.UnitCountMax];

		if (State == IngameProgressStates.PreStart)
		{
			for (int i = 0, count = preStartInfo.ownUnits.Count; i < count; i++)
			{
				var unit = preStartInfo.ownUnits[i];
				// Before the quest starts, every unit is recorded at level 1.
				var unitTemp = new PlayerUnitModel(0, unit.unitId, 1, PlayerUnitModel.CalcStarCnt(unit));
                int index = i;
                if (unit.playerId != UserManager.Instance.User.id)
                {
                    index = FixedDeckModel.LastIndex;   // ゲスト・フレンド時は最終固定
                }
				units[index] = unitTemp;
			}
		}
		else
		{
			// After the start, levels come from quest.playerUnits, paired by index with ownUnits.
			// Both lists must share order, and ownUnits must be at least as long.
			for (int i = 0, count = quest.playerUnits.Count; i < count; i++)
			{
				var unit = preStartInfo.ownUnits[i];
				var unitState = quest.playerUnits[i];
				var unitTemp = new PlayerUnitModel(0, unit.unitId, unitState.lv, PlayerUnitModel.CalcStarCnt(unit));
                int index = i;
                if (unit.playerId != UserManager.Instance.User.id)
                {
                    index = FixedDeckModel.LastIndex;   // ゲスト・フレンド時は最終固定
                }
                units[index] = unitTemp;
			}
		}

		return FixedDeckModel.CreateBy(units);
	}

	/// <summary>
	/// What the player got on which floor of this quest.
	/// </summary>
	public PlayerQuestLogModel playerQuestLog = new PlayerQuestLogModel();

	public PlayerQuestLogModel PlayerQuestLog
	{
		get
		{
			// Saves made before the log existed load without it.
			if (playerQuestLog == null) { playerQuestLog = new PlayerQuestLogModel(); }
			return playerQuestLog;
		}
	}

	/// <summary>
	/// The end room of the floor being played and its bonus box (IngameState.FloorArguments), kept
	/// so a resumed floor gives the same box.
	/// </summary>
	public IngameState.EndRoom endRoom = new IngameState.EndRoom();

	/// <summary>
	/// The rooms chosen for the floor's treasure in this quest, by slot label (the rule's
	/// roomHistogram), so a later floor of the same label does not choose them again.
	/// </summary>
	public Dictionary<string, List<int>> roomHistogram = new Dictionary<string, List<int>>();

	/// <summary>
	/// Floor index on which the quest's treasure was got; -1 while it has not been.
	/// </summary>
	public int treasureGotFloorIndex = -1;

	public int TreasureGotFloorIndex { get { return treasureGotFloorIndex; } }

	/// <summary>
	/// The rule's last stage piece and unit group ids when the floor being played was built: a
	/// resumed floor is built again from them, so its pieces and groups take the ids they were
	/// saved under.
	/// </summary>
	public int floorBaseStagePieceId;
	public int floorBaseStageUnitGroupId;

	/// <summary>
	/// The absolute floor number of the quest's first floor (its sector's floorStart).
	/// </summary>
	internal int FloorBase
	{
		get { return SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.sector.floorStart; }
	}

	/// <summary>
	/// The quest reached clearedFloorCount floors past its first: the deepest floor of the quest
	/// state moves on to it.
	/// </summary>
	public void ApplyClearedFloor(int clearedFloorCount)
	{
		var questState = PlayerQuestState;
		questState.currentFloor = Mathf.Max(questState.currentFloor, FloorBase + clearedFloorCount);
	}

	/// <summary>
	/// The map's limited item still drops on this floor: a map quest whose item has not been got
	/// on the floor yet.
	/// </summary>
	public bool IsMapLimitedDrop(int floorIndex)
	{
		return preStartInfo.questFormatType == Types.QuestFormatType.Map
			&& !PlayerQuestLog.MapLimitedItemGotRecord.IsCleard(floorIndex);
	}

	/// <summary>
	/// Every quest of this game is played against the dungeon; none is player against player.
	/// </summary>
	public bool IsPvp { get { return false; } }

	/// <summary>
	/// A failed quest may ask for a rescue: the sector allows it and requests are left.
	/// </summary>
	public bool IsEnableRescueRecover()
	{
		return playSector != null && playSector.isRescue && 0 < UserManager.Instance.GetRescueRequestRemain();
	}

	/// <summary>
	/// A failed quest may be continued: the sector allows it.
	/// </summary>
	public bool IsEnableContinue()
	{
		return playSector != null && playSector.isContinue;
	}

	/// <summary>
	/// What a call for rescue costs the player: one of the rescue requests of the period
	/// (quest_RescueLimit; the fail dialog shows how many are left).
	/// </summary>
	public int rescueCost { get { return 1; } }

	/// <summary>
	/// The unit id of the own party's leader: the first unit of the player's own.
	/// </summary>
	public int GetOwnLeaderUnitId()
	{
		var mine = preStartInfo.GetMineUnits();
		if (0 < mine.Count) { return mine[0].unitId; }
		return 0 < preStartInfo.ownUnits.Count ? preStartInfo.ownUnits[0].unitId : 0;
	}

	public void OnLoad()
	{
		// Fills questType for saves where it is 0, working it out from questFormatType.
		if(preStartInfo != null && preStartInfo.questType == 0)
		{
			preStartInfo.questType = IngameProgress.PrestartInfo.GetQuestTypeFromQuestFormatType(preStartInfo.questFormatType);
		}
	}
}
