using System;
using UniRx;

/// <summary>
/// Rescue after a fail: asks the server for the deck's rescue (quest/rescue); the quest state it
/// returns replaces the local one.
/// </summary>
public class IngameRescueStateRescue : IngameRequestStateBase
{
	protected override void Request(Action onOk, Action onCancel)
	{
		var user = SingletonMonoBehaviour<UserManager>.Instance.User;
		var deckId = DeckId;
		WWWHelper.RequestQuestRescue(deckId).Subscribe(res => {
			if (res.state != null)
			{
				user.QuestState_Clear(deckId);
				user.QuestState_AddWithAssert(new PlayerQuestStateModel(res.state));
			}
			onOk();
		}, e => onCancel());
	}
}
