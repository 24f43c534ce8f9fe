/*
 * Builds the sector list for the map chosen in QuestSelect. It shows the map's name, level and
 * icon, then creates one sector banner per floor sector the map's level has unlocked, placed 100
 * units apart. Each sector spans the unlocked floors of that sector and uses the highest stamina
 * among them. Banner callbacks open the mission dialog or store the selected sector and push the
 * party/supporter setup view.
 */
using System;
using UnityEngine;

/// <summary>
/// マップ選択・セクター選択View
/// </summary>
public class MapSelectSectorViewController : MenuViewController {

	/// <summary>
	/// Vertical spacing between sector banners, which is also added to the scroll length per
	/// sector.
	/// </summary>
	private const int bannerSize = 100;

	[SerializeField]
	private ShadowTextController nameLabel;

	[SerializeField]
	private ShadowTextController levelLabel;

	[SerializeField]
	private TextMesh bonus;

	/// <summary>
	/// 一覧表示用オブジェクト
	/// </summary>
	[SerializeField]
	private GameObject content;


	/// <summary>
	/// 一覧表示用頂点オフセットスクロールコントローラ
	/// </summary>
	[SerializeField]
	private tk2dUIScrollableArea area;

	[SerializeField]
	private tk2dSlicedSprite sectorBack;

	[SerializeField]
	private tk2dSprite iconSprite;

	/// <summary>
	/// Returns level unchanged.
	/// </summary>
	private int staminaTotal(int level){
		int stamina;
		stamina = level;	//アイテム修正前
		return stamina;
	}

	public override void OnCreate () {
		// The active map is taken from QuestSelect, so it must be set before this view is created.
		var map = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.activeMapData;
		// Bonus text is cleared here and set nowhere else in this class.
		this.bonus.text = string.Empty;

		this.nameLabel.Text = map.map.mapName;
		this.levelLabel.Text = "LV." + map.map.mapLevel.ToString();
		BundleSpriteSwitcher.AddComponentTo(this.iconSprite).SwitchForSingleSprite(ResourceHelper.GetQuestIconName(map.map.iconId));
		// Sorting order 20 is applied to the icon and its children.
		GameObjectHelper.SetSortingOrderRecursively(this.iconSprite.gameObject, 20);

		var offset = 0;
		// The floor layout version comes from the map pattern and picks which floor sector masters
		// are used.
		var mapFloorVer = SingletonMonoBehaviour<MasterManager>.Instance.GetMapPatternConstant(map.map.mapPattern).mapFloorVer;

		// Stops at the first sector whose first entry has a publishLevel above the map level, so
		// no sector after it is listed.
		foreach (var floorSector in SingletonMonoBehaviour<MasterManager>.Instance.GetMapFloorSectorMasters(mapFloorVer).Values) {
			if (map.map.mapLevel < floorSector[0].publishLevel) {
				break;
			}
			//	階層模様取得
			int start = int.MaxValue;
			// The first entry already passed the level check, so at least one floor counts and
			// start is replaced. For example, floors 1 to 5 with publishLevels 1, 1, 3, 5, 5 on a
			// level 3 map give start 1 and end 3.
			int end = 0;
			int stamina = 0;

			foreach (var floor in floorSector) {
				if (map.map.mapLevel < floor.publishLevel) {
					continue;
				}
				start = Mathf.Min(start, floor.floor);
				end = Mathf.Max(end, floor.floor);
				// A sector costs the highest stamina among its unlocked floors.
				stamina = Mathf.Max(stamina, floor.stamina);
			}
			var sector = new QuestList.SectorModel();
			sector.questType = (int)QuestType.normalQuest;
			sector.id = floorSector[0].sectorId;
			sector.blockId = map.map.id;
			sector.start = start;
			sector.end = end;
			sector.stamina = stamina;
			sector.missions = null;
			// Every sector is built as a normal quest in the challenged state with no missions.
			sector.questState = UserModel.QUESTSTATE_CHALLENGED;
			// The skip recommendation is derived from the last unlocked floor.
			sector.recommendForSkip = QuestList.SectorModel.CalcRecommendByEndFloor(sector.end);
			// Each banner is placed at the running offset, which then grows by 100.
			UIFactory.CreateQuestSector(this.content, sector, offset, this.whenMission, this.whenStart);
			offset += bannerSize;
		}
		//	最大スクロール数を設定
		this.area.ContentLength = Mathf.Max(0, offset);

		// The background is stretched by the screen's extra height so that it fills taller
		// screens.
		var size = this.sectorBack.dimensions;
		size.y += SingletonMonoBehaviour<ScreenManager>.Instance.IncreasedHeight;
		this.sectorBack.dimensions = size;
	}

	/// <summary>
	/// 画面起動時に呼ばれる
	/// </summary>
	/// <param name="whenFinished">画面起動監視時に呼ばれる</param>
	public override void OnActivated(Action whenFinished) {
		base.OnActivated(whenFinished);
	}

	/// <summary>
	/// ミッション確認
	/// </summary>
	/// <param name="model"></param>
	private void whenMission (QuestList.SectorModel model) {
		// Opens the mission dialog for the sector's id at the current JST time.
		SingletonMonoBehaviour<DialogManager>.Instance.ShowMissonDialog(model.GetXquestSectorId(), SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst, false, null, null);
	}

	/// <summary>
	/// 開始処理
	/// </summary>
	/// <param name="model"></param>
	private void whenStart (QuestList.SectorModel model) {
		// The selected sector must be stored before pushing, because the next view reads it from
		// QuestSelect.
		SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.selectSector = model;
		// パーティ/サポーター編成へ
		this.navigation.PushView(MenuFactory.CreateQuestSelectSupportView);
	}

	private void TriggerStart () {
		// Pushes the support view without setting selectSector.
		this.navigation.PushView(MenuFactory.CreateQuestSelectSupportView);
	}

	/// <summary>
	/// ヘッダーメニュー作成時に呼ばれる
	/// </summary>
	/// <param name="menuHeaderObj">メニューヘッダーオブジェクト</param>
	void OnCreateHeader (GameObject menuHeaderObj) {
		var menuHeader = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
		// Sets the header title key and routes its back button to TriggerBack.
		menuHeader.Setup("map_title_02", this.TriggerBack, -10f);

	}
}
