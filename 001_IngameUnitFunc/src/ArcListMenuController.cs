/*
 * Lays out an arc-shaped menu. Five item prefabs are created on first request, and each one is
 * given SeeNavigation to turn a 0 to 1 arc parameter into a world position. Every frame, Update
 * moves every item to ListPosition, and each item maps that value into its own start to end slice
 * of the arc.
 */
using UnityEngine;


/**
 * 弧状のマネジメントメニューのコントローラ
 */
public class ArcListMenuController : MonoBehaviour {
	[SerializeField] GameObject Content;				//!< リストのルートオブジェクト
	[SerializeField] GameObject ArcListMenuItem;		//!< リストの要素のプレハブ
	[SerializeField] Transform[] NavigationPoints;		//!< 3次のベジェ曲線から弧状の座標を生成するためのハンドル座標

	ArcListMenuItemController[] ListItems;				//!< Managementを選択した時に現れるItem

	public float ListPosition = 0;						//!< 弧状のポジション.

	/// <summary>
	/// Nothing moves until GetListMenuItems has built the items. After that, changing ListPosition
	/// moves them on the next frame.
	/// </summary>
	void Update() {
		if (ListItems != null) {
			foreach (var item in ListItems) {
				item.UpdatePosition(ListPosition);
			}
		}
	}

	/**
	 * 弧状の座標のポイントを取得
	 * @args t 弧状の座標(0.0から1.0の値)
	 * @return Vector3 弧状の座標のポイント
	 */
	Vector3 SeeNavigation(float t) {
		Transform[] p = NavigationPoints;
		// Quadratic Bezier through the first three navigation points. t 0 gives p[0], t 1 gives
		// p[2], and t 0.5 gives 0.25·p0 + 0.5·p1 + 0.25·p2. Needs at least three points.
		return p[0].position * (1 - t) * (1 - t) + p[1].position * (1 - t) * t * 2 + p[2].position * t * t;
	}

	/**
	 * リストに表示させる要素を作成する
	 * @args n 要素の数
	 * @return ArcListMenuItemController[] リストの要素のコントローラのアレイ
	 */
	public ArcListMenuItemController[] GetListMenuItems(int n = 0) {
		// Items are built only once. Later calls return the same five-element array.
		if (ListItems == null) {
			ListItems = new ArcListMenuItemController[5];

			for (int i = 0; i < 5; i++) {
				ListItems[i] = GameObjectHelper.GetComponent<ArcListMenuItemController>
					(GameObjectHelper.Instantiate(ArcListMenuItem));
				ListItems[i].transform.parent = Content.transform;
				ListItems[i].transform.localPosition = Vector3.zero;
				// Hands the curve to each item, so the item can place itself without a reference
				// back to this controller.
				ListItems[i].SeeNavigationFunc = SeeNavigation;
			}
		}

		return ListItems;
	}

}
