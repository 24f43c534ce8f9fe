using UnityEngine;

/// <summary>
/// Entry of the player's name: the entry of InputDialogController, on the name dialog's own prefab,
/// with the name kept as typed (spaces, kana) and any keyboard.
/// </summary>
public class NameChangeDialogController : InputDialogController
{
	protected override void Awake()
	{
		base.Awake();
		this.codeInput.KeyboardType = TouchScreenKeyboardType.Default;
	}

	protected override string Filter(string text)
	{
		return text;
	}
}
