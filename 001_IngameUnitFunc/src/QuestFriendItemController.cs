/*
 * Fills one friend row: names the object after the friend id, parents it under the content at a
 * vertical offset, and shows level, name and a friend or other status.
 */
using UnityEngine;

public class QuestFriendItemController : MonoBehaviour {
	[SerializeField]
	tk2dTextMesh level;
	[SerializeField]
	tk2dTextMesh name;
	[SerializeField]
	tk2dTextMesh state;
	[SerializeField]
	UITouchController Touch;
	
	public void Set(GameObject view, GameObject content, QuestList.FriendModel data,int offset)
	{
		this.gameObject.name = data.id.ToString();
		this.transform.parent = content.transform;
		this.transform.localPosition = new Vector3(0, offset, 0);

		this.Touch.targetObj = view;
		this.level.text = "LV" + data.level;
		this.name.text = data.name;
		this.state.text = !data.friend ? "other" : "friend";
	}
}
