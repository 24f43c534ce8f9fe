/*
 * Fetches the player with a parameterless request to player. After parsing PlayerOperationResult,
 * it rebuilds a deck list of the wrong length into DECK_NUM_MAX entries ordered by deckId.
 */
using System;
using LitJson;
using UnityEngine;

/// <summary>
/// Represents information of Player request.
/// </summary>
public class PlayerOperation : WWWOperation
{
	private PlayerOperationResult result;

	#region implement WWWOperation
	public void Setup()
	{
		isNeedSaveRequest = false;
		retryDialogType = Types.RetryDialogType.YesNoOrTitle;
		SetupObject(urlGenerator("player"), null);
	}

	public override object GetResult()
	{
		return result;
	}

	public override WWWModel ParseResult(string json)
	{
		result = JsonMapper.ToObject<PlayerOperationResult>(json);

		// プレイヤーの取得情報についてデッキ情報の件数が不足している場合は不足分を空データで補完する
		if (result.player.decks.Length != Constants.DECK_NUM_MAX)
		{
			UnitDeckModel[] preDecks = new UnitDeckModel[Constants.DECK_NUM_MAX];

			// Slot i holds deckId i + 1. For example, with a maximum of three and decks 3 and 1
			// received, the array becomes deck 1, a new empty deck 2 owned by GameRuleManager's
			// Uid, then deck 3. Ids outside that range are dropped, and on a duplicate id the
			// first one found wins; a full-length list is never reordered.
			for (int i = 0; i < Constants.DECK_NUM_MAX; i++)
			{
				// デッキIDの一致するデータを取得
				System.Func<int, UnitDeckModel> func = (int deckId) => {
					foreach(UnitDeckModel deck in result.player.decks)
					{
						if (deck.deckId == deckId)
						{
							return deck;
						}
					}
					return null;
				};
				
				UnitDeckModel preDeck = func(i + 1);
				if (preDeck != null)
				{
					preDecks[i] = preDeck;
				}
				else
				{
					preDecks[i] = new UnitDeckModel();
					preDecks[i].playerId = SingletonMonoBehaviour<GameRuleManager>.Instance.Uid;
					preDecks[i].deckId = i + 1;
				}
			}

			result.player.decks = preDecks;
		}

		return result;
	}
	#endregion // implement WWWOperation
}
