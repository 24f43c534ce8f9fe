/*
 * Runs one menu list entry: a label, curtain layers, an optional count and badge, and a tap that
 * plays the entry's animation before calling back. Set or SetupButtonOnly must run before taps
 * matter, since they store the callback, cache the Animation and subscribe TriggerAction to the
 * touch controller. TriggerAction then starts Routine_SelectAnimation, which calls whenSelect once
 * the animation stops.
 */
using UnityEngine;
using System.Collections;

public class MenuListItemController : MonoBehaviour {
			[SerializeField]
			tk2dSprite itemLabel;
			[SerializeField]
			GameObject textLabelObj;
			[SerializeField]
			GameObject[] curtains_left;
			[SerializeField]
			GameObject[] curtains_right;
			[SerializeField]
			GameObject countObj;
			UICountJumpController countJump;
			[SerializeField]
			GameObject badgeObj;
			[SerializeField]
			UITouchController uiTouchController;

			public bool IsOpen {
						get {
									// Open means the first left curtain is hidden, and ResetEffect
									// shows it again to close the entry.
									return !(curtains_left[0].activeSelf);
						}
			}

			public int Index {get; private set;}

			Animation menuAnimation;

			System.Action whenSelect;
			bool actionEnable;
			bool isSelecting;

			void Awake() {
						if (countObj != null) {
									countJump = countObj.GetComponentInChildren<UICountJumpController>();
						}
						if (uiTouchController == null) {
									uiTouchController = GameObjectHelper.GetComponentWithAssert<UITouchController>(this.gameObject);
						}
			}

			void OnDisable() {
						// Clears the in-progress flag so the entry takes taps again after being
						// re-enabled, even if the select animation never finished.
						isSelecting = false;
			}

			public void Set(GameObject content, int _index, int startPos,
			                string spriteColectionName, string labelName,
			                System.Action _whenSelect) {
						this.transform.parent = content.transform;
						// Entries stack downward, and startPos is the distance below the content
						// origin.
						this.transform.localPosition = Vector3.down * startPos;
						Index = _index;
						IngameHelper.SetLayerParams2(this.gameObject, this.gameObject.layer, "Menu", Index);
						ResetEffect(true);
						// A sprite label needs both a collection name and a sprite name; otherwise
						// the sprite label is hidden and the text label is left as it was.
						if (spriteColectionName != string.Empty && labelName != string.Empty) {
									tk2dSpriteCollectionData sprites = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(spriteColectionName);
									itemLabel.SetSprite(sprites, labelName);

									this.itemLabel.gameObject.SetActive(true);
									this.textLabelObj.SetActive(false);
						} else {
									this.itemLabel.gameObject.SetActive(false);
						}

						actionEnable = true;
						menuAnimation = GetComponent<Animation>();
						whenSelect = _whenSelect;
						uiTouchController.onClick += TriggerAction;
			}

			public void SetTextLabel(GameObject content, int _index, int startPos,
			                         string label,
			                         System.Action _whenSelect) {
						this.Set(content, _index, startPos, 
						         string.Empty, string.Empty, 
						         _whenSelect);
						this.textLabelObj.SetActive(true);

						TextMeshController textMesh = this.textLabelObj.GetComponent<TextMeshController>();
						OutlineTextController outlineText = this.textLabelObj.GetComponent<OutlineTextController>();

						textMesh.Text = label;

						// Long labels shrink by 2 size units per character past 8, so 11
						// characters lose 6; the outline copy then takes the same text and size.
						if (label.Length >= 8) {
									textMesh.Size -= (label.Length - 8) * 2;
						}

						outlineText.Text = textMesh.Text;
						outlineText.Size = textMesh.Size;
			}

			public void SetupButtonOnly(System.Action _whenSelect) {
						ResetEffect(true);

						actionEnable = true;
						menuAnimation = GetComponent<Animation>();
						whenSelect = _whenSelect;
						uiTouchController.onClick += TriggerAction;
			}

			public void ShowCount(int count) {
						countJump.Setup(count);
			}
			public void ShowText(string text) {
						countJump.Setup(text);
			}

		    public void TriggerAction()
		    {
						// Taps are ignored while actions are off or a selection animation is
						// running.
						if (!actionEnable || isSelecting) { return; }
						isSelecting = true;
						StartCoroutine(Routine_SelectAnimation());
		    }

			public void ResetEffect(bool isInit = false) {
						if (!IsOpen && !isInit) { return; }

						// Index 0 is the closed curtain pair and every later pair is turned off;
						// curtains_right must have at least as many entries as curtains_left.
						for (int i=0; i<curtains_left.Length; i++) {
									if (i != 0) {
												curtains_left[i].SetActive(false);
												curtains_right[i].SetActive(false);
									} else {
												curtains_left[i].SetActive(true);
												curtains_right[i].SetActive(true);
									}
						}
			}

			public void SetActionActive(bool value) {
						actionEnable = value;
						// This also turns the touch item itself on or off, not just the tap guard.
						this.uiTouchController.uiItem.enabled = value;
			}

			IEnumerator Routine_SelectAnimation() {
			    	menuAnimation.Play();
			    	while (menuAnimation.isPlaying) {
			        	yield return null;
			    	}
						// The flag drops before whenSelect runs, so the callback may start another
						// selection.
						isSelecting = false;
						if (whenSelect != null) {
									whenSelect();
						}
			}

			public void SetBadge(BonusEventMasterModel bonusModel) {
						UIFactory.CreateMenuListBadge(badgeObj, bonusModel);
						IngameHelper.SetLayerParams2(badgeObj, 
						                             this.gameObject.layer, 
						                             "Menu", 
						                             Index);
			}
}
