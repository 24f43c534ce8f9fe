/*
 * Lists incoming friend requests and lets the player accept or decline each one. On activation it
 * fetches the friend result, stores a new FriendSceneManager in GameRuleManager, builds one row
 * per request and shows the friend count, then finishes base activation; if the fetch fails, it
 * goes back instead. Accepting or declining goes through a confirm dialog and a server request
 * with a retry prompt. It then updates the shared friend and request lists, the home request
 * counter and the global tab badge. The target field holds the request being handled and blocks
 * other actions until that handling ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class FriendConsentViewController : MenuViewController
{
	/// <summary>
	/// Vertical spacing between request rows, also used to size the scroll area.
	/// </summary>
	private const int bannerSize = 110;

	[SerializeField]
	private GameObject content;

	[SerializeField]
	private tk2dUIScrollableArea area;

	private Transform myAnchor;

	private UIMenuCountController friendCount;

	/// <summary>
	/// Request currently being accepted or declined, or null when none is in progress. It is
	/// cleared when the confirm dialog is dismissed, when the request completes, or when the player
	/// declines to retry.
	/// </summary>
	private FriendOperation.FriendModel target;

	public override void OnCreate()
	{
		myAnchor = base.transform.FindChild("Anchor");
		target = null;
		// friendCount is assigned by OnCreateFriendCount, which must run before this line.
		friendCount.gameObject.SetActive(false);
	}

	public override void OnActivated(Action whenFinished)
	{
		friendCount.SetTitle(TextHelper.Get(20030));
		// Shows a placeholder 0/0 count until the friend result arrives.
		friendCount.SetCount("0/0");
		SubInstanceOf<MenuSceneController, MenuManager>.Instance.GetFriendResult().Subscribe(delegate(FriendOperation.ListResult res)
		{
			SingletonMonoBehaviour<GameRuleManager>.Instance.friendManager = new FriendSceneManager(res);
			CreateList(SingletonMonoBehaviour<GameRuleManager>.Instance.friendManager.requests);
			friendCount.gameObject.SetActive(true);
			friendCount.SetTitle(TextHelper.Get(20030));
			friendCount.SetCount(SingletonMonoBehaviour<GameRuleManager>.Instance.friendManager.friends.Count + "/" + SingletonMonoBehaviour<GameRuleManager>.Instance.friendManager.friendMax);
			friendCount.SetLayer(8, "Menu");
			// Base activation waits until the list is built, so whenFinished runs only after a
			// successful fetch.
			base.OnActivated(whenFinished);
		}, delegate(Exception ex)
		{
			TriggerBack();
		});
	}

	public override void OnDeactivated(Action whenFinished)
	{
		base.OnDeactivated(whenFinished);
	}

	/// <summary>
	/// Destroys the existing rows, then adds one row per request, 110 units apart. Three requests
	/// give a content length of 330, and an empty list gives 0.
	/// </summary>
	private void CreateList(List<FriendOperation.FriendModel> list)
	{
		Transform obj = content.transform;
		foreach (Transform item in obj)
		{
			UnityEngine.Object.Destroy(item.gameObject);
		}
		int num = 0;
		Action<FriendOperation.FriendModel> action = whenConsent;
		// When the friend list is full, each row is given a null accept callback instead of
		// whenConsent.
		if (SingletonMonoBehaviour<GameRuleManager>.Instance.friendManager.friends.Count >= SingletonMonoBehaviour<GameRuleManager>.Instance.friendManager.friendMax)
		{
			action = null;
		}
		foreach (FriendOperation.FriendModel item2 in list)
		{
			UIFactory.UIFriend.CreateFriendConsent().Set(content, num, item2, action, whenCancel, whenIcon);
			num += 110;
		}
		area.ContentLength = Mathf.Max(0, num);
	}

	private void whenConsent(FriendOperation.FriendModel model)
	{
		// Ignores the tap while another request is being handled.
		if (target != null)
		{
			return;
		}
		target = model;
		SingletonMonoBehaviour<DialogManager>.Instance.ShowFriendDialog(1, string.Format(TextHelper.Get(20010), model.playerName), delegate
		{
			// Dismissing the confirm dialog releases the lock.
			target = null;
		}, delegate
		{
			FriendConsent(target.playerId, delegate(FriendOperation.ConsentResult res)
			{
				// Result 1 moves the player from requests to friends and refreshes the list and
				// count. Result 2 shows a separate dialog. Any other result only clears target.
				switch (res.result)
				{
				case 1:
				{
					SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(TextHelper.Get(20002), string.Format(TextHelper.Get(20018), model.playerName), null);
					// The cached home request counter is decremented only when a home result
					// exists.
					if (SubInstanceOf<MenuSceneController, MenuManager>.Instance.HomeResult != null)
					{
						SubInstanceOf<MenuSceneController, MenuManager>.Instance.HomeResult.frequest--;
					}
					SingletonMonoBehaviour<GameRuleManager>.Instance.friendManager.friends.Add(target);
					SingletonMonoBehaviour<GameRuleManager>.Instance.friendManager.requests.Remove(target);
					CreateList(SingletonMonoBehaviour<GameRuleManager>.Instance.friendManager.requests);
					friendCount.SetCount(SingletonMonoBehaviour<GameRuleManager>.Instance.friendManager.friends.Count + "/" + SingletonMonoBehaviour<GameRuleManager>.Instance.friendManager.friendMax);
					// The badge count is recomputed as requests plus rescues only when the friend
					// result is at least as recent as the home result. The friend result is
					// cleared in either case.
					if (SubInstanceOf<MenuSceneController, MenuManager>.Instance.friendResult.LastReceive >= SubInstanceOf<MenuSceneController, MenuManager>.Instance.homeResult.LastReceive)
					{
						FriendSceneManager friendManager = SingletonMonoBehaviour<GameRuleManager>.Instance.friendManager;
						SubInstanceOf<MenuSceneController, MenuManager>.Instance.FriendCount = friendManager.requests.Count + friendManager.rescues.Count;
						Util.Invoke(SubInstanceOf<MenuSceneController, MenuManager>.Instance.UpdateGlobalTab);
					}
					SubInstanceOf<MenuSceneController, MenuManager>.Instance.friendResult.clear();
					break;
				}
				case 2:
					SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(TextHelper.Get(20003), TextHelper.Get(20031), null);
					break;
				}
				target = null;
			});
		});
	}

	private void whenCancel(FriendOperation.FriendModel model)
	{
		if (target != null)
		{
			return;
		}
		target = model;
		SingletonMonoBehaviour<DialogManager>.Instance.ShowFriendDialog(2, string.Format(TextHelper.Get(20011), model.playerName), delegate
		{
			target = null;
		}, delegate
		{
			FriendCancel(target.playerId, delegate
			{
				if (SubInstanceOf<MenuSceneController, MenuManager>.Instance.HomeResult != null)
				{
					SubInstanceOf<MenuSceneController, MenuManager>.Instance.HomeResult.frequest--;
				}
				SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(TextHelper.Get(20006), string.Format(TextHelper.Get(20019), new object[0]), null);
				// Declining only removes the request; the friend count does not change, so it is
				// not refreshed.
				SingletonMonoBehaviour<GameRuleManager>.Instance.friendManager.requests.Remove(target);
				CreateList(SingletonMonoBehaviour<GameRuleManager>.Instance.friendManager.requests);
				target = null;
				if (SubInstanceOf<MenuSceneController, MenuManager>.Instance.friendResult.LastReceive >= SubInstanceOf<MenuSceneController, MenuManager>.Instance.homeResult.LastReceive)
				{
					FriendSceneManager friendManager = SingletonMonoBehaviour<GameRuleManager>.Instance.friendManager;
					SubInstanceOf<MenuSceneController, MenuManager>.Instance.FriendCount = friendManager.requests.Count + friendManager.rescues.Count;
					Util.Invoke(SubInstanceOf<MenuSceneController, MenuManager>.Instance.UpdateGlobalTab);
				}
				SubInstanceOf<MenuSceneController, MenuManager>.Instance.friendResult.clear();
			});
		});
	}

	private void whenIcon(PlayerUnitModel model)
	{
		MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ShowUnitDetailWithoutFav(model, null);
	}

	/// <summary>
	/// Waits one second, then opens the unit detail with an empty callback.
	/// </summary>
	private IEnumerator ShowDetail(PlayerUnitModel model)
	{
		yield return new WaitForSeconds(1f);
		MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ShowUnitDetailWithoutFav(model, delegate
		{
		});
	}

	/// <summary>
	/// Sends the consent request behind a loading overlay. On error the player can retry, which
	/// repeats the request with retry set to true. The player can also give up, which clears
	/// pending operations and releases target without calling action.
	/// </summary>
	private void FriendConsent(int id, Action<FriendOperation.ConsentResult> action)
	{
		// Declared before it is assigned so that the lambda can call itself when retrying.
		Action<bool> attempt = null;
		attempt = delegate(bool retry)
		{
			SingletonMonoBehaviour<OverlayManager>.Instance.ShowLoading();
			WWWHelper.RequestFriendConsent(id, delegate(FriendOperation.ConsentResult res)
			{
				SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();
				if (action != null)
				{
					action(res);
				}
			}, delegate(Types.ResponseCode errorCode)
			{
				SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();
				SingletonMonoBehaviour<DialogManager>.Instance.ShowYesNoDialog("retry", "retry", delegate
				{
					attempt(true);
				}, delegate
				{
					SingletonMonoBehaviour<OperationManager>.Instance.Clear();
					target = null;
				}, true);
			}, retry);
		};
		attempt(false);
	}

	/// <summary>
	/// Same retry flow as FriendConsent, but for the decline request; here action takes no result.
	/// </summary>
	private void FriendCancel(int id, Action action)
	{
		Action<bool> attempt = null;
		attempt = delegate(bool retry)
		{
			SingletonMonoBehaviour<OverlayManager>.Instance.ShowLoading();
			WWWHelper.RequestFriendCancel(id, delegate(WWWModel res)
			{
				SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();
				if (action != null)
				{
					action();
				}
			}, delegate(Types.ResponseCode errorCode)
			{
				SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();
				SingletonMonoBehaviour<DialogManager>.Instance.ShowYesNoDialog("retry", "retry", delegate
				{
					attempt(true);
				}, delegate
				{
					SingletonMonoBehaviour<OperationManager>.Instance.Clear();
					target = null;
				}, true);
			}, retry);
		};
		attempt(false);
	}

	private void OnCreateFriendCount(GameObject obj)
	{
		// Caches the count controller from the created object for OnCreate and OnActivated to use.
		friendCount = GameObjectHelper.GetComponent<UIMenuCountController>(obj);
	}

	private void OnCreateHeader(GameObject menuHeaderObj)
	{
		MenuTitleCotroller component = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
		// Sets up the header with its title sprite name and uses TriggerBack as the back action.
		component.Setup("frd_apporove_icon_01", TriggerBack, -10f);
	}
}
