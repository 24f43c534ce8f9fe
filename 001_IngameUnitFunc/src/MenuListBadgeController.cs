/*
 * Attaches a bonus badge under a menu item, choosing its title sprite by bonus type and showing
 * the time left as formatted by DateTimeFormatHelper.
 */
using UnityEngine;

public class MenuListBadgeController : MonoBehaviour {
			[SerializeField]tk2dSprite titleLabel;
			[SerializeField]TextMesh timeRemain;
			[SerializeField]GameObject timeRemainObj;

			string BonusIdToImage(int bonusType) {
						switch(bonusType) {
						// Type 1 gets one sprite name and types 2 to 4 share another; any other
						// type yields an empty name.
						case 1:
									return "unit_root_01";
						case 2:
						case 3:
						case 4:
									return "unit_root_02";
						}
						return string.Empty;
			}

			public void Set(GameObject content, BonusEventMasterModel bonusModel) {
						this.transform.parent = content.transform;
						this.transform.localPosition = Vector3.zero;
						this.transform.localScale = Vector3.one;

						string img = BonusIdToImage(bonusModel.bonusType);
						titleLabel.SetSprite(img);

						// Weekly bonuses count down to the next border time, others count down to
						// endAt, and with no endAt the time display is hidden.
						if (bonusModel.week > 0) {
									System.TimeSpan timeSpan = SingletonMonoBehaviour<DateTimeManager>.Instance.NextBorderTime - SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst;
									timeRemain.text = DateTimeFormatHelper.ToAutoDHM(timeSpan);
						} else {
									if (bonusModel.endAt == null) {
												timeRemainObj.SetActive(false);
									} else {
												System.TimeSpan timeSpan = bonusModel.endAt.GetValueOrDefault() - SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst;
												timeRemain.text = DateTimeFormatHelper.ToAutoDHM(timeSpan);
									}
						}
			}
}
