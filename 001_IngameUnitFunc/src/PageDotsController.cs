/*
 * Lays out a centered row of page dots from one template dot and marks the current page with the
 * active sprite. Setup rebuilds the row, reusing the template as dot 0 and cloning the rest.
 * Setting Index afterwards calls OnChanged, which by default swaps the old and new dots' sprites.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PageDotsController : MonoBehaviour {
			#region prop

			public int Count {
						get {
									return count;
						}
						set {
									count = value;
						}
			}

			public int Index {
						get {
								return index; 
						}
						set	{
						// OnChanged runs before index is stored, so the handler still sees the old
						// page in index; setting the same value does nothing.
						if (index != value) {
									Util.Invoke(OnChanged, value);
						}
						index = value;
						}
			}

			public Action<int> OnChanged {
						get;
						set;
			}

			#endregion

			[SerializeField]
			GameObject dotObj;
			[SerializeField]
			int count;
			int index;
			[SerializeField]
			bool setupOnAwake = true;
			[SerializeField]
			string activeImg = "common_icon_09_02", nonActiveImg = "common_icon_09_01";
			[SerializeField]
			float stride = 16f;

			List<GameObject> dotObjs = new List<GameObject>();
			List<tk2dBaseSprite> dotSprites = new List<tk2dBaseSprite> ();

			void Awake() {
				// An OnChanged assigned before Awake is kept, and the default handler needs Setup
				// to have built the sprites first.
				if (OnChanged == null) {
						OnChanged =
								(int pos) => {
												SetupSprite(dotSprites[index], false);
												SetupSprite(dotSprites[pos], true);
						};
				}
				if (setupOnAwake)
						Setup(count, index);
			}

			public void Setup(int _count, int _index) {
						count = _count;
						index = _index;

						int destroyCount = dotObjs.Count;
						// Destroys every clone but leaves dotObjs[0], which is always the template
						// dot.
						while (1 < dotObjs.Count) {
									int last = dotObjs.Count - 1;
									UnityEngine.Object.Destroy(dotObjs[last]);
									dotObjs.RemoveAt(last);
						}
						dotObjs.Clear();
						dotSprites.Clear();

						// A count of zero hides the template and leaves both lists empty.
						if (count == 0) {
									dotObj.SetActive(false);
						} else {
									dotObj.SetActive(true);
									dotObjs.Add(dotObj);
									tk2dBaseSprite sprite = dotObj.GetComponent<tk2dBaseSprite>();
									dotSprites.Add(sprite);
									SetupPosition(dotObj, 0);
									SetupSprite(sprite, index == 0);

									for (int i=1; i<count; i++) {
												GameObject clone = CloneDot();
												clone.name = dotObj.name + i;
												dotObjs.Add(clone);
												sprite = clone.GetComponent<tk2dBaseSprite>();
												dotSprites.Add(sprite);
												SetupPosition(clone, i);
												SetupSprite(sprite, index == i);
									}
						}
			}

			void SetupPosition(GameObject obj, int _index) {
						// Centers the row on x = 0: with 3 dots and a stride of 16, the width is
						// 32 and the dots sit at -16, 0 and 16.
						float width = (count-1) * stride;
						TransformHelper.SetLocalPositionX(obj.transform, -width/2f + stride * _index);
			}

			void SetupSprite(tk2dBaseSprite sprite, bool bActive) {
						if (sprite == null) return;
						string img = !bActive ? nonActiveImg : activeImg;
						if (string.IsNullOrEmpty(img)) return;
						sprite.SetSprite(img);
			}

			GameObject CloneDot() {
						GameObject clone = GameObjectHelper.Clone(dotObj);
						clone.transform.parent = this.gameObject.transform;
						clone.transform.localPosition = dotObj.transform.localPosition;
						return clone;
			}
}
