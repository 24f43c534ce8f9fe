// Stand-in for 2D Toolkit's tk2dUITextInput: a text field that keeps its text, focus and keyboard type.
// Setting Text to a new value calls OnTextChange; SetFocus stands in for the player tapping the field.
using System;
using UnityEngine;

public class tk2dUITextInput : MonoBehaviour
{
	public Action<tk2dUITextInput> OnTextChange;

	public TouchScreenKeyboardType KeyboardType = TouchScreenKeyboardType.Default;

	string text = "";
	bool isFocus;

	public bool IsFocus { get { return isFocus; } }

	public string Text
	{
		get { return text; }
		set
		{
			string v = value ?? "";
			if (v == text) return;
			text = v;
			if (OnTextChange != null) OnTextChange(this);
		}
	}

	public void SetFocus(bool focus)
	{
		isFocus = focus;
	}
}
