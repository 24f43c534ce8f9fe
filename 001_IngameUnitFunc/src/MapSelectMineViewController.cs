/*
 * Lists the user's owned maps, rebuilding the list each time the view is activated. Each map gets
 * a banner stacked 120 units below the previous one, and the scroll length and the "owned/limit"
 * count text are set from the same loop. Tapping a banner pushes the full detail view in MineMap
 * mode. After activation, story 502 is checked.
 */
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// マップ選択・所持データ一覧View
/// </summary>
public class MapSelectMineViewController : MenuViewController {

	/// <summary>
	/// 一覧表示用プレハブ
	/// </summary>
	[SerializeField]
	private GameObject prefabMapBase;

	/// <summary>
	/// 一覧表示用オブジェクト
	/// </summary>
	[SerializeField]
	private GameObject mapListContent;

	/// <summary>
	/// The tk2dUIScrollableArea on this object gets its content length from the banner stack
	/// height.
	/// </summary>
	[SerializeField]
	private GameObject ScrollableAreaObj;

	/// <summary>
	/// マップ所持数表示用オブジェクト
	/// </summary>
	[SerializeField]
	private GameObject mapCountObj;

	/// <summary>
	/// 画面作成時に呼ばれる
	/// </summary>
	public override void OnCreate () {

	}

	/// <summary>
	/// 画面起動時に呼ばれる
	/// </summary>
	/// <param name="whenFinished">画面起動監視時に呼ばれる</param>
	public override void OnActivated (Action whenFinished) {

		// Running y position of the next banner, decreasing by 120 per map.
		var baseY = 0.0f;

		//	既存データを削除
		foreach (Transform t in this.mapListContent.transform) {
			// Destroy is deferred to the end of the frame, so the old banners are still present
			// while the new ones are added.
			Destroy(t.gameObject);
		}

		foreach (var map in SingletonMonoBehaviour<UserManager>.Instance.User.maps) {

			// Each banner is parented under the list content and then placed at baseY. The third
			// map, for example, lands at y = -240.
			var g = Instantiate(this.prefabMapBase) as GameObject;
			g.transform.parent = this.mapListContent.transform;
			g.transform.localPosition = Vector3.zero;

			TransformHelper.SetLocalPositionY(g.transform, baseY);

			GameObjectHelper.GetComponent<MapSelectBannerController>(g)
				.Setup(map, this.SelectMapBase, null);

			baseY -= 120.0f;
		}

		tk2dUIScrollableArea scrollableArea;
		GameObjectHelper.GetComponent<tk2dUIScrollableArea>(this.ScrollableAreaObj, out scrollableArea);
		// baseY ends at -120 per map, so 3 maps give a content length of 360.
		scrollableArea.ContentLength = -baseY;
		tk2dTextMesh mapCount;
		GameObjectHelper.GetComponent<tk2dTextMesh>(this.mapCountObj, out mapCount);
		// Shows the owned map count against map_CreateLimit, as "3/" followed by the limit.
		mapCount.text = SingletonMonoBehaviour<UserManager>.Instance.User.maps.Count + "/" + SingletonMonoBehaviour<SettingManager>.Instance.Settings.map_CreateLimit;
		base.OnActivated(() => {
			Util.Invoke(whenFinished);
			StartCoroutine(this.Routine_AfterActivated());
		});
	}

	private IEnumerator Routine_AfterActivated()
    {
		// The predicate returns true, so story 502 is offered on each activation.
		yield return SingletonMonoBehaviour<MasterManager>.Instance.CheckAndPlayTheaterStory(
			new TheaterStoryTriggerChecker(502, (story) => true) //	マップ詳細選択画面表示され時
		);
	}

	private void SelectMapBase (PlayerMapModel map) {

		// The detail view is pushed on top of this one, so the back button returns to this list.
		this.navigation.PushView(MenuFactory.CreateMapFullDetailView, (obj) => {
            (obj as MapFullDetailViewController).Setup(map, MapFullDetailViewController.ButtonAction.MineMap, 0);
		});
	}

	/// <summary>
	/// ヘッダーメニュー作成時に呼ばれる
	/// </summary>
	/// <param name="menuHeaderObj">メニューヘッダーオブジェクト</param>
	void OnCreateHeader (GameObject menuHeaderObj) {
		var menuHeader = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
		menuHeader.Setup("map_title_01", this.TriggerBack, -10f);
	}
}
