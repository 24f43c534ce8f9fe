/*
 * Shows a detail screen for either a player's owned unit or a master unit at its maximum level,
 * with thumbnail, number, favourite toggle, non-combat label and a status panel. Setup and
 * SetupMaster show one unit and hide the swipe arrows, while the swipe and recommend variants wire
 * a swipe controller so each index change reloads the unit and the status panel. Favourite taps
 * change only the local model, and a server request goes out when the user swipes away or closes,
 * and then only if the value differs from the one recorded at load. unitStatus must be set by
 * OnCreateUnitStatus before setup, since every public setup path uses it.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UnitDetailUIController : MenuUIController {
	[SerializeField]
	GameObject favButtonObj;
	tk2dSprite favButtonSprite;
	UITouchController favButton;
	[SerializeField]
	GameObject thumbnailObj;
	tk2dSprite fullImage;
	[SerializeField]
	GameObject seqLabelObj;
	TextMeshController seqLabel;
	[SerializeField]
	GameObject swipeTopObj;
	UISwipeController swipeTop;
	[SerializeField]
	GameObject[] swipeTopArrowObjs;
	[SerializeField]
	GameObject ScreenBackButton;
	[SerializeField]
	GameObject nonCombatLabel;
	OutlineTextController nonCombatText;
	
	AlphaAnimationController alphaAnimation;
	MenuUnitController menuUnit;
    PlayerUnitModel unitModel;
	UnitMasterModel unitMaster;
	UnitActMasterModel normalActionModel;
	UnitActMasterModel skillActionModel;
	UnitAbilityMasterModel leaderAbility;
	IList<UnitAbilityMasterModel> abilityModels;
	Action whenEnd;
	UnitStatusController unitStatus;
	IDisposable cancelFullImage;
	/// <summary>
	/// Favourite value as loaded by SetupUnit. If a unit loads as 0 and is tapped twice, it is back
	/// to 0 and no request is sent.
	/// </summary>
	int lastFavStatus;
	/// <summary>
	/// Tabs handed to the status panel; the first entry, Status, is the one selected initially.
	/// </summary>
	static readonly Types.UnitInformation[] UnitInformationList = new Types.UnitInformation[] {
		Types.UnitInformation.Status,
		Types.UnitInformation.NormalAction,
		Types.UnitInformation.SkillAction,
		Types.UnitInformation.LeaderSkill,
		Types.UnitInformation.Ability,
		Types.UnitInformation.Element,
		Types.UnitInformation.Flavor
	};

	// On for the player's own units; master views and FavStateCustom turn it off.
	private bool IsSetFavEnabled { get; set; } = true;

	void Awake() {
		favButtonSprite = GameObjectHelper.GetComponent<tk2dSprite>(favButtonObj);
		favButton = favButtonObj.GetComponent<UITouchController>();
		favButton.onClick += TriggerFav;
		favButton.SetInputLockSecToShort();
		fullImage = GameObjectHelper.GetComponent<tk2dSprite>(thumbnailObj);
		seqLabel = GameObjectHelper.GetComponent<TextMeshController>(seqLabelObj);
		alphaAnimation = GameObjectHelper.GetComponent<AlphaAnimationController>(gameObject);
		menuUnit = GameObjectHelper.GetComponent<MenuUnitController>(gameObject);
		swipeTop = GameObjectHelper.GetComponent<UISwipeController>(swipeTopObj);
		GameObjectHelper.GetComponent<OutlineTextController>(nonCombatLabel, out nonCombatText);
	}

	void OnDestroy()
	{
		Util.Dispose(cancelFullImage);
	}

	/// <summary>
	/// Reads the first normal and skill action, so both lists must be non-empty.
	/// </summary>
	void SetupUnit (PlayerUnitModel _unitModel) {
		unitModel = _unitModel;
        normalActionModel = unitModel.UnitWithLv.NActs[0];
		skillActionModel = unitModel.UnitWithLv.SActs[0];
		leaderAbility = unitModel.UnitWithLv.LeaderAbility;
		abilityModels = unitModel.UnitWithLv.Abilities;
		unitMaster = unitModel.Master;
		// サムネイル画像
		var spriteCollectionName = ResourceHelper.GetUnitThumbnailSpriteCollectionName(unitModel.Master.Img.imageId);
		var thumbnailName = ResourceHelper.GetUnitThumbnailName(unitModel.Master.Img.imageId);
		BundleSpriteSwitcher.AddComponentTo(fullImage).Switch(spriteCollectionName, thumbnailName, null);

		// スケールと位置の調整
		var commonScale = unitModel.Master.Img.DetailScale;
		// The offset is scaled before being applied to the parent: an offset of (10, 20) with
		// scale 1.5 places the parent at (15, 30), while the scale itself goes on the thumbnail.
		TransformHelper.SetLocalPositionXY(thumbnailObj.transform.parent.transform, unitModel.Master.Img.DetailOffset * commonScale);
		TransformHelper.SetLocalScale(thumbnailObj.transform, commonScale);

		menuUnit.Setup(unitModel);
		seqLabel.Text = unitModel.Master.seq.ToString();
		// Stores the raw int flag that TriggerBack and the swipe handler compare against, while
		// the button sprite uses the bool form.
		lastFavStatus = unitModel.isFavorite;
		SetFavButtonSprite(unitModel.IsFavorite);
		nonCombatLabel.SetActive(!unitModel.isCombatant);
		nonCombatText.Text = TextHelper.Get(18048);
	}
	
	public void Setup (PlayerUnitModel _unitModel, Action _whenEnd) {
		SetupUnit(_unitModel);
		whenEnd = _whenEnd;

		alphaAnimation.StartAppear(0.2f, null);
		
		foreach (GameObject swipeArrow in swipeTopArrowObjs) {
			swipeArrow.SetActive(false);
		}
		SetupUnitStatus(_unitModel);
	}

	/// <summary>
	/// A single unit falls back to Setup with no swipe wiring; otherwise defaultIndex must be a
	/// valid index. Handlers are attached with += and not removed here, so each call on the same
	/// instance adds another set.
	/// </summary>
	public void SetupWithTopSwipe (IList<PlayerUnitModel> unitModels, int defaultIndex, Action _whenEnd) {
		if (unitModels.Count == 1) {
			Setup(unitModels[0], _whenEnd);
			return;
		}
		whenEnd = _whenEnd;

		SetupUnit(unitModels[defaultIndex]);
		
		swipeTop.Setup(unitModels.Count, defaultIndex);
		swipeTop.OnUpdate += SwipeTopUpdate;
		// The favourite check must come before SetupUnit, which replaces unitModel and
		// lastFavStatus with the next unit's values. The request is started with an empty callback
		// and does not delay the swipe.
		swipeTop.OnChanged += (int before, int after) => {
			if (IsSetFavEnabled) {
				int nowStatus = unitModel.isFavorite;
				if (nowStatus != lastFavStatus) {
					long unitId = unitModel.id;
					StartCoroutine(WWWHelper.RequestSetFavorite(unitId, nowStatus, res => {}));
				}
			}

			SetupUnit(unitModels[after]);
			unitStatus.SetUnit(unitModels[after]);
		};
		// Tapping the swipe area plays the cancel sound and closes the screen like the back
		// button.
		swipeTop.OnClick += index => {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(Types.SeType.Cancel);
			TriggerBack();
		};

		alphaAnimation.StartAppear(0.2f, null);
		SetupUnitStatus(unitModels[defaultIndex]);
	}

	/// <summary>
	/// Disabling favourites also turns off the button's collider; passing true afterwards does not
	/// turn a disabled collider back on.
	/// </summary>
	public void FavStateCustom(bool isFavBtnVisible, bool isSetFavEnabled)
	{
		favButtonObj.SetActive(isFavBtnVisible);
		IsSetFavEnabled = isSetFavEnabled;
		if (!isSetFavEnabled)
		{
			GameObjectHelper.GetComponent<BoxCollider>(favButtonObj).enabled = isSetFavEnabled;
		}
	}


	/// <summary>
	/// Master views show stats at lvMax. Hiding the favourite button and clearing IsSetFavEnabled
	/// makes TriggerFav, TriggerBack and the swipe handler skip all favourite work.
	/// </summary>
	void SetupMaster (UnitMasterModel _unitMaster) {
		unitMaster = _unitMaster;
		IUnitWithLvModel unitWithLv = unitMaster.GetWithLv(unitMaster.lvMax, 0);
		normalActionModel = unitWithLv.NActs[0];
		skillActionModel = unitWithLv.SActs[0];
		leaderAbility = unitWithLv.LeaderAbility;
		abilityModels = unitWithLv.Abilities;
		// サムネイル画像
		var spriteCollectionName = ResourceHelper.GetUnitThumbnailSpriteCollectionName(unitMaster.Img.imageId);
		var thumbnailName = ResourceHelper.GetUnitThumbnailName(unitMaster.Img.imageId);
		BundleSpriteSwitcher.AddComponentTo(fullImage).Switch(spriteCollectionName, thumbnailName, null);
		Util.Dispose(cancelFullImage);

		// スケールと位置の調整
		var commonScale = unitMaster.Img.DetailScale;
		TransformHelper.SetLocalPositionXY(thumbnailObj.transform.parent.transform, unitMaster.Img.DetailOffset * commonScale);
		TransformHelper.SetLocalScale(thumbnailObj.transform, commonScale);

		menuUnit.SetupMaster(unitMaster);
		seqLabel.Text = unitMaster.seq.ToString();
		favButtonObj.SetActive(false);
		IsSetFavEnabled = false;
		// Here the combatant flag is an int, and 0 shows the non-combat label.
		nonCombatLabel.SetActive(unitMaster.isCombatant == 0);
		nonCombatText.Text = TextHelper.Get(18048);
	}

	public void SetupMaster (UnitMasterModel _unitMaster, Action _whenEnd) {
		SetupMaster(_unitMaster);
		whenEnd = _whenEnd;

		alphaAnimation.StartAppear(0.2f, null);
		foreach (GameObject swipeArrow in swipeTopArrowObjs) {
			swipeArrow.SetActive(false);
		}
		SetupUnitStatusMaster(_unitMaster);
	}

	public void SetupMasterWithTopSwipe (IList<UnitMasterModel> unitMasters, int defaultIndex, Action _whenEnd) {
		if (unitMasters.Count == 1) {
			SetupMaster(unitMasters[0], _whenEnd);
			return;
		}
		whenEnd = _whenEnd;

		SetupMaster(unitMasters[defaultIndex]);

		swipeTop.Setup(unitMasters.Count, defaultIndex);
		swipeTop.OnUpdate += SwipeTopUpdate;
		swipeTop.OnChanged += (int before, int after) => {
			SetupMaster(unitMasters[after]);
			unitStatus.SetUnitMaster(unitMasters[after], true, false);
		};
		swipeTop.OnClick += index => {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(Types.SeType.Cancel);
			TriggerBack();
		};

		alphaAnimation.StartAppear(0.2f, null);
		unitStatus.SetupMaster(unitMasters[defaultIndex], UnitInformationList, UnitInformationList[0], true, false, false);
	}

	/// <summary>
	/// Always starts at index 0. Each entry's colour tints the thumbnail and is applied after
	/// SetupMaster on every change.
	/// </summary>
	public void SetupRecommendUnits(IList<RecommendUnitData> unitMasters, Action _whenEnd) {
		if (unitMasters.Count == 1) {
			SetupMaster(unitMasters[0].unit, _whenEnd);
			fullImage.color = unitMasters[0].color;
			return;
		}
		whenEnd = _whenEnd;
		
		SetupMaster(unitMasters[0].unit);
		
		swipeTop.Setup(unitMasters.Count, 0);
		swipeTop.OnUpdate += SwipeTopUpdate;
		swipeTop.OnChanged += (int before, int after) => {
			SetupMaster(unitMasters[after].unit);
			fullImage.color = unitMasters[after].color;
			unitStatus.SetUnitMaster(unitMasters[after].unit, true, true);
		};
		swipeTop.OnClick += index => {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySe(Types.SeType.Cancel);
			TriggerBack();
		};

		fullImage.color = unitMasters[0].color;
		alphaAnimation.StartAppear(0.2f, null);
		SetupUnitStatusMaster(unitMasters[0].unit);
	}

	/// <summary>
	/// Only the currently shown item's drag moves the thumbnail; posX replaces its local x and
	/// leaves y and z unchanged.
	/// </summary>
	void SwipeTopUpdate (int index, float posX) {
		if (index != swipeTop.ItemIndex) {
			return;
		}
		Vector3 imagePos = thumbnailObj.transform.localPosition;
		imagePos.x = posX;
		thumbnailObj.transform.localPosition = imagePos;
	}

	/// <summary>
	/// If the favourite changed, the fade-out and Hide wait for the request's callback, whose
	/// result is not checked. Otherwise the fade starts at once.
	/// </summary>
	void TriggerBack() {
		if (IsSetFavEnabled) {
			int nowStatus = unitModel.isFavorite;
			if (nowStatus != lastFavStatus) {
				long unitId = unitModel.id;
				StartCoroutine(WWWHelper.RequestSetFavorite(unitId, nowStatus, res => {
					alphaAnimation.StartDisappear(0.2f, () => Hide(whenEnd));
				}));
				return;
			}
		}
		alphaAnimation.StartDisappear(0.2f, () => Hide(whenEnd));
	}

	void TriggerFav() {
		if (IsSetFavEnabled) {
			// Flips the stored flag between 1 and 0: a favourite becomes 0, anything else becomes
			// 1.
			int isFavorite = unitModel.IsFavorite ? 0 : 1;
			unitModel.isFavorite = isFavorite;
			SetFavButtonSprite(unitModel.IsFavorite);
		}
	}

	void SetFavButtonSprite(bool isFavorite) {
		var spriteName = string.Empty;
		if (isFavorite) {
			spriteName = "unit_details_icon_01_01";
		} else {
			spriteName = "unit_details_icon_01_02";
		}
		favButtonSprite.SetSprite(spriteName);
	}
	
	public class RecommendUnitData {
		public UnitMasterModel unit;
		public Color color;

		public RecommendUnitData(UnitMasterModel model, Color col) {
			unit = model;
			color = col;
		}
	}

	/// <summary>
	/// Caches the status panel and moves the whole object onto the Overlay sorting layer.
	/// </summary>
	void OnCreateUnitStatus (GameObject obj) {
		unitStatus = GameObjectHelper.GetComponent<UnitStatusController>(obj);
		GameObjectHelper.SetSortingLayerRecursively(obj, "Overlay");
	}

	void SetupUnitStatus (PlayerUnitModel _unitModel) {
		unitStatus.Setup(_unitModel, UnitInformationList, UnitInformationList[0], false);
	}
	
	void SetupUnitStatusMaster (UnitMasterModel _unitMaster) {
		unitStatus.SetupMaster(_unitMaster, UnitInformationList, UnitInformationList[0], true, true, false);
	}

	/// <summary>
	/// Shows a back button and turns off the whole swipe object, which also removes the
	/// tap-to-close area.
	/// </summary>
	public void ShowScreenBackButton() {
		ScreenBackButton.SetActive(true);
		swipeTopObj.SetActive(false);
	}
}
