using System;
using UniRx;

/// <summary>
/// Continue after a fail: asks the server to let the deck's quest go on (quest/continue). With
/// isContinueByGem the player's gem count is sent so the server takes the continue price from it;
/// the gem count and quest state the server returns replace the local ones.
/// </summary>
public class IngameContinueStateRescue : IngameRequestStateBase
{
	readonly bool isContinueByGem;

	public IngameContinueStateRescue(bool _isContinueByGem)
	{
		isContinueByGem = _isContinueByGem;
	}

	protected override void Request(Action onOk, Action onCancel)
	{
		var user = SingletonMonoBehaviour<UserManager>.Instance.User;
		var beforeGem = isContinueByGem ? user.gem : 0;
		var deckId = DeckId;
		WWWHelper.RequestQuestContinue(deckId, beforeGem).Subscribe(res => {
			user.gem = res.gem;
			if (res.playerQuestState != null)
			{
				user.QuestState_Clear(deckId);
				user.QuestState_AddWithAssert(res.playerQuestState);
			}
			onOk();
		}, e => onCancel());
	}
}
