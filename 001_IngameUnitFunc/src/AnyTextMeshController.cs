/*
 * Gives one Text property over whichever text component the object carries, by binding a getter
 * and setter closure in Setup. Setup checks four component types in a fixed order, and a later
 * match replaces an earlier one. GetOrAddComponent runs Setup for you; Text cannot be used before
 * Setup has run.
 */
using UnityEngine;
using System;

public class AnyTextMeshController : MonoBehaviour {
	private Action<string> setText;
	private Func<string> getText;

	public static AnyTextMeshController GetOrAddComponent(GameObject go) {
		var t = GameObjectHelper.GetOrAddComponent<AnyTextMeshController>(go);
		t.Setup();
		return t;
	}

	public string Text {
		get { return getText(); }
		set { setText(value); }
	}

	/// <summary>
	/// Order matters: if several of these components are present, the last one found
	/// (ShadowTextController) wins.
	/// </summary>
	protected virtual void Setup() {
		GameObject go = gameObject;

		{
			var tm = go.GetComponent<tk2dTextMesh>();
			if (tm != null) {
				setText = (text) => { tm.text = text; };
				getText = () => { return tm.text; };
			}
		}
		{
			var tm = go.GetComponent<TextMeshController>();
			if (tm != null) {
				setText = (text) => { tm.Text = text; };
				getText = () => { return tm.Text; };
			}
		}
		{
			var tm = go.GetComponent<OutlineTextController>();
			if (tm != null) {
				setText = (text) => { tm.Text = text; };
				getText = () => { return tm.Text; };
			}
		}

		{
			var tm = go.GetComponent<ShadowTextController>();
			if (tm != null) {
				setText = (text) => { tm.Text = text; };
				getText = () => { return tm.Text; };
			}
		}
	
		// Only getText is checked because both delegates are always assigned together. With no
		// text component, writes are ignored and reads return an empty string.
		if (getText == null) { // 見つからなかった場合はからの値にしておく 
			setText = (text) => {  };
			getText = () => { return string.Empty; };
		}
	}
}
