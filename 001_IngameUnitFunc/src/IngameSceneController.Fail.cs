/*
 * Drives what happens after a run fails. Routine_Fail plays the game-over effect and saves resume
 * data, then either goes straight to the fail result or opens the fail dialog flow and acts on the
 * retire, continue or rescue choice it returns. Routine_ConfirmContinue and Routine_ConfirmRescue
 * each ask for confirmation, send a server request and report success through an onComplete
 * callback. Every wait on a dialog or request polls a local flag once per frame until a dialog
 * callback or the subscription's Finally clears it. The file also declares the end, wait, state
 * and unit-action bit sets used by the controller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;

/// <summary>
/// ゲームシーンコントローラ
/// </summary>
public partial class IngameSceneController : SceneController {
	/// <summary>
	/// Each value is a single bit, so several end reasons can be held at once; IsGameOvering is the
	/// mask 2|8 = 10, so testing it matches either a death or a retire.
	/// </summary>
	[Flags]
	public enum EnEndFlags {
		None        = 0,
		Stairs      = 1 << 0, // 階段を踏んで終了
		PlayerDead  = 1 << 1, // プレイヤーユニットが死亡して終了
		BossDead    = 1 << 2, // ボスユニットが死亡して終了
		PlayerRetire = 1 << 3, // プレイヤーが戦いを諦めてリタイアしたフラグ
		IsGameOvering = PlayerDead | PlayerRetire, // ゲームオーバーの理由 (コンティニュー・救助で解除)
	}
	
	public enum EnWaitFlags {
		None     = 0,     
		Stairs   = 1 << 0, // 階段待ちフラグ
		Trader   = 1 << 1, // 商人待ちフラグ
	}

	/// <summary>
	/// Every ID except None is a distinct power of two, so states can be combined or tested as a
	/// mask.
	/// </summary>
	public static class EnState { // 状態IDの管理
		public const int None                  = 0;
		public const int TurnStart             = 1 << 0;
	    public const int WaitInput1            = 1 << 1;
		public const int WaitInput2            = 1 << 2;
		public const int WaitInput3            = 1 << 3;
		
		public const int EnemyThink1           = 1 << 5;
		public const int EnemyThink2           = 1 << 6;
		public const int EnemyThink3           = 1 << 7;

		public const int WaitRoutine           = 1 << 8;

		public const int Fail                  = 1 << 9;
		public const int Result                = 1 << 10;

		public const int TurnEnd               = 1 << 11;
		public const int FloorEnd              = 1 << 12;

	    public const int CheckStairs           = 1 << 13;		
	    public const int CheckTrader           = 1 << 14;		
	    public const int TestUnitFunc          = 1 << 15;	// デバッグ: ユニット機能テスト
	}
	
	enum UnitActionGroups {
		None        = 0,
		Move        = 1 << 0,
		OwnAction   = 1 << 2,
		/// <summary>
		/// EnemyAction also carries the OwnAction bit (8|4 = 12), so a check for OwnAction matches
		/// enemy actions too.
		/// </summary>
		EnemyAction = (1 << 3) | OwnAction,
		Warp        = 1 << 5,
	}

    /// <summary>
    /// 失敗時のフロー
    /// </summary>
	private IEnumerator Routine_Fail() {
        SoundManager sm = SingletonMonoBehaviour<SoundManager>.Instance;
        sm.StopMusic();
        sm.PlayOneShot(3112);

        // 演出
        GameObject screenEffectPrefab = GameObjectHelper.GetPrefab("Effects/screen_effect_gameover");
	    GameObject screenEffectObj = GameObjectHelper.Instantiate(screenEffectPrefab);
	    {
			// Uses the ScreenEffect sort order so the effect draws above units, gauges and damage
			// numbers.
			IngameHelper.SetLayerParams2(screenEffectObj, "IngameUI", "Ingame", IngameLayerSortOrder.ScreenEffect);
			screenEffectObj.transform.parent = screenEffectAnchorObj.transform;
			screenEffectObj.transform.localPosition = Vector3.zero;
			screenEffectObj.SetActive(true);
	    }
	    GameObject screenEffect = screenEffectObj.gameObject;
		// Unity compares a destroyed object as equal to null, so this loop holds the fail flow
		// until the effect object has been destroyed.
		while (screenEffect != null) {
	    	yield return null;	
	    }

	    // リタイアフラグチェック
	    bool isRetire = rule.HasEndFlags(EnEndFlags.PlayerRetire);

        // A retire only saves resume data; otherwise progress is moved to FailedMenu and refreshed
        // before the save.
        if (isRetire) {
    	    SaveResumeModel();
        } else {
    	    IngameProgressModel progress = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress;
    	    progress.SetState(IngameProgressStates.FailedMenu);
    	    RefleshIngameProgress();
    	    SaveResumeModel();
        }

        // An option is offered only when the current sector allows it and the player did not
        // retire.
        bool isCanRequeseRescue = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.playSector.isRescue && !isRetire; // 救助できるか
        bool isCanRequeseContinue = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.playSector.isContinue && !isRetire; // 続き

        IngameFailDialogController.LayoutFlags flags = IngameFailDialogController.LayoutFlags.None;
        if (isCanRequeseRescue) { flags |= IngameFailDialogController.LayoutFlags.Rescue; }
        if (isCanRequeseContinue) { flags |= IngameFailDialogController.LayoutFlags.Continue; }

        // With neither option available, no dialog is shown and the flow goes directly to the fail
        // result.
        if (flags == IngameFailDialogController.LayoutFlags.None) {
            ToWaitRoutine(Routine_ToFailResult());
            yield break;
        }

        // 失敗時ダイアログ
        IngameFailDialogController.ResultType resultType = IngameFailDialogController.ResultType.Retire;
	    bool isSelect = true;
    	Exception err = null;
        // Finally clears isSelect on completion and on error alike, so the wait below always ends;
        // resultType stays Retire unless the flow reports another value.
        Observable.FromCoroutine(() => Routine_FailFlow(flags, r => resultType = r)).Finally(() => isSelect = false)
            .Subscribe(_ => { }, e => err = e);
        
	    while (isSelect) {
	    	yield return null;	
	    }
    	// On an error the routine stops here without moving to any result or scene.
    	if (err != null) {
    	    yield break;
    	}
        
        switch (resultType) {
            case IngameFailDialogController.ResultType.Retire: {
                ToWaitRoutine(Routine_ToFailResult());
                break;
            }
            case IngameFailDialogController.ResultType.Continue: {
                // BGM復帰
                RecoverBgm();

        	    RecoverByContinue();
                break;
            }
            case IngameFailDialogController.ResultType.Rescue: {
                UserModel user = SingletonMonoBehaviour<UserManager>.Instance.User;
                UnitDeckModel deck = user.GetDeck(SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.preStartInfo.deckId);
                // Marks the deck as rescued on the local user model before leaving for the menu
                // scene.
                deck.rescue = 1;
    
                bool isDone = true;
                // The callback clears the flag, so the menu scene is started only after Fadeout
                // invokes it.
                SingletonMonoBehaviour<FadeManager>.Instance.Fadeout(() => isDone = false);
            	while (isDone) {
            		yield return null;
            	}
                SingletonMonoBehaviour<SceneManager>.Instance.StartScene(Constants.Scene.Menu);
                break;
            }
            // Any other result is handled the same way as a retire.
            default: {
                ToWaitRoutine(Routine_ToFailResult());
                break;
            }
        }
	}

	/// <summary>
	/// コンティニュー
	/// </summary>
    IEnumerator Routine_ConfirmContinue(Action<bool> onComplete) {
        bool isContinue = false;
        bool isSelect = true;
        string msgTitle = TextHelper.Get(15117);
        // The description is formatted with the continue cost taken from settings.
        string msgDesc = string.Format(TextHelper.Get(15118), SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingame_ContinueGem);
        SingletonMonoBehaviour<DialogManager>.Instance.ShowYesNoItemDialog(msgTitle, msgDesc, 1, false, () => {
            isContinue = true;
            isSelect = false;
        }, () => {
            isContinue = false;
            isSelect = false;
        });

        while (isSelect) {
            yield return null;
        }

        if (!isContinue) {
            onComplete(false);
            yield break;
        }

        // 所持ジェムチェック
        if (SingletonMonoBehaviour<UserManager>.Instance.User.gem < SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingame_ContinueGem) {
            // Reached when the gem count is below the cost, for example 3 gems against a cost of
            // 5; the shortage notice is shown and false is reported without any request.
            bool isWait = true;
            string msgShortTitle = TextHelper.Get(15121);
            string msgShortBody = TextHelper.Get(15122);
            SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(msgShortTitle, msgShortBody, () => isWait = false);

            while (isWait) {
                yield return null;
            }

            onComplete(false);
            yield break;
        }

        bool isRequesting = true;
        Exception err = null;

        // Sends the deck ID and the current gem count; on success the local gem count and continue
        // counter are replaced by the values the server returns.
        WWWHelper.RequestQuestContinue(SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.preStartInfo.deckId, SingletonMonoBehaviour<UserManager>.Instance.User.gem)
            .Finally(() => isRequesting = false)
            .Subscribe(res => {
                SingletonMonoBehaviour<UserManager>.Instance.User.gem = res.gem;
                SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.PlayerQuestState.continuedCnt = res.playerQuestState.continuedCnt;
            }, ex2 => { err = ex2; });

        while (isRequesting) { yield return null; }

        // A failed request is rethrown out of the coroutine, so onComplete is not called in that
        // case.
        if (err != null) {
            throw err;
        }
        onComplete(true);
    }
	
	/// <summary>
	/// 救出
	/// </summary>
    IEnumerator Routine_ConfirmRescue(Action<bool> onComplete) {
        string msgTitle = TextHelper.Get(15115);
        string msgDesc =  TextHelper.Get(15116);
        bool isContinue = false;
        bool isSelect = true;
        // The subscription both ends the wait and records the yes/no answer.
        SingletonMonoBehaviour<DialogManager>.Instance.ShowYesNoDialogAsync(msgTitle, msgDesc, true).Subscribe(b => {
            isSelect = false;
            isContinue = b;
        });

        while (isSelect) {
            yield return null;
        }

        if (!isContinue) {
            onComplete(false);
            yield break;
        }

        isSelect = true;
        QuestRescueOperationResult questRescue = null;
        Exception err = null;

        // Defer creates the request only when it is subscribed; Finally ends the wait whether the
        // request succeeds or fails.
        Observable.Defer(() => WWWHelper.RequestQuestRescue(SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.preStartInfo.deckId))
            .Finally(() => isSelect = false)
            .Subscribe(res => { questRescue = res; }, ex2 => { err = ex2; });

        while (isSelect) { yield return null; }

        // err is passed to ThrowIfNotNull before questRescue is read below.
        err.ThrowIfNotNull();

        isSelect = true;
        string msgBody_tmp = TextHelper.Get(15103);
        // The rescuer list is added only when names come back: a blank line, a header line, then
        // one formatted line per name, so two names give the base text, a blank line, the header
        // and two name lines.
        if (questRescue.names.Length > 0) {
            msgBody_tmp = msgBody_tmp + "\n" + "\n" + TextHelper.Get(15104);
            foreach (string name in questRescue.names) {
                msgBody_tmp = msgBody_tmp + "\n" + string.Format(TextHelper.Get(15105), name);
            }
        }

        // True is reported only after the player closes this result dialog.
        SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(TextHelper.Get(15102), msgBody_tmp, () => isSelect = false);
      
        // 待ちループ
        while (isSelect) {
            yield return null;
        }

        err.ThrowIfNotNull();
        onComplete(true);
    }
}
