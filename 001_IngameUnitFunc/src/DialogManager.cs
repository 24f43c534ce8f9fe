using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

/// <summary>
/// Opens and closes the dialogs. A dialog is a prefab under Prefabs/Dialog/ with its controller on
/// the root; dialogs stack, and Hide closes the top one. A dialog closes from its own buttons
/// through Hide, whose callback runs once it is gone. Without its prefab a dialog is not shown (a
/// warning is logged), and whatever waits for its answer keeps waiting.
/// </summary>
public class DialogManager : SingletonMonoBehaviour<DialogManager>
{
	const string PrefabFolder = "Prefabs/Dialog/";

	class Entry
	{
		public DialogController dialog;
	}

	[SerializeField]
	private GameObject dialogRoot;

	readonly List<Entry> stack = new List<Entry>();

	/// <summary>True from Hide until the closed dialog is gone.</summary>
	public bool IsHiding { get; private set; }

	/// <summary>True while a dialog is up or closing.</summary>
	public bool IsActive { get { return stack.Count > 0 || IsHiding; } }

	protected override void Awake()
	{
		base.Awake();
		if (dialogRoot == null)
		{
			dialogRoot = new GameObject("DialogRoot");
			dialogRoot.transform.parent = transform;
		}
	}

	/// <summary>True while a dialog is up, or closed and its closing action not yet run.</summary>
	public bool IsShowing()
	{
		return stack.Count > 0 || IsHiding;
	}

	/// <summary>
	/// Makes the dialog from the prefab of that name and puts it on top. onCreate sets it up before
	/// it appears. onCanceled and isMask are taken for the callers and not used: a dialog closes only
	/// through its own buttons.
	/// </summary>
	public void ShowDialogWithName<T>(string name, Action<T> onCreate, Action onCanceled = null, bool isMask = true) where T : DialogController
	{
		var prefab = GameObjectHelper.GetPrefab(PrefabFolder + name);
		if (prefab == null)
		{
			Debug.LogWarning("DialogManager: no dialog prefab " + PrefabFolder + name);
			return;
		}
		var obj = GameObjectHelper.Instantiate(prefab);
		obj.transform.parent = dialogRoot.transform;
		var dialog = GameObjectHelper.GetComponent<T>(obj);
		if (dialog == null)
		{
			Debug.LogWarning("DialogManager: " + name + " has no " + typeof(T).Name);
			Destroy(obj);
			return;
		}
		stack.Add(new Entry { dialog = dialog });
		Util.Invoke(onCreate, dialog);
		dialog.OnPreAppear();
		dialog.OnAppear();
	}

	T ShowDialog<T>(string name, Action<T> onCreate, Action onCanceled = null, bool isMask = true) where T : DialogController
	{
		T ret = null;
		ShowDialogWithName<T>(name, dialog =>
		{
			ret = dialog;
			Util.Invoke(onCreate, dialog);
		}, onCanceled, isMask);
		return ret;
	}

	/// <summary>
	/// Closes the top dialog; onHide runs on the next frame, when it is gone.
	/// </summary>
	public void Hide(Action onHide)
	{
		var entry = Pop();
		if (entry == null)
		{
			Util.Invoke(onHide);
			return;
		}
		IsHiding = true;
		StartCoroutine(Routine_Hide(entry, onHide));
	}

	IEnumerator Routine_Hide(Entry entry, Action onHide)
	{
		yield return null;
		if (entry.dialog != null)
		{
			Destroy(entry.dialog.gameObject);
		}
		IsHiding = false;
		Util.Invoke(onHide);
	}

	/// <summary>
	/// Closes the top dialog at once; onHide runs at once.
	/// </summary>
	public void HideJust(Action onHide)
	{
		var entry = Pop();
		if (entry != null && entry.dialog != null)
		{
			Destroy(entry.dialog.gameObject);
		}
		Util.Invoke(onHide);
	}

	Entry Pop()
	{
		if (stack.Count == 0)
		{
			return null;
		}
		var entry = stack[stack.Count - 1];
		stack.RemoveAt(stack.Count - 1);
		if (entry.dialog != null)
		{
			entry.dialog.OnDisappear();
		}
		return entry;
	}

	// ---- common (one button) and yes/no

	public void ShowCommonDialog(string title, string explain, Action whenEnd)
	{
		DialogHelper.ShowCommonDialog(title, explain, whenEnd);
	}

