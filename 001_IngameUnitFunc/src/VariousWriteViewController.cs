/*
 * Menu screen with four list entries, each opening a text viewer dialog. The items are built once
 * in Awake, and each activation resets their effects. The first activation then plays an entry
 * motion with input locked, while later ones slide the list in. isListSetupFinish tells the first
 * activation from the rest, and deactivation slides the list back out.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UniRx;

public class VariousWriteViewController : MenuViewController
{
	[SerializeField]
	private GameObject listAnchor = null;
	private UISlideController slide;
	
	private List<MenuListItemController> menuListItems = new List<MenuListItemController>();

	private bool isListSetupFinish = false;

	private void Awake()
	{
		CreateList();
		
		if (slide == null) slide = GameObjectHelper.GetComponent<UISlideController>(listAnchor);
	}

	private void CreateList()
	{
		int x = 120;
		int width = 800;
		string atlasName = "menu_various_write_SpriteCollection";
		// Items are created in index order 0 to 3 under listAnchor, each bound to one trigger.
		menuListItems.Add(UIFactory.CreateMenuListItem(listAnchor, 0, width, atlasName, string.Empty, TriggerTerms));
		menuListItems.Add(UIFactory.CreateMenuListItem(listAnchor, 1, width, atlasName, string.Empty, TriggerPrivacy));
		menuListItems.Add(UIFactory.CreateMenuListItem(listAnchor, 2, width, atlasName, string.Empty, TriggerBusinessExposition));
		menuListItems.Add(UIFactory.CreateMenuListItem(listAnchor, 3, width, atlasName, string.Empty, TriggerCredit));
	}
	
	public override void OnActivated(Action whenFinished)
	{
		base.OnActivated(() => {
			// whenFinished runs first, so the caller is not kept waiting for the list motion
			// started next; subscribing is what starts that coroutine.
			Util.Invoke(whenFinished);
			
			// アイコン待ちへ
			Observable.FromCoroutine(Routine_AfterActivated).Subscribe();
		});
	}

	private IEnumerator Routine_AfterActivated()
	{
		foreach (var item in menuListItems) {
			item.ResetEffect(false);
		}

		if (isListSetupFinish) {
			// スライドイン
			slide.StartCutin(new Vector3(700, 0, 0), Constants.MenuInDuration);
		}

		// 初回のみ「掴んで引き寄せる」演出
		if (!isListSetupFinish) {
			// Input stays locked through the whole first motion and is unlocked only once
			// Routine_MenuStart has run to its end.
			SingletonMonoBehaviour<InputManager>.Instance.LockInput();
			var routine = Routine_MenuStart();
			// Steps the nested routine by hand, passing each yielded value up so its waits and
			// nested coroutine still take effect.
			while (routine.MoveNext()) {
				yield return routine.Current;
			}
			isListSetupFinish = true;
			SingletonMonoBehaviour<InputManager>.Instance.UnlockInput();
		}
	}
	
	public override void OnDeactivated(Action whenFinished)
	{
		// スライドアウト
		slide.StartCutout(new Vector3(700, 0, 0), Constants.MenuOutDuration);

		base.OnDeactivated(whenFinished);
	}

	/// <summary>
	/// Runs every frame; while a dialog is hiding, each item's effect is reset.
	/// </summary>
	private void Update()
	{
		// トウタッつがダイアログ表示によって切れた場合の応急処置
		if (SingletonMonoBehaviour<DialogManager>.Instance.IsHiding) {
			foreach (var item in menuListItems) {
				item.ResetEffect(false);
			}
		}
	}
	
	private void TriggerTerms()
	{
		SingletonMonoBehaviour<DialogManager>.Instance.ShowTextViewerDialog(TextHelper.Get(22021), TextHelper.Get(22022), null, 22, false);
	}
	
	private void TriggerPrivacy()
	{
		SingletonMonoBehaviour<DialogManager>.Instance.ShowTextViewerDialog(TextHelper.Get(22023), TextHelper.Get(22024), null, 22, false);
	}

	private void TriggerFundExposition()
	{
		SingletonMonoBehaviour<DialogManager>.Instance.ShowWebOpenDialog("http://dev.publisher.example/dark-info/index_0.html");
	}

	private void TriggerBusinessExposition()
	{
		SingletonMonoBehaviour<DialogManager>.Instance.ShowTextViewerDialog(TextHelper.Get(22025), TextHelper.Get(22026), null, 22);
	}
	
	private void TriggerCredit()
	{
		SingletonMonoBehaviour<DialogManager>.Instance.ShowTextViewerDialog(TextHelper.Get(22027), TextHelper.Get(22028), null, 35, true);
	}
	
	private void OnCreateHeader(GameObject menuHeaderObj)
	{
		var headerCon = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
		headerCon.Setup("various_write_icon_01", TriggerBack);
	}
	
	/// <summary>
	/// Waits 1.4 - 1.2 = 0.2 seconds, runs Routine_ListMotion with target (0, -90, 0) to its end,
	/// then waits 0.1 seconds.
	/// </summary>
	private IEnumerator Routine_MenuStart()
	{
		// 画面端で待機
		yield return new WaitForSeconds(1.4f - 1.2f);
		
		// 中央に移動
		yield return StartCoroutine(Routine_ListMotion(menuListItems, listAnchor.transform, new Vector3(0, -90, 0)));
		yield return new WaitForSeconds(0.1f);
		
		isListSetupFinish = true;
	}
}
