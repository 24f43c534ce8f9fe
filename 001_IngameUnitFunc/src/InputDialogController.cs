using System;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Entry of a serial code. The code keeps ASCII letters and digits only (Filter); submit is enabled
/// only while it is not blank.
/// </summary>
public class InputDialogController : DialogController
{
	[SerializeField]
	private GameObject codeInputObj;
	[SerializeField]
	private GameObject submitButtonObj;

	protected tk2dUITextInput codeInput;
	private ColoredObjectCollection submitButtonColor;

	private Action<string> onSubmit;
	private Action onCanceled;

	protected override void Awake()
	{
		base.Awake();
		this.codeInput = GameObjectHelper.GetComponent<tk2dUITextInput>(this.codeInputObj);
		this.codeInput.OnTextChange = this.OnTextChange;
		this.codeInput.KeyboardType = TouchScreenKeyboardType.ASCIICapable;
		this.submitButtonColor = GameObjectHelper.GetOrAddComponent<ColoredObjectCollection>(this.submitButtonObj);
	}

	public void Setup(Action<string> _onSubmit, Action _onCanceled, string text = null)
	{
		this.onSubmit = _onSubmit;
		this.onCanceled = _onCanceled;
		this.codeInput.Text = string.Empty;
		this.SetButtonEnable(false);
		// A given text (the name entered before) is shown again and can be submitted as it is.
		this.codeInput.Text = text ?? string.Empty;
	}

	private void OnTextChange(tk2dUITextInput ti)
	{
		var filtered = string.IsNullOrEmpty(ti.Text) ? string.Empty : this.Filter(ti.Text);
		if (ti.Text != null && string.Compare(ti.Text, filtered) != 0)
		{
			this.codeInput.Text = filtered;
		}
		this.SetButtonEnable(!string.IsNullOrWhiteSpace(filtered));
	}

	/// <summary>The text as the entry keeps it.</summary>
	protected virtual string Filter(string text)
	{
		return Regex.Replace(text, @"[^0-9a-zA-Z]", string.Empty);
	}

	private void TriggerCancel()
	{
		SingletonMonoBehaviour<DialogManager>.Instance.Hide(this.onCanceled);
	}

	private void TriggerSubmit()
	{
		SingletonMonoBehaviour<DialogManager>.Instance.Hide(delegate () {
			Util.Invoke(this.onSubmit, this.codeInput.Text);
		});
	}

	private void SetButtonEnable(bool enable)
	{
		this.submitButtonColor.SetColor(enable ? Constants.Colors.ActiveColor : Constants.Colors.DeactiveColor);
		this.submitButtonObj.GetComponent<Collider>().enabled = enable;
	}
}
