/*
 * Displays one floor's first-clear reward. Setup fills the floor label, count, item name and an
 * item icon from a master record, or hides the texts when the record is null. PlayFocusAnim then
 * raises the icon and name background, spawns two effects under the effect anchor, shows the item
 * count and plays the attached Animation. DestroyEffect removes those effects. Both of these use
 * the icon, the Animation and the effect list that Setup creates only for a non-null record.
 */
using System.Collections.Generic;
using UnityEngine;

namespace QuestResult
{
    public class FloorRewardItemController : MonoBehaviour
    {
        [SerializeField] private GameObject iconAnchor;
        [SerializeField] private GameObject nameBgObj;
        [SerializeField] private TextMeshController floorText;
        [SerializeField] private TextMeshController countText;
        [SerializeField] private TextMeshController nameText;

        [SerializeField] private GameObject effectAnchor;

        private Animation animation;
        private CommonIconController commonIcon;

        private List<GameObject> effectList;

        public int RewardFloor { get; set; }

        public int RewardItemId { get; set; }

        /// <summary>
        /// A null record sets both values to 0 and counts as empty. A record whose floor and item
        /// id are both 0 also counts as empty but still gets an icon.
        /// </summary>
        public bool IsEmpty { get { return RewardFloor == 0 && RewardItemId == 0; } }

        public void Setup(TechquestFirstRewardMasterModel firstRewardModel)
        {
            RewardItemId = firstRewardModel == null ? 0 : firstRewardModel.itemId;
            RewardFloor = firstRewardModel == null ? 0 : firstRewardModel.floor;

            floorText.gameObject.SetActive(!IsEmpty);
            countText.gameObject.SetActive(!IsEmpty);
            nameText.gameObject.SetActive(!IsEmpty);
            nameBgObj.SetActive(!IsEmpty);

            if (firstRewardModel == null)
                return;

            effectList = new List<GameObject>();

            animation = gameObject.GetComponent<Animation>();

            commonIcon = UIFactory.CreateCommonIcon();
            RewardItemId = firstRewardModel.itemId;
            RewardFloor = firstRewardModel.floor;
            commonIcon.Setup(RewardItemId, firstRewardModel.itemCnt, iconAnchor.transform);

            ItemMasterModel iMaster = SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(RewardItemId);

            commonIcon.gameObject.transform.localPosition = Vector3.up * 10;
            // The count stays hidden until PlayFocusAnim turns it on.
            commonIcon.IsShowCount(false);
            commonIcon.SetLayer(3, "Menu");

            // Floor 3 with 5 items reads "B3F" and "×5".
            floorText.Text = string.Format("B{0}F", RewardFloor);
            countText.Text = string.Format("×{0}", firstRewardModel.itemCnt);
            nameText.Text = iMaster.Name;
        }

        public void PlayFocusAnim()
        {
            // This raises the icon's SetLayer value from 3 to 4 and sets the name background to
            // sorting order 4, the same order FireEffect gives each effect.
            commonIcon.SetLayer(4, "Menu");
            GameObjectHelper.SetSortingOrderRecursively(nameBgObj, 4);

            GameObject iconEffect = FireEffect("Effects/screen_effect_font_tech_result_01", effectAnchor.transform, Vector3.up * 200);
            GameObject kiraEffect = FireEffect("Effects/effect_result_tech_line_01", effectAnchor.transform, Vector3.zero);
            kiraEffect.transform.localScale = new Vector3(1.5f, 1.5f, 1f);

            commonIcon.IsShowCount(true);

            animation.Play();
        }

        private GameObject FireEffect(string effectPath, Transform anchor, Vector3 position)
        {
            GameObject effectPrefab = GameObjectHelper.GetPrefab(effectPath);
            GameObject effectObj = GameObjectHelper.Instantiate(effectPrefab);

            effectObj.transform.parent = anchor;
            effectObj.transform.localPosition = position;
            effectObj.SetSortingOrderRecursively(4);

            // Each effect is recorded so that DestroyEffect can remove every effect spawned by
            // PlayFocusAnim.
            effectList.Add(effectObj);

            return effectObj;
        }

        public void DestroyEffect()
        {
            // Destroy removes each object at the end of the frame; the list itself is left
            // unchanged.
            for (int i = effectList.Count - 1; i >= 0; i--)
            {
                Destroy(effectList[i]);
            }
        }
    }
}
