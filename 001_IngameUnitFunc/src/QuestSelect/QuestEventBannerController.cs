/*
 * Fills an event quest banner and cycles its extra info panels. Set places the banner, loads the
 * sector's icon and picks the new or clear chip by block type. It also adds a two-transform group
 * to blinkTargets for the play-count panel and for the event span panel, when each applies. With
 * more than one group, Routine_TextsBlink swaps between them every 3 seconds by shrinking the
 * current group's first transform and growing the next group's second one. OnEnable restarts that
 * loop after re-enabling.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace QuestSelect
{
	public class QuestEventBannerController : MonoBehaviour {

		/// <summary>
		/// Indexes into each blink group: element 0 is the one that shrinks out, and element 1 is
		/// the one that grows in.
		/// </summary>
		const int scaleOutAnchor = 0;
		const int scaleInAnchor = 1;

		[SerializeField]
		ShadowTextController nameLabel;
		[SerializeField]
		ShadowTextController spanLabel;
		[SerializeField]
		ShadowTextController spanUnitLabel;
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
		[SerializeField]
		ShadowTextController playCountLabel;
		[SerializeField]
		GameObject playCountBadgeObj;
		[SerializeField]
		GameObject[] eventSpanParent;
		// gameObject配列は2つ前提になっている.
		// 0=Scale0, 1=Scale2
		[SerializeField]
		GameObject[] playCountParent;
		/// <summary>
		/// Each inner list holds the transforms of one two-object parent array, and the first group
		/// added is the one shown first.
		/// </summary>
		List<List<Transform>> blinkTargets;
		int nowBlinkTarget;
		QuestList.BlockModel model;
		Action<int> whenSelect;

		void Awake ()
		{
			this.blinkTargets = new List<List<Transform>>();
		}

		void OnEnable()
		{
			// Unity stops coroutines when the object is disabled, so the blink loop is restarted
			// here; with one group or none there is nothing to alternate.
			if (this.blinkTargets != null && this.blinkTargets.Count > 1) {
				StartCoroutine(Routine_TextsBlink());
			}
		}

		public void Set(GameObject content, QuestList.BlockModel _model,int offset, Action<int> _whenSelect)
		{
			this.transform.parent = content.transform;
			this.transform.localPosition = new Vector3(0, -offset, 0);
			this.model = _model;
			this.nameLabel.Text = model.name;

			// キャラのIconIdを取得
			var iconId = SingletonMonoBehaviour<MasterManager>.Instance.QuestSectorMasters[this.model.sectorId].ElementAt(0).iconId;
			// クエスト用キャラのスプライトを生成
			var sprite = BundleSpriteSwitcher.AddComponentTo(this.iconSprite);
			sprite.SwitchForSingleSprite(ResourceHelper.GetQuestIconName(iconId), null);
			GameObjectHelper.SetSortingOrderRecursively(this.iconSprite.gameObject, 13);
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
				// Only this case touches the collider, so types other than 3 leave it as it was
				// set in the prefab.
				GameObjectHelper.GetComponent<BoxCollider>(this.bannerObj).enabled = false;
				break;
			default:
				this.newObj.SetActive(false);
				this.clearObj.SetActive(false);
				break;
			}

			// プレイ可能回数を表示するか.
			if (this.model.blockBase.isPlayLimit) {
				this.blinkTargets.Add(this.playCountParent.Map(obj => obj.transform));
				this.playCountBadgeObj.SetActive(true);
				this.playCountParent[0].SetActive(true);
				this.playCountLabel.Text =
					this.model.blockBase.getCountRemain.ToString();
			} else {
				this.playCountParent[0].SetActive(false);
				this.playCountBadgeObj.SetActive(false);
			}
			

			var affinityTexts = this.model.blockBase.remainTexts;
			if (affinityTexts != null ) {
				// remainTexts must hold at least two entries. The bonus text is only written in
				// this branch and otherwise keeps its prefab value.
				this.spanLabel.Text = affinityTexts[0];
				this.spanUnitLabel.Text = affinityTexts[1];
				// affinityBonus
				if (this.model.bonus == null) {
					this.bonus.text = string.Empty;
				} else {
					this.bonus.text = this.model.bonus.bonusText + "     " + this.model.bonus.remainText;
				}
				// btn scaleで表示.
				this.blinkTargets.Add(this.eventSpanParent.Map(obj => obj.transform));
				this.eventSpanParent[0].SetActive(true);
			} else {
				this.eventSpanParent[0].SetActive(false);
			}

			// Every group's first transform is collapsed and then only the first group's is opened
			// again, so exactly one panel is visible before blinking starts.
			if (this.blinkTargets.Count > 0 ) {
				// 全てのscaleを初期化
				this.blinkTargets.ForEach(c => 
					TransformHelper.SetLocalScaleY(c[0].transform, 0f));
				// 初回表示用
				TransformHelper.SetLocalScaleY((this.blinkTargets[0][0].transform), 1);
				this.nowBlinkTarget = 0;
				if (this.blinkTargets.Count > 1) {
					StartCoroutine(Routine_TextsBlink());
				}
			}

			this.whenSelect = _whenSelect;
		}
		
		public void TriggerSelect()
		{
			whenSelect(this.model.id);
		}

		IEnumerator Routine_TextsBlink()
		{
			while (true) {
				yield return new WaitForSeconds(3.0f); 
				var nextBlinkTarget = 
					MathHelper.RotationInRange(this.nowBlinkTarget + 1, 0, this.blinkTargets.Count - 1);
				// Prepares the next group: its incoming transform starts collapsed and its
				// outgoing one starts full, ready to shrink on the following swap.
				TransformHelper.SetLocalScaleY(this.blinkTargets[nextBlinkTarget][scaleInAnchor], 0f);
				TransformHelper.SetLocalScaleY(this.blinkTargets[nextBlinkTarget][scaleOutAnchor], 1f);
				float totalTime=0f;
				float maxTime=0.4f;
				while (totalTime < maxTime) {
					totalTime += Time.deltaTime;
					// Over 0.4 seconds the ratio runs from 0 to 1. After 0.2 seconds it is 0.5, so
					// both transforms sit at half height.
					var ratio = Mathf.Min(1f, totalTime/maxTime);
					TransformHelper.SetLocalScaleY(this.blinkTargets[this.nowBlinkTarget][scaleOutAnchor], 1f - ratio);
					TransformHelper.SetLocalScaleY(this.blinkTargets[nextBlinkTarget][scaleInAnchor], ratio);
					yield return null;
				}
				this.nowBlinkTarget = nextBlinkTarget;
			}
		}
	}
}
