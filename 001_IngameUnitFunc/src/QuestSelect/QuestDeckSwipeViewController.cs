/*
 * Marks the selected deck page by moving an icon onto the point child named after the page number
 * and printing "page/max". Awake sets NowPage to -1, so the first SetPage snaps the icon into
 * place; later moves to a neighbour page are tweened over 0.3 seconds.
 */
using UnityEngine;

namespace QuestSelect
{
	public class QuestDeckSwipeViewController : MonoBehaviour
	{	
		[SerializeField]
		public int maxPage { get; set; }
		private Transform icon;
		private Transform points;
		private TextMesh pageText;

		public int NowPage;
	
		void Awake()
		{
			this.icon = this.transform.FindChild("icon");
			this.points = this.transform.FindChild("Points");
			this.pageText = this.transform.FindChild("page").GetComponent<TextMesh>();
			this.NowPage = -1;
			this.maxPage = Constants.DECK_NUM_MAX;
		}
		
		public void SetPage( int page )
		{
			var margin = Mathf.Abs(this.NowPage - page);
			// Wrapping between the two ends counts as a neighbour step: with maxPage 5, going from
			// page 5 to page 1 gives margin 4, which equals maxPage - 1.
			var inRange = margin == 1 || margin == this.maxPage - 1;
			if (MathHelper.IsInRange(this.NowPage, 1, this.maxPage) && inRange) {
				iTween.MoveTo(this.icon.gameObject, iTween.Hash("position",  this.points.FindChild(page.ToString()).position, "time", 0.3f, "oncomplete", "Complete", "oncompletetarget", gameObject, "easeType", "linear"));
			} else if (MathHelper.IsInRange(page, 1, this.maxPage)) {
				// 初回アニメーションを実行しない
				this.icon.localPosition = this.points.FindChild(page.ToString()).localPosition;
			}
			this.NowPage = page;
			this.pageText.text = this.NowPage + "/" + this.maxPage;
		}
	}
}
