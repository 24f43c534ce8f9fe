/*
 * Fills a normal quest banner from a block model: it parents the banner under the content, sets
 * the name and bonus text, loads the sector's first icon, and shows a new or clear chip by block
 * type. TriggerSelect hands the block id to the callback that Set stored.
 */
using UnityEngine;
using System;
using System.Linq;

namespace QuestSelect
{
	public class QuestNormalBannerController : MonoBehaviour {
		[SerializeField]
		ShadowTextController nameLabel;
		[SerializeField]
		TextMesh bonus;
		[SerializeField]
		GameObject newObj;
		[SerializeField]
		GameObject clearObj;
		[SerializeField]
		GameObject bannerObj;
		[SerializeField]
		tk2dSprite iconSprite;
		
		QuestList.BlockModel model; 
		Action<int> whenSelect;

		public void Set(GameObject content, QuestList.BlockModel _model,int offset, Action<int> _whenSelect)
		{
			this.transform.parent = content.transform;
			// The offset is negated, so an offset of 120 puts the banner 120 units below the
			// content origin.
			this.transform.localPosition = new Vector3(0, -offset, 0);
			this.model = _model;
			this.nameLabel.Text = model.name;
			if (this.model.bonus == null) {
				this.bonus.text = string.Empty;
			} else {
				this.bonus.text = this.model.bonus.bonusText + "     " + this.model.bonus.remainText;
			}
			
			// キャラのIconIdを取得
			var iconId = SingletonMonoBehaviour<MasterManager>.Instance.QuestSectorMasters[this.model.sectorId].ElementAt(0).iconId;
			// クエスト用キャラのスプライトを生成
			var sprite = BundleSpriteSwitcher.AddComponentTo(this.iconSprite);
			// The icon id comes from the sector's first master entry, so an empty entry list makes
			// ElementAt throw.
			sprite.SwitchForSingleSprite(ResourceHelper.GetQuestIconName(iconId), null);
			GameObjectHelper.SetSortingOrderRecursively(this.iconSprite.gameObject, 13);
			// Type 1 and any unknown value fall through to default and show no chip.
			switch (this.model.type) {
			// new
			case 0:
				this.newObj.SetActive(true);
				this.clearObj.SetActive(false);
				break;
			// clear 
			case 2:
				this.newObj.SetActive(false);
				this.clearObj.SetActive(true);
				break;
			// Sectorを全てクリアしていない場合, クリックイベントがst.onSelectに飛ばないようにしている.
			case 3:
				this.newObj.SetActive(false);
				this.clearObj.SetActive(false);
				GameObjectHelper.GetComponent<BoxCollider>(this.bannerObj).enabled = false;
				break;
			default:
				this.newObj.SetActive(false);
				this.clearObj.SetActive(false);
				break;
			}
			
			this.whenSelect = _whenSelect;
		}
		
		public void TriggerSelect()
		{
			whenSelect(this.model.id);
		}
		
	}
}
