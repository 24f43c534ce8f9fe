/*
 * Shows the player's message gift box. On creation it fetches the message list from the server and
 * builds one banner per message in a scroll area, and the player can claim one message or all of
 * them. Claims go through request wrappers that show a loading overlay and offer a retry dialog on
 * error. Both claim wrappers share the LockReceive flag, so only one claim request runs at a time.
 * Each successful claim applies the returned rewards to the user model, replaces or trims the
 * cached message list and rebuilds the banners, graying out the claim-all button once nothing is
 * left.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class HomeMessageViewController : MenuViewController
{
	/// <summary>
	/// Vertical spacing between banners; CreateList also multiplies by it to size the scroll
	/// content.
	/// </summary>
	private const int bannerSize = 120;
	[SerializeField]
	private GameObject content;
	[SerializeField]
	private GameObject close;
	[SerializeField]
	private tk2dUIScrollableArea area;
	/// <summary>
	/// Cached copy of the messages on screen; the claim handlers edit or replace it and then redraw
	/// from it.
	/// </summary>
	private List<HomeOperation.MessageModel> result;
	[SerializeField]
	private UIButtonGrayout allReceive;
	/// <summary>
	/// Set while a claim request is outstanding; both claim methods return at once while it is set,
	/// so repeated taps don't send duplicate claims.
	/// </summary>
	private bool LockReceive;

	public HomeMessageViewController()
	{
	}

	public override void OnCreate()
	{
		// The stored home result is cleared before the list is fetched.
		SubInstanceOf<MenuSceneController, MenuManager>.Instance.homeResult.clear();
		MsgList(delegate(HomeOperation.MsgListResult res)
		{
			result = res.messages.ToList<HomeOperation.MessageModel>();
			CreateList(result);
			if (result.Count <= 0)
			{
				allReceive.Grayout(true);
			}
		});
	}

	private void MsgList(Action<HomeOperation.MsgListResult> action)
	{
		// Declared as null first so the lambda can refer to itself when the retry dialog calls it
		// again.
		Action<bool> attempt = null;

		attempt = delegate(bool retry)
		{
			SingletonMonoBehaviour<OverlayManager>.Instance.ShowLoading();

			WWWHelper.RequestMsgList(delegate(HomeOperation.MsgListResult res)
			{
				SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();

				if (action != null)
				{
					action(res);
				}
			}, delegate(Types.ResponseCode errorCode)
			{
				SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();

				// Yes reissues the request with retry set to true; No clears the operation manager
				// and leaves the list unbuilt.
				SingletonMonoBehaviour<DialogManager>.Instance.ShowYesNoDialog("retry", "retry", () => attempt(true), () => SingletonMonoBehaviour<OperationManager>.Instance.Clear(), true);
			}, retry);
		};

		attempt(false);
	}

	private void MsgReceive(int id, Action<HomeOperation.MsgReceiveResult> action)
	{
		if (LockReceive)
		{
			return;
		}
		// This flag is cleared again after the success callback runs or when the player declines
		// the retry.
		LockReceive = true;
		Action<bool> attempt = null;

		attempt = delegate(bool retry)
		{
			SingletonMonoBehaviour<OverlayManager>.Instance.ShowLoading();

			WWWHelper.RequestMsgReceive(id, delegate(HomeOperation.MsgReceiveResult res)
			{
				SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();

				if (action != null)
				{
					action(res);
					LockReceive = false;
				}
			}, delegate(Types.ResponseCode errorCode)
			{
				SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();

				// Declining the retry also clears LockReceive, since otherwise every later claim
				// would be ignored.
				SingletonMonoBehaviour<DialogManager>.Instance.ShowYesNoDialog("retry", "retry", () => attempt(true), delegate
				{
					SingletonMonoBehaviour<OperationManager>.Instance.Clear();
					LockReceive = false;
				}, true);
			}, retry);
		};

		attempt(false);
	}

	private void MsgAllReceive(Action<HomeOperation.MsgAllReceiveResult> action)
	{
		if (LockReceive)
		{
			return;
		}
		LockReceive = true;
		Action<bool> attempt = null;

		attempt = delegate(bool retry)
		{
			SingletonMonoBehaviour<OverlayManager>.Instance.ShowLoading();

			WWWHelper.RequestMsgAllReceive(delegate(HomeOperation.MsgAllReceiveResult res)
			{
				SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();

				if (action != null)
				{
					action(res);
					LockReceive = false;
				}
			}, delegate(Types.ResponseCode errorCode)
			{
				SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();

				SingletonMonoBehaviour<DialogManager>.Instance.ShowYesNoDialog("retry", "retry", () => attempt(true), delegate
				{
					SingletonMonoBehaviour<OperationManager>.Instance.Clear();
					LockReceive = false;
				}, true);
			}, retry);
		};


		attempt(false);
	}

	public override void OnActivated(Action whenFinished)
	{
		base.OnActivated(whenFinished);
	}

	public override void OnDeactivated(Action whenFinished)
	{
		base.OnDeactivated(whenFinished);
	}

	private void CreateList(List<HomeOperation.MessageModel> list)
	{
		// Old banners are destroyed before redrawing so that repeated calls don't stack duplicate
		// banners.
		foreach (Transform item in content.transform)
		{
			UnityEngine.Object.Destroy(item.gameObject);
		}

		int y = 0;
		foreach (HomeOperation.MessageModel model in list)
		{
			UIFactory.UIHome.CreateHomeMessage().Set(content, y, model, new Action<HomeOperation.MessageModel, string>(whenReceive), new Action<PlayerUnitModel>(whenUnit));
			// Each banner is placed y units down, so three messages sit at 0, 120 and 240 and the
			// content length becomes 360.
			y += bannerSize;
		}
		area.ContentLength = Mathf.Max(0, y);
	}

	private void whenReceive(HomeOperation.MessageModel model, string name)
	{
		// A message whose master data type is 1 is refused once the unit count has reached the
		// unit box (for example 50 of 50); a notice is shown and no request is sent.
		if (MasterDataId.GetMasterDataType(model.itemId) * 10000 == 10000 && UserHelper.GetUnitCount() >= UserHelper.GetUnitBox())
		{
			SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(TextHelper.Get(7001), TextHelper.Get(7002), () => { });
			return;
		}
		MsgReceive(model.id, delegate(HomeOperation.MsgReceiveResult res)
		{
			UserModel user = SingletonMonoBehaviour<UserManager>.Instance.User;
			if (res.unit != null)
			{
				user.AddUnits(new PlayerUnitBaseModel[] { res.unit });
				SingletonMonoBehaviour<UserManager>.Instance.User.SetUnitStats(res.unit.unitId, Types.UnitStats.Owned);
			}
			else if (res.item != null)
			{
				// Item counts are added to, while gem and coin below are overwritten with the
				// values the server returns.
				user.SetItemCount(res.item.itemId, user.GetItemCount(res.item.itemId) + res.item.getTotal);
			}
			else if (res.gem != null)
			{
				user.gem = res.gem.GetValueOrDefault();
			}
			else if (res.coin != null)
			{
				user.coin = res.coin.GetValueOrDefault();
			}
			else
			{
				// Only the first non-null reward field is applied; if none is set, no dialog is
				// shown and the list is not redrawn.
				return;
			}

			SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(TextHelper.Get(14000), string.Format(TextHelper.Get(14001), name), null);
			// A list sent back by the server replaces the cache; otherwise only the claimed
			// message is removed locally.
			if (res.messages != null)
			{
				result = res.messages.ToList<HomeOperation.MessageModel>();
			}
			else
			{
				result.Remove(model);
			}
			CreateList(result);
			if (result.Count <= 0)
			{
				allReceive.Grayout(true);
			}
		});
	}

	private void whenUnit(PlayerUnitModel model)
	{
		MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ShowUnitDetailWithoutFav(model, null);
	}

	private void TriggerAllReceive()
	{
		// Counts messages of master data type 1, the same test whenReceive uses, so the whole
		// batch is checked against the unit box: with 49 units, a box of 50 and 2 such messages,
		// 51 exceeds 50 and the claim is refused.
		int unitNum = 0;
		foreach (HomeOperation.MessageModel msg in result)
		{
			if (MasterDataId.GetMasterDataType(msg.itemId) * 10000 == 10000)
			{
				unitNum++;
			}
		}

		if (unitNum > 0 && (UserHelper.GetUnitCount() + unitNum) > UserHelper.GetUnitBox())
		{
			SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(TextHelper.Get(7001), TextHelper.Get(7002), () => { });
			return;
		}

		SingletonMonoBehaviour<DialogManager>.Instance.ShowYesNoDialog(TextHelper.Get(14002), TextHelper.Get(14003), delegate
		{
			MsgAllReceive(delegate(HomeOperation.MsgAllReceiveResult res)
			{
				UserModel user = SingletonMonoBehaviour<UserManager>.Instance.User;
				// Unlike the single claim, every non-null reward field is applied here.
				if (res.units != null && res.units.Length > 0)
				{
					user.AddUnits(res.units);
					res.units.Foreach(delegate(PlayerUnitBaseModel model)
					{
						SingletonMonoBehaviour<UserManager>.Instance.User.SetUnitStats(model.unitId, Types.UnitStats.Owned);
					});
				}
				if (res.items != null && res.items.Length > 0)
				{
					foreach (HomeOperation.ItemModel item in res.items)
					{
						user.SetItemCount(item.itemId, user.GetItemCount(item.itemId) + item.getTotal);
					}
				}
				if (res.gem != null)
				{
					user.gem = res.gem.GetValueOrDefault();
				}
				if (res.coin != null)
				{
					user.coin = res.coin.GetValueOrDefault();
				}

				SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(TextHelper.Get(14004), TextHelper.Get(14005), null);
				if (res.messages != null)
				{
					result = res.messages.ToList<HomeOperation.MessageModel>();
				}
				else
				{
					// When no list comes back, all messages are treated as claimed.
					result.Clear();
				}
				CreateList(result);
				if (result.Count <= 0)
				{
					allReceive.Grayout(true);
				}
			});
		}, delegate
		{
		}, false);
	}

	private void OnCreateHeader(GameObject menuHeaderObj)
	{
		MenuTitleCotroller component = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
		component.Setup("inform_giftbox_icon_01", new Action(TriggerBack), -10f);
	}
}
