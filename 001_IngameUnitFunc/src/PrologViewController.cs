using System;
using System.Collections;
using UniRx;
using UnityEngine;

/// <summary>
/// The prologue a player early in the tutorial (step below Gacha2000) sees after the title: the two
/// prologue stories one after the other. The tutorial then moves on to Gacha2000, the first step
/// the home screen leads, and the menu scene opens.
/// </summary>
public class PrologViewController : MonoBehaviour
{
	public void Setup()
	{
		StartCoroutine(Routine_Prolog());
	}

	private IEnumerator Routine_Prolog()
	{
		var dialogManager = SingletonMonoBehaviour<DialogManager>.Instance;
		foreach (var storyId in new[] { Defs.TheaterStoryId.Prolog1, Defs.TheaterStoryId.Prolog2 })
		{
			var routine = dialogManager.Routine_ShowTheaterDialog(storyId);
			while (routine.MoveNext())
			{
				yield return routine.Current;
			}
		}

		var user = SingletonMonoBehaviour<UserManager>.Instance.User;
		if (user.tutorialId < Defs.TutorialStepId.Gacha2000)
		{
			Exception error = null;
			bool isNeedWait = true;
			user.tutorialId = Defs.TutorialStepId.Gacha2000;
			WWWHelper.RequestTutorial(user.tutorialId).Subscribe(
				_ => { },
				ex => { error = ex; isNeedWait = false; },
				() => { isNeedWait = false; });
			while (isNeedWait)
			{
				yield return null;
			}
			if (error != null)
			{
				SingletonMonoBehaviour<GameRuleManager>.Instance.CatchForReboot(error);
				yield break;
			}
		}

		SingletonMonoBehaviour<SceneManager>.Instance.StartScene(Constants.Scene.Menu);
	}
}
