using System;
using System.Collections.Generic;

/// <summary>
/// The system menu: game options, changing the player name, showing the player id, and issuing a
/// transfer code for moving the save to another device.
/// </summary>
public class SystemMenuViewController : MenuListBaseController
{
	protected override List<UniRx.Tuple<string, Action>> GetListItems()
	{
		var list = new List<UniRx.Tuple<string, Action>>();
		list.Add(UniRx.Tuple.Create(Defs.MenuItemName.SYSTEM_ROOT_OPTION, (Action)TriggerOption));
		list.Add(UniRx.Tuple.Create(Defs.MenuItemName.SYSTEM_ROOT_NAME_CHANGE, (Action)TriggerNameChange));
		list.Add(UniRx.Tuple.Create(Defs.MenuItemName.SYSTEM_ROOT_ID_CHECK, (Action)TriggerIdCheck));
		list.Add(UniRx.Tuple.Create(Defs.MenuItemName.SYSTEM_ROOT_INHERIT, (Action)TriggerInherit));
		return list;
	}

	private void TriggerOption()
	{
		SingletonMonoBehaviour<DialogManager>.Instance.ShowOptionDialog(null);
	}

	private void TriggerNameChange()
	{
		DialogHelper.ShowNameChange(SingletonMonoBehaviour<UserManager>.Instance.UserName, null, null);
	}

	private void TriggerIdCheck()
	{
		var userManager = SingletonMonoBehaviour<UserManager>.Instance;
		SingletonMonoBehaviour<DialogManager>.Instance.ShowCommonDialog(Defs.MenuItemName.SYSTEM_ROOT_ID_CHECK, userManager.DisplayId, null);
	}

	/// <summary>
	/// Asks the server for a transfer id and code, then shows them.
	/// </summary>
	private void TriggerInherit()
	{
		StartCoroutine(WWWHelper.RequestPlayerInheritIssue(res =>
		{
			SingletonMonoBehaviour<DialogManager>.Instance.ShowDialogWithName<InheritDialogController>("InheritDialog", dialog =>
			{
				dialog.Setup(res.inherit);
			});
		}));
	}
}
