/*
 * Drives a strip of item slots: SetItem fills slots in order from the given items and hides the
 * unused ones, and the Action methods play the strip's and a slot's animations.
 */
using UnityEngine;

public class MapUseItemBannerController : MonoBehaviour {
			[SerializeField]GameObject[] ItemObjects;

			public void SetItem(ItemMasterModel[] items) {
						// items.Length must not exceed ItemObjects.Length, and each filled slot
						// shows a count of 1.
						for (int i=0; i<items.Length; i++) {
									ItemObjects[i].GetComponentInChildren<CommonIconController>().Setup(items[i].id, 1, null);
						}
						for (int i=items.Length; i<ItemObjects.Length; i++) {
									ItemObjects[i].SetActive(false);
						}
			}

			public void ActionScaleOut() {
						this.GetComponent<Animation>().Play("MapUseItemBannerScaleOut");
			}

			public void ActionSlideIn() {
						this.GetComponent<Animation>().Play("MapUseItemBannerSlideIn");
			}

			public void ActionItem(int index) {
						ItemObjects[index].GetComponent<Animation>().Play();
			}
}
