using System;
using System.Collections.Generic;
using UniRx;

/// <summary>
/// The shop: buying crystals (the gem shop overlay), recovering stamina by item or crystal, and
/// widening the unit box for crystals.
/// </summary>
public class ShopViewController : MenuListBaseController
{
	/// <summary>
	/// The stamina recovery item.
	/// </summary>
	private const int StaminaItemId = MasterDataId.ItemStaminaHeal;

	protected override List<UniRx.Tuple<string, Action>> GetListItems()
	{
		var list = new List<UniRx.Tuple<string, Action>>();
		list.Add(UniRx.Tuple.Create(Defs.MenuItemName.SHOP_ROOT_CRYSTAL, (Action)TriggerCrystal));
		list.Add(UniRx.Tuple.Create(Defs.MenuItemName.SHOP_ROOT_STAMINA, (Action)TriggerStamina));
		list.Add(UniRx.Tuple.Create(Defs.MenuItemName.SHOP_ROOT_EXPAND_BOX, (Action)TriggerExpandBox));
		return list;
	}

	private void TriggerCrystal()
	{
		MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ShowPurchase(() => { });
	}

	private void TriggerStamina()
	{
		SingletonMonoBehaviour<DialogManager>.Instance.ShowRecoverStaminaDialogAsync(
			TextHelper.Get(16018),
			TextHelper.Get(16046),
			() => RecoverStamina(false),
			() => RecoverStamina(true)).Subscribe();
	}

	/// <summary>
	/// As on the quest start screen: a crystal shortage is told, a missing item does nothing, and
	/// the recovery asks once more before the request.
	/// </summary>
	private void RecoverStamina(bool isGem)
	{
		var user = SingletonMonoBehaviour<UserManager>.Instance.User;
		var settings = SingletonMonoBehaviour<SettingManager>.Instance.Settings;
		if (isGem)
		{
			if (user.gem < settings.stamina_RecoverGem)
			{
				SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(TextHelper.Get(16021), TextHelper.Get(16022), null);
				return;
			}
		}
		else if (user.GetItemCount(StaminaItemId) <= 0)
		{
			return;
		}
		var title = isGem ? TextHelper.Get(21009) : TextHelper.Get(21025);
		var message = isGem ? string.Format(TextHelper.Get(21010), settings.stamina_RecoverGem) : string.Format(TextHelper.Get(21026), 1);
		SingletonMonoBehaviour<DialogManager>.Instance.ShowYesNoDialog(title, message, isYes =>
		{
			if (isYes)
			{
				WWWHelper.RequestRecoverStamina(isGem, () =>
				{
					SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();
					SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(TextHelper.Get(16018), TextHelper.Get(16020), null);
				});
			}
		});
	}

	/// <summary>
	/// Widens the unit box by box_ExpandCount for box_ExpandGem crystals after a yes; without enough
	/// crystals the shortage dialog offers the gem shop.
	/// </summary>
	private void TriggerExpandBox()
	{
		var user = SingletonMonoBehaviour<UserManager>.Instance.User;
		var settings = SingletonMonoBehaviour<SettingManager>.Instance.Settings;
		if (user.gem < settings.box_ExpandGem)
		{
			SingletonMonoBehaviour<DialogManager>.Instance.ShowGachaGemShortageDialog(settings.box_ExpandGem, TriggerCrystal, null, null);
			return;
		}
		var message = string.Format("{0} → {1}", user.unitBox, user.unitBox + settings.box_ExpandCount);
		SingletonMonoBehaviour<DialogManager>.Instance.ShowYesNoDialog(Defs.MenuItemName.SHOP_ROOT_EXPAND_BOX, message, () =>
		{
			WWWHelper.RequestBoxExpand((oldBox, newBox) =>
			{
				SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(Defs.MenuItemName.SHOP_ROOT_EXPAND_BOX, string.Format("{0} → {1}", oldBox, newBox), null);
			});
		}, null);
	}
}
