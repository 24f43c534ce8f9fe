using UnityEngine;

/// <summary>
/// The accessory choice screen of MenuFactory. The player data holds no accessories yet, so the
/// screen has only its header with the way back.
/// </summary>
public class UnitAccessorySelectView : MenuViewController
{
	private void OnCreateHeader(GameObject menuHeaderObj)
	{
		var header = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
		header.Setup(string.Empty, TriggerBack, -10f);
	}
}