	public IEnumerator Routine_ShowCommonDialog(string title, string explain)
	{
		bool isWaiting = true;
		ShowCommonDialog(title, explain, () => isWaiting = false);
		while (isWaiting)
		{
			yield return null;
		}
	}

	/// <summary>Shows the dialog when subscribed; emits once it is closed.</summary>
	public IObservable<Unit> ShowCommonDialogAsync(string title, string explain)
	{
		return Observable.FromCoroutine(() => Routine_ShowCommonDialog(title, explain));
	}

	/// <summary>The dialogs one after another; emits once the last is closed.</summary>
	public IObservable<Unit> ShowCommonDialogsStream(TextDialogDataModel[] dialogs)
	{
		return Observable.FromCoroutine(() => Routine_ShowDialogs(dialogs, d => Routine_ShowCommonDialog(d.title, d.body)));
	}

	IEnumerator Routine_ShowDialogs(TextDialogDataModel[] dialogs, Func<TextDialogDataModel, IEnumerator> show)
	{
		if (dialogs == null)
		{
			yield break;
		}
		foreach (var dialog in dialogs)
		{
			var routine = show(dialog);
			while (routine.MoveNext())
			{
				yield return routine.Current;
			}
		}
	}

	/// <summary>
	/// dismissCallback is kept for the callers; every way out runs whenYes or whenNo.
	/// </summary>
	public void ShowYesNoDialog(string title, string explain, Action whenYes, Action whenNo = null, bool dismissCallback = false)
	{
		ShowDialogWithName<CommonDialogController>("CommonDialog", dialog =>
		{
			dialog.SetupYesNo(title, explain, whenYes, whenNo, false);
		}, whenNo, true);
	}

	/// <summary>
	/// The answer goes to onComplete; a warning choice shows the Yes button in its warning look.
	/// </summary>
	public void ShowYesNoDialog(string title, string explain, Action<bool> onComplete, bool isWarningChoice = false)
	{
		ShowDialogWithName<CommonDialogController>("CommonDialog", dialog =>
		{
			dialog.SetupYesNo(title, explain, () => onComplete(true), () => onComplete(false), isWarningChoice);
		}, () => onComplete(false), true);
	}

