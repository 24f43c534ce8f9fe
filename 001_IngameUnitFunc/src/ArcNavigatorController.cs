/*
 * Shows a navigator name and message taken from the text master by id. In Awake it stretches the
 * white background by the screen's extra height, once.
 */
using UnityEngine;

public class ArcNavigatorController : MonoBehaviour {
	[SerializeField] TextMesh NavigatorName;						//!< オブジェクトの名前		(アーチカテゴリの次)
	[SerializeField] TextMesh NavigatorMessage;						//!< オブジェクトのションメッセージ
	[SerializeField] tk2dSlicedSprite BackGround;					//!< 白の背景						

	void Awake() {
		float increasedHeight = SingletonMonoBehaviour<ScreenManager>.Instance.IncreasedHeight;
		var s = BackGround.dimensions;
		// Only the height grows, by ScreenManager's IncreasedHeight, so the background covers
		// taller screens.
		s.y += increasedHeight;
		BackGround.dimensions = s;
	}
	
	public void SetNavigatorName(int naviName) {
		NavigatorName.text = SingletonMonoBehaviour<MasterManager>.Instance.GetTextMaster(naviName);
	}
	public void SetNavigatorMessage(int naviMessage) {
		NavigatorMessage.text = SingletonMonoBehaviour<MasterManager>.Instance.GetTextMaster(naviMessage);
	}

}
