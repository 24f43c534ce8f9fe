/*
 * Only when the debug manager reports debug mode, replaces this object's text with the player's
 * uid prefixed by id:; otherwise the text is left as authored.
 */
using UnityEngine;

public class PlayerIdLabel : MonoBehaviour {
			void Start () {
						if (SingletonMonoBehaviour<DebugManager>.Instance.IsDebug) {
									TextMeshController text = GameObjectHelper.GetComponent<TextMeshController>(this.gameObject);
									text.Text = "id:" + SingletonMonoBehaviour<GameRuleManager>.Instance.Uid;
						}
			}
}
