/*
 * Shows an integer through the text binding of AnyTextMeshController. The value is cached, and the
 * text is rebuilt each time it is assigned.
 */
using UnityEngine;

public class AnyIntTextMeshController : AnyTextMeshController {
	public bool isCommalize;
	private int value; // 設定時にキャッシュしておく

	/// <summary>
	/// Setup runs again on every call, so the text binding follows whatever text components the
	/// object has now.
	/// </summary>
	public static AnyIntTextMeshController GetOrAddComponent(GameObject go) {
		var t = GameObjectHelper.GetOrAddComponent<AnyIntTextMeshController>(go);
		t.Setup();
		return t;
	}

	protected override void Setup() {
		base.Setup();
	}

	public int Value {
		get { return value; }
		set { 
			this.value = value;
			// isCommalize is read only when Value is assigned, so toggling it later leaves the
			// shown text as it was until the next assignment. Without commas, "F0" gives plain
			// digits, e.g. 1234 becomes "1234".
			Text = isCommalize ? 
				StringHelper.Commalize(value) : 
				value.ToString("F0");
		}
	}
}
