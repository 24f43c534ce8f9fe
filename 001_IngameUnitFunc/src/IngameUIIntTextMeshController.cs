using UnityEngine;

/// <summary>
/// A HUD counter (coins, items, units, score): an int shown on the text mesh of its GameObject,
/// with thousands separators.
/// </summary>
public class IngameUIIntTextMeshController : AnyIntTextMeshController {
	public static IngameUIIntTextMeshController AddComponentTo(GameObject go) {
		var t = GameObjectHelper.GetOrAddComponent<IngameUIIntTextMeshController>(go);
		t.isCommalize = true;
		t.Setup();
		return t;
	}
}
