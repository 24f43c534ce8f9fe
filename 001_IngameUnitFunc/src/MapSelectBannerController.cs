/*
 * Fills one map banner from a PlayerMapModel and routes taps back to the caller. Setup must run
 * first: it stores the model and the two callbacks that the parameterless trigger methods later
 * pass that model to, and it lays out the name, rank, level, icon and the copy and reincarnation
 * markers.
 */
using UnityEngine;

public class MapSelectBannerController : MonoBehaviour {
			[SerializeField]GameObject mapNameObj;
			TextMesh mapNameLabel;
			[SerializeField]tk2dTextMesh mapRankLabel;
			[SerializeField]tk2dTextMesh mapLevelLabel;
			[SerializeField]tk2dSprite mapIconSprite;
			[SerializeField]GameObject mapIconFrameObj;
			[SerializeField]GameObject copyIconObj;
			[SerializeField]GameObject selectButton;
			[SerializeField]GameObject reincarnateIcon;

			System.Action<PlayerMapModel> whenBanner;
			System.Action<PlayerMapModel> whenButton;
			PlayerMapModel playerMap;
			public void Setup(PlayerMapModel map, System.Action<PlayerMapModel> _whenBanner, System.Action<PlayerMapModel> _whenButton = null) {
						whenBanner = _whenBanner;
						whenButton = _whenButton;

						playerMap = map;

						// A null map still stores the callbacks but leaves every label and marker
						// as it was.
						if (map != null) {
									GameObjectHelper.GetComponent(mapNameObj, out mapNameLabel);
									mapNameLabel.text = map.map.mapName;
									mapRankLabel.text = map.map.mapRank.ToString();
									// Shown as current over maximum, so level 3 of 10 reads 3/10.
									mapLevelLabel.text = map.map.mapLevel.ToString() + "/" + map.map.mapLevelMax.ToString();

									BundleSpriteSwitcher iconSwitcher = BundleSpriteSwitcher.AddComponentTo(mapIconSprite);
									iconSwitcher.SwitchForSingleSprite(ResourceHelper.GetQuestIconName(map.map.iconId));

									if (map.map.originalId != 0) {
												copyIconObj.SetActive(true);
									} else {
												copyIconObj.SetActive(false);
									}

									// With no button callback the select button is hidden, and
									// nothing here switches it back on.
									if (whenButton == null) {
												selectButton.SetActive(false);
									}

									if (map.map.reincarnate > 0) {
												mapIconFrameObj.SetActive(true);
												reincarnateIcon.SetActive(true);

												TransformHelper.SetLocalPositionX(mapNameObj.transform, 
												                                  mapNameObj.transform.localPosition.x + 30);
									} else {
												reincarnateIcon.SetActive(false);
												mapIconFrameObj.SetActive(false);
									}
						}
			}

			void TriggerBanner() {
						whenBanner(playerMap);
			}

			void TriggerButton() {
						// With no button callback, a button tap acts like a banner tap.
						if (whenButton != null) {
									whenButton(playerMap);
						} else {
									whenBanner(playerMap);
						}
			}
}
