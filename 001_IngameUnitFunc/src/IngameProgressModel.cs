using System;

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

	public void OnLoad()
	{
		// Fills questType for saves where it is 0, working it out from questFormatType.
		if(preStartInfo != null && preStartInfo.questType == 0)
		{
			preStartInfo.questType = IngameProgress.PrestartInfo.GetQuestTypeFromQuestFormatType(preStartInfo.questFormatType);
		}
	}
}
