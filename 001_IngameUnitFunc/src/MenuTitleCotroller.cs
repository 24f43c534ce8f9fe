/*
 * Shows a menu header sprite over a background that can be nudged sideways and widened, and swaps
 * the title by sliding the header out and back in.
 */
using UnityEngine;

public class MenuTitleCotroller : MonoBehaviour {
			[SerializeField]GameObject titleObj;
			tk2dSprite titleSprite;
			[SerializeField]GameObject bgObj;
			Vector3 bgPosOrig;
			tk2dSlicedSprite bgSprite;

			UISlideController slideController;

			public float BgOffset {
						set {
									// The offset is measured from the position recorded in Awake,
									// so setting it again replaces the old offset rather than
									// adding to it.
									bgObj.transform.localPosition = bgPosOrig + new Vector3(value, 0f, 0f);
						}
			}

			System.Action OnBack { get; set;}

			void Awake() {
						titleSprite = GameObjectHelper.GetComponent<tk2dSprite>(titleObj);
						bgSprite = GameObjectHelper.GetComponent<tk2dSlicedSprite>(bgObj);
						bgPosOrig = bgObj.transform.localPosition;
						slideController = GameObjectHelper.GetComponent<UISlideController>(this.gameObject);
			}

			public void Setup(string title, System.Action onBack, float bgOffset = 0f) {
						titleSprite.SetSprite(title);
						OnBack = onBack;
						BgOffset = bgOffset;
			}

			public void SetupBgSize(int bgSize) {
						Vector2 dimensions = bgSprite.dimensions;
						// The width grows by bgSize on each call.
						dimensions.x += bgSize;
						bgSprite.dimensions = dimensions;
			}

			void TriggerBack() {
						Util.Invoke(OnBack);
			}

			public void HeaderChange(string title, Vector3 toPos) {
						// The title changes only after the cut-out finishes, and then the header
						// cuts back in at the same position.
						slideController.StartCutout(toPos, Constants.MenuOutDuration, delegate {
									titleSprite.SetSprite(title);
									slideController.StartCutin(toPos, Constants.MenuInDuration);
						});
			}
}