	public IEnumerator Routine_ShowYesNoDialog(string title, string explain, Action<bool> onComplete)
	{
		bool isWaiting = true;
		ShowYesNoDialog(title, explain, b =>
		{
			isWaiting = false;
			onComplete(b);
		});
		while (isWaiting)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Shows the dialog when subscribed; emits the answer once it is closed. A warning choice
	/// shows the Yes button in its warning look.
	/// </summary>
	public IObservable<bool> ShowYesNoDialogAsync(string title, string explain, bool isWarningChoice = false)
	{
		return Observable.Create<bool>(observer =>
		{
			Action<bool> answer = b =>
			{
				observer.OnNext(b);
				observer.OnCompleted();
			};
			ShowDialogWithName<CommonDialogController>("CommonDialog", dialog =>
			{
				dialog.SetupYesNo(title, explain, () => answer(true), () => answer(false), isWarningChoice);
			}, () => answer(false), true);
			return Disposable.Empty;
		});
	}

	/// <summary>
	/// A question (isYesNo) or a notice on the common dialog; whenNo is unused for a notice.
	/// </summary>
	public void ShowConfirmDialog(bool isYesNo, string explain, Action whenYes, Action whenNo, bool isWarningChoice)
	{
		ShowDialogWithName<CommonDialogController>("CommonDialog", dialog =>
		{
			if (isYesNo)
			{
				dialog.SetupYesNo(string.Empty, explain, whenYes, whenNo, isWarningChoice);
			}
			else
			{
				dialog.Setup(string.Empty, explain, whenYes);
			}
		}, whenNo, true);
	}

	public void ShowSimpleDialog(string explain, Action whenEnd)
	{
		ShowDialogWithName<SimpleDialogController>("SimpleDialog", dialog =>
		{
			dialog.Setup(explain, whenEnd);
		}, null, true);
	}

	public void ShowSimpleDialog(string explain, Action whenYes, Action whenNo, bool isWarningChoice)
	{
		ShowDialogWithName<SimpleDialogController>("SimpleDialog", dialog =>
		{
			dialog.SetupYesNo(explain, whenYes, whenNo, isWarningChoice);
		}, whenNo, true);
	}

	/// <summary>
	/// Yes/No that costs an item: the item and the player's count are shown, and a shortage marks
	/// the choice.
	/// </summary>
	public void ShowYesNoItemDialog(string title, string explain, int itemId, bool isShortage, Action whenYes, Action whenNo)
	{
		ShowDialogWithName<CommonItemDialogController>("CommonItemDialog", dialog =>
		{
			dialog.SetupYesNo(title, explain, itemId, isShortage, whenYes, whenNo);
		}, whenNo, true);
	}

	/// <summary>
	/// Long text (rules, terms) with a close button. The common dialog shows it; fontSize is the
	/// size the callers ask for the text.
	/// </summary>
	public void ShowTextViewerDialog(string title, string text, Action whenClose, int fontSize, bool isMask = true)
	{
		ShowDialogWithName<CommonDialogController>("CommonDialog", dialog =>
		{
			dialog.Setup(title, text, whenClose);
		}, whenClose, isMask);
	}

	public IObservable<Unit> ShowTextViewerDialogsStream(TextDialogDataModel[] dialogs)
	{
		return Observable.FromCoroutine(() => Routine_ShowDialogs(dialogs, d => Routine_ShowTextViewerDialog(d.title, d.body)));
	}

	IEnumerator Routine_ShowTextViewerDialog(string title, string text)
	{
		bool isWaiting = true;
		ShowTextViewerDialog(title, text, () => isWaiting = false, 22, true);
		while (isWaiting)
		{
			yield return null;
		}
	}

	/// <summary>
	/// Tells of a fatal error; closing it reboots the game.
	/// </summary>
	public void ShowRebootDialog(Exception ex, Action whenClose = null)
	{
		var code = Exceptions.AppException.GetResponseCode(ex);
		var body = string.Format("エラーが発生しました。\nエラー番号：{0}\n\nタイトルに戻ります。", (int)code);
		ShowRebootDialog("エラー", body, null, whenClose);
	}

	public void ShowRebootDialog(string title, string explain, Action whenShow, Action whenClose)
	{
		Util.Invoke(whenShow);
		ShowCommonDialog(title, explain, () =>
		{
			Util.Invoke(whenClose);
			SingletonMonoBehaviour<GameRuleManager>.Instance.Reboot();
		});
	}

	public void ShowWebOpenDialog(string urlOrLocalFilePath, Action returnDialog = null)
	{
		ShowDialogWithName<WebOpenDialogController>("WebOpenDialog", dialog =>
		{
			dialog.Setup(urlOrLocalFilePath, returnDialog);
		}, returnDialog, true);
	}

	/// <summary>The news page set in the settings.</summary>
	public void ShowInfoDialog(Action whenClose)
	{
		ShowWebOpenDialog(WWWHelper.MakeInfoUrl(SingletonMonoBehaviour<SettingManager>.Instance.Settings.webview_InfoPath), whenClose);
	}

	/// <summary>The help page set in the settings.</summary>
	public void ShowHelpDialog()
	{
		ShowWebOpenDialog(WWWHelper.MakeInfoUrl(SingletonMonoBehaviour<SettingManager>.Instance.Settings.webview_HelpPath), null);
	}

	// ---- title

	public void ShowTitleDataDialog(Action whenCache, Action whenInherit, Action whenClose)
	{
		ShowDialogWithName<TitleDataDialogController>("TitleDataDialog", dialog =>
		{
			dialog.Setup(whenCache, whenInherit, whenClose);
		}, whenClose, true);
	}

	public void ShowInheritConfirmDialog(Action whenUse, Action whenHelp, Action whenClose)
	{
		ShowDialogWithName<InheritConfirmDialogController>("InheritConfirmDialog", dialog =>
		{
			dialog.Setup(whenUse, whenHelp, whenClose);
		}, whenClose, true);
	}

	public void ShowInheritInputDialog(Action<string, string> onSubmit, Action onCanceled)
	{
		ShowDialogWithName<InheritInputDialogController>("InheritInputDialog", dialog =>
		{
			dialog.Setup(onSubmit, onCanceled);
		}, onCanceled, true);
	}

	/// <summary>
	/// First start: the player's name, then an invite code (optional: closing that dialog gives an
	/// empty code), given back together. Closing the name dialog gives back the previous inputs.
	/// </summary>
	public void ShowNameAndCodeInputDialog(string defName, string defCode, Action<string, string> onSubmit)
	{
		ShowNameChangeDialog(defName, name =>
		{
			// Like DialogHelper.ShowNameSet, the name dialog is closed here once a name is given.
			Hide(() => DialogHelper.ShowInviteDialog(code => onSubmit(name, code), () => onSubmit(name, string.Empty)));
		}, () => onSubmit(defName, defCode));
	}

	/// <summary>
	/// Asks whether the name and invite code entered are right: No runs whenRetry (enter them again),
	/// Yes runs whenOk.
	/// </summary>
	public void ShowNameAndCodeCheckDialog(string name, string code, Action whenRetry, Action whenOk)
	{
		ShowSimpleDialog(string.IsNullOrEmpty(code) ? name : name + "\n" + code, whenOk, whenRetry, false);
	}

	/// <summary>
	/// Name entry. As DialogHelper uses it, the caller closes the dialog after onSubmit.
	/// </summary>
	public void ShowNameChangeDialog(string name, Action<string> onSubmit, Action onCanceled)
	{
		ShowDialogWithName<NameChangeDialogController>("NameChangeDialog", dialog =>
		{
			dialog.Setup(onSubmit, onCanceled, name);
		}, onCanceled, true);
	}

	// ---- menu

	public void ShowSortDialog(IList<Types.SortType> sortTypes, int index, Action<int> whenChanged)
	{
		ShowDialogWithName<SortDialogController>("SortDialog", dialog =>
		{
			dialog.Setup(sortTypes, index, whenChanged);
		}, null, true);
	}

	public void ShowFriendDialog(int set, string explain, Action whenNo, Action whenYes)
	{
		ShowDialogWithName<FriendList.FriendDialogController>("FriendDialog", dialog =>
		{
			dialog.Setup(set, explain, whenNo, whenYes);
		}, whenNo, true);
	}

	public void ShowOptionDialog(Action whenClose)
	{
		ShowDialogWithName<OptionDialogController>("OptionDialog", dialog =>
		{
			dialog.Setup(whenClose);
		}, whenClose, true);
	}

	public HomeShortcutDialogController ShowHomeShortcutDialog()
	{
		return ShowDialog<HomeShortcutDialogController>("HomeShortcutDialog", dialog =>
		{
			dialog.Setup();
		});
	}

	public void ShowUnitDeckDialog(IList<PlayerUnitModel> units)
	{
		ShowDialogWithName<UnitDeckDialogController>("UnitDeckDialog", dialog =>
		{
			dialog.Setup(units);
		}, null, true);
	}

	public IObservable<CommonDialogResultModel> ShowActmissionDialog(ActmissionWihtPlayerModel playerActmission, bool isNeedCompleteEffect)
	{
		return ResultStream<ActmissionDialogController>("ActmissionDialog", (dialog, onComplete) =>
		{
			dialog.Setup(playerActmission, isNeedCompleteEffect, onComplete);
		});
	}

	public IObservable<CommonDialogResultModel> ShowEmblemEquipDialog(PlayerEmblemModel playerEmblem)
	{
		return ResultStream<EmblemEquipDialogController>("EmblemEquipDialog", (dialog, onComplete) =>
		{
			dialog.Setup(playerEmblem, onComplete);
		});
	}

	/// <summary>
	/// Shows the dialog when subscribed; emits its result once it is closed, None when it is left
	/// without a choice.
	/// </summary>
	IObservable<CommonDialogResultModel> ResultStream<T>(string name, Action<T, Action<CommonDialogResultModel>> setup) where T : DialogController
	{
		return Observable.Create<CommonDialogResultModel>(observer =>
		{
			Action<CommonDialogResultModel> onComplete = res =>
			{
				observer.OnNext(res);
				observer.OnCompleted();
			};
			ShowDialogWithName<T>(name, dialog => setup(dialog, onComplete),
				() => onComplete(new CommonDialogResultModel(CommonDialogResultModel.Code.None)), true);
			return Disposable.Empty;
		});
	}

	// ---- gacha

	public void ShowGachaGemDialog(string gachaTitle, string gachaText, int gachaPrice, Action whenDraw, Action whenPlurDraw, Action whenCancel, Action onCanceled)
	{
		ShowDialogWithName<GachaGemDialogController>("GachaGemDialog", dialog =>
		{
			dialog.Setup(gachaTitle, gachaText, gachaPrice, whenDraw, whenPlurDraw, whenCancel);
		}, onCanceled, true);
	}

	public void ShowGachaGemShortageDialog(int gachaPrice, Action whenBuy, Action whenCancel, Action onCanceled)
	{
		ShowDialogWithName<GachaGemShortageDialogController>("GachaGemShortageDialog", dialog =>
		{
			dialog.Setup(gachaPrice, whenBuy, whenCancel);
		}, onCanceled, true);
	}

	public void ShowGachaTicketDialog(string gachaTitle, string gachaText, string itemUnit, int gachaCost, int nowCount, Action whenDraw, Action whenPlurDraw, Action whenCancel, Action onCanceled)
	{
		ShowDialogWithName<GachaTicketDialogController>("GachaTicketDialog", dialog =>
		{
			dialog.Setup(gachaTitle, gachaText, itemUnit, gachaCost, nowCount, whenDraw, whenPlurDraw, whenCancel);
		}, onCanceled, true);
	}

	// ---- quest

	public void ShowMissonDialog(XquestSectorId xsectorId, DateTime missionStartAt, bool clearPop, Action whenClose, Action<QuestList.SectorModel> whenStart = null)
	{
		ShowDialogWithName<QuestMissionDialogController>("QuestMissionDialog", dialog =>
		{
			dialog.Setup(xsectorId, missionStartAt, clearPop, whenClose, whenStart);
		}, whenClose, true);
	}

	public void ShowQuestDeckDetailDialog(Action<QuestDeckDetailDialogController> onCreate)
	{
		ShowDialogWithName<QuestDeckDetailDialogController>("QuestDeckDetailDialog", onCreate, null, true);
	}

	/// <summary>
	/// Shows the skip question when subscribed, with the skip item and count of the settings;
	/// emits the answer once it is closed.
	/// </summary>
	public IObservable<QuestSkipDialogResultModel> ShowQuestSkipDialog()
	{
		return Observable.Create<QuestSkipDialogResultModel>(observer =>
		{
			var settings = SingletonMonoBehaviour<SettingManager>.Instance.Settings;
			ShowDialogWithName<QuestSkipDialogController>("QuestSkipDialog", dialog =>
			{
				dialog.SetupYesNo(string.Empty, string.Empty, settings.root_QuestSkipItemId, settings.root_QuestSkipNeedItemCount, res =>
				{
					observer.OnNext(res);
					observer.OnCompleted();
				});
			}, null, true);
			return Disposable.Empty;
		});
	}

	/// <summary>
	/// Stamina recovery by item or by crystal when subscribed; emits true after a choice (its
	/// action has run), false when closed.
	/// </summary>
	public IObservable<bool> ShowRecoverStaminaDialogAsync(string title, string explain, Action whenItem, Action whenCrystal)
	{
		return Observable.Create<bool>(observer =>
		{
			Action<Action, bool> answer = (action, isYes) =>
			{
				Util.Invoke(action);
				observer.OnNext(isYes);
				observer.OnCompleted();
			};
			ShowDialogWithName<StaminaRecoverConfirmDialogController>("StaminaRecoverConfirmDialog", dialog =>
			{
				dialog.Setup(title, explain, () => answer(whenItem, true), () => answer(whenCrystal, true), () => answer(null, false));
			}, () => answer(null, false), true);
			return Disposable.Empty;
		});
	}

	/// <summary>Asks after a quest whether to befriend the supporter.</summary>
	public void ShowSupportDialog(Action whenYes, Action whenNo, Action whenCancel)
	{
		ShowDialogWithName<QuestResult.SupportPointDialogController>("SupportPointDialog", dialog =>
		{
			dialog.Setup(whenYes, whenNo);
		}, whenCancel, true);
	}

	/// <summary>Player level up; closing it runs whenClose.</summary>
	public void ShowLevelupDialog(Action whenClose)
	{
		ShowDialogWithName<DialogController>("LevelupDialog", null, whenClose, true);
	}

	// ---- theater (story scripts and simple talk)

	public void ShowTheaterDialog(int storyId, Action onComplete = null)
	{
		ShowDialogWithName<TheaterDialogController>("TheaterDialog", dialog =>
		{
			dialog.Setup(storyId, onComplete);
		}, onComplete, true);
	}

	public IEnumerator Routine_ShowTheaterDialog(int storyId)
	{
		bool isWaiting = true;
		ShowTheaterDialog(storyId, () => isWaiting = false);
		while (isWaiting)
		{
			yield return null;
		}
	}

	public IObservable<Unit> Stream_TheaterDialog(int storyId)
	{
		return Observable.FromCoroutine(() => Routine_ShowTheaterDialog(storyId));
	}

	/// <summary>
	/// Pages of talk by one speaker; a unit id other than 0 shows that unit's picture.
	/// </summary>
	public void ShowSimpleTextDialog(string name, List<string> texts, int unitId, Action onComplete, bool isMask = true)
	{
		ShowDialogWithName<TheaterDialogController>("TheaterDialog", dialog =>
		{
			dialog.SetupForSimpleText(texts, name, unitId, onComplete);
		}, onComplete, isMask);
	}

	public IEnumerator Routine_ShowSimpleTextDialog(string name, List<string> texts)
	{
		bool isWaiting = true;
		ShowSimpleTextDialog(name, texts, 0, () => isWaiting = false);
		while (isWaiting)
		{
			yield return null;
		}
	}

	// ---- in-game

	public void ShowIngameSubMenuDialog(Action whenRetire, Action whenSuspend)
	{
		ShowDialogWithName<IngameSubMenuDialogController>("IngameSubMenuDialog", dialog =>
		{
			dialog.Setup(whenRetire, whenSuspend);
		}, null, true);
	}

	public void ShowIngameBattleLogDialog(Action returnDialog)
	{
		ShowDialogWithName<IngameBattleLogDialog>("IngameBattleLogDialog", dialog =>
		{
			dialog.Setup(returnDialog);
		}, returnDialog, true);
	}

	/// <summary>
	/// The fail menu (continue, rescue, retire) when subscribed; emits the choice once it is
	/// closed.
	/// </summary>
	public IObservable<IngameFailDialogController.ResultType> ShowIngameFailDialog(IngameFailDialogController.LayoutFlags layoutFlags)
	{
		return Observable.Create<IngameFailDialogController.ResultType>(observer =>
		{
			IDisposable subscription = Disposable.Empty;
			ShowDialogWithName<IngameFailDialogController>("IngameFailDialog", dialog =>
			{
				subscription = dialog.Setup(layoutFlags).Subscribe(observer);
			}, null, true);
			return subscription;
		});
	}

	/// <summary>
	/// The fail menu with a callback. The dialog has no auto-sale part of its own, so the setting
	/// is not shown. Resume shows the dialog's rescue, whose choice comes back as RescueContinue
	/// while a rescue that came is being taken, else as RescueResume.
	/// </summary>
	public void ShowFailDialog(IngameFailDialogController.LayoutFlags layoutFlags, object autoSaleSetting, Action<IngameFailDialogController.ResultType> onComplete)
	{
		bool isResume = (layoutFlags & IngameFailDialogController.LayoutFlags.Resume) != 0;
		ShowIngameFailDialog(isResume ? layoutFlags | IngameFailDialogController.LayoutFlags.Rescue : layoutFlags).Select(type =>
			!isResume || type != IngameFailDialogController.ResultType.Rescue ? type
			: SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress.IsInRescueRecover ? IngameFailDialogController.ResultType.RescueContinue
			: IngameFailDialogController.ResultType.RescueResume).Subscribe(onComplete);
	}

	/// <summary>An item received from a trader; closing it runs whenEnd.</summary>
	public IEnumerator Routine_ShowItemGetDialog(int itemId, int count, Action whenEnd)
	{
		bool isWaiting = true;
		var item = SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(itemId);
		ShowCommonDialog(string.Empty, item.GetNameWithCount(count, true), () =>
		{
			isWaiting = false;
			Util.Invoke(whenEnd);
		});
		while (isWaiting)
		{
			yield return null;
		}
	}

	/// <summary>
	/// A trader's offer: the item to give and the player's count of it; the answer goes to
	/// onComplete.
	/// </summary>
	public IEnumerator Routine_ShowItemTradeDialog(SectorTraderMasterModel master, Action<bool> onComplete)
	{
		bool isWaiting = true;
		var giveItem = SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(master.giveId);
		bool isShortage = SingletonMonoBehaviour<UserManager>.Instance.User.GetItemCount(master.giveId) < master.giveCount;
		ShowYesNoItemDialog(master.name, giveItem.GetNameWithCount(master.giveCount, true), master.giveId, isShortage,
			() => { isWaiting = false; onComplete(true); },
			() => { isWaiting = false; onComplete(false); });
		while (isWaiting)
		{
			yield return null;
		}
	}
}
