/*
 * Lets the player pick material units to feed into a base unit chosen on the previous screen,
 * previews the experience gain and coin cost, then sends the compound request and plays the result
 * effect. OnActivated builds the sorted candidate list, reads the base unit from the menu
 * manager's LastSelectedCompoundUid and sets up each icon. Touching an icon toggles it in
 * selectedUnits, which feeds GetMaterialExp and GetCost, then SetAdditionalExp and SetCost, which
 * redraw the preview and the compound button. TriggerCompound asks for confirmation and starts
 * Routine_Compound, which waits for the server, plays ShowCompoundScreenEffect, then clears the
 * selection and rebuilds the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

public class UnitCompoundSelectViewController : MenuViewController
{
	private const int LIST_UNIT_SORTING_ORDER = 0;

	// steup obj

	[SerializeField]
	private GameObject itemListObj;
	private ItemListController itemList;

	[SerializeField]
	private GameObject compoundButtonObj;
	private ColoredObjectCollection compoundButton;

	[SerializeField]
	private GameObject costOBj;
	private tk2dTextMesh cost;

	[SerializeField]
	private GameObject lackOfCoinObj;

	static readonly Types.SortType[] sortTypes = new Types.SortType[] {
		Types.SortType.Uid,
		Types.SortType.Seq,
		Types.SortType.Level,
		Types.SortType.Elem,
		Types.SortType.Rank,
		Types.SortType.Star,
		Types.SortType.Hp, 
		Types.SortType.Ap,
		Types.SortType.Atk, 
		Types.SortType.Def
	};

	/// <summary>
	/// Uids of the chosen materials in the order they were picked; a unit's position plus one is
	/// the number drawn on its icon, and OnUnitSelected caps the count at
	/// Constants.UNIT_COMPOUND_SELECT_MAX.
	/// </summary>
	private List<long> selectedUnits = new List<long>();
	private long selectedUid = Constants.INVALID_UNIT_UID;
	/// <summary>
	/// Set from the server reply or the debug menu and read by GetScreenEffectBonusName to pick the
	/// result effect.
	/// </summary>
	private int bonus;
	private PlayerUnitModel baseUnit;
	/// <summary>
	/// A clone of baseUnit whose exp and level are overwritten to show the outcome, so the real
	/// base model is not touched; Setup and Refresh replace it with a fresh clone.
	/// </summary>
	private PlayerUnitModel previewUnitModel;
	private int additionalExp;
	/// <summary>
	/// Last value passed to SetCost; Compoundable compares it with the user's coin.
	/// </summary>
	private int totalCost;

	private UnitParameterController unitParameter;

	private UICounter uiCounter;

	private List<PlayerUnitModel> unitList;

	protected void Awake()
	{
		this.itemList = this.itemListObj.GetComponent<ItemListController>();
		this.compoundButton = this.compoundButtonObj.GetComponent<ColoredObjectCollection>();
		this.cost = this.costOBj.GetComponent<tk2dTextMesh>();
		this.uiCounter = GameObjectHelper.GetOrAddComponent<UICounter>(this.gameObject);

		SingletonMonoBehaviour<DebugManager>.Instance.AddPageWithSelect(this.gameObject, this.DrawDebugMenu);
	}

	private GameObject CreateUnitIcon()
	{
		var unitIcon = UIFactory.CreateUnitIcon();
		unitIcon.SortingOrder = LIST_UNIT_SORTING_ORDER;

		return unitIcon.gameObject;
	}

	public override void OnActivated(System.Action whenFinished)
	{
		this.UpdateUnitList();

		UserModel user = SingletonMonoBehaviour<UserManager>.Instance.User;
		this.baseUnit = user.GetUnit(SubInstanceOf<MenuSceneController, MenuManager>.Instance.LastSelectedCompoundUid);

		// Each icon falls into one of three cases: the base unit itself (check cursor, masked, no
		// touch), a unit placed in a deck (deck mark, masked, no touch), or a selectable unit
		// whose look depends on whether it is in selectedUnits.
		itemList.Setup(unitList.Count, CreateUnitIcon, delegate(GameObject obj, int index){
			var unitIcon = obj.GetComponent<UnitIconController>();
			var unit = ListHelper.GetOrException(this.unitList, index, "unitList");
			int deckId = user.GetDeckId(unit.id);

			unitIcon.SetUnit(unit);
			unitIcon.OnHold = () => { this.ShowUnitDetail(unit); };

			if (unit.id == SubInstanceOf<MenuSceneController, MenuManager>.Instance.LastSelectedCompoundUid)
			{
				unitIcon.Cursor = true;
				unitIcon.SetCheckCursor();
				unitIcon.Mask = true;
				unitIcon.OnTouch = null;
			}
			else if (deckId != Constants.InvalidDeckId)
			{
				unitIcon.SetDeckedMark(deckId, user.GetDeck(deckId).Rescue);
				unitIcon.Mask = true;
				unitIcon.OnTouch = null;
			}
			else
			{
				// One-based pick order or -1; for example the third unit picked gets 3.
				int index2 = this.IndexOfSelectedUnits(unit.id);

				if(0 <= index2) {
					// Materials that pass isElemMatch get the exp-up mark as well as their number.
					if (this.isElemMatch(this.baseUnit, unit))
					{
						unitIcon.SetNoMarkAndExpup(index2, this.uiCounter.GetCounter);
					}
					else
					{
						unitIcon.SetNoMark(index2);
					}
					unitIcon.Mask = true;
				}
				else	// not selected
				{
					unitIcon.Mask = false;
					unitIcon.Mark = false;
				}
				unitIcon.OnTouch = () => { this.OnUnitSelected(unitIcon); };
			}

			// Label follows the current sort so the shown value matches the list order.
			unitIcon.SetLabelTypeBySortType(sortTypes[sortIndex]);
		}, null);

		// Requires unitParameter to have been set by OnCreateUnitParameter, since Setup calls into
		// it.
		this.Setup(baseUnit);

		base.OnActivated(whenFinished);
	}

	public override void OnDeactivated(System.Action whenFinished)
	{
		base.OnDeactivated(whenFinished);
	}

	// event

	private void OnUnitSelected(UnitIconController unitIcon)
	{
		// If the list is already full and this unit is not in it, nothing changes, but exp and
		// cost below are still recomputed from the unchanged list.
		long uid = unitIcon.UnitModel.id;
		if (this.selectedUnits.Contains(uid))
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlayCancel();
			unitIcon.Mark = false;
			unitIcon.Mask = false;
			this.selectedUnits.Remove(uid);
			// A full rebuild is needed because removing one uid shifts the numbers of every unit
			// picked after it.
			this.itemList.RebuildItems();
		}
		else if (this.selectedUnits.Count < Constants.UNIT_COMPOUND_SELECT_MAX)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySelect();
			unitIcon.Mask = true;
			this.selectedUnits.Add(uid);
			this.itemList.RebuildItems();
		}

		// Both setters end in SetButton, so the button state reflects the new exp and the new cost
		// once both have run.
		this.SetAdditionalExp(this.GetMaterialExp());
		this.SetCost(this.GetCost());
	}

	private void ShowUnitDetail(PlayerUnitModel unitModel)
	{
		MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ShowUnitDetail(unitModel, false, null);
	}

	/// <summary>
	/// True when both units share elemId and, if the base unit's elemId is 5, only when the setting
	/// compound_ElementMatchYellow is 1.
	/// </summary>
	private bool isElemMatch(PlayerUnitModel baseUnit, PlayerUnitModel unit)
	{
		bool unitIsElemMatch = (baseUnit.Master.elemId == unit.Master.elemId);
		bool condElemIsElemMatch = ( SingletonMonoBehaviour<SettingManager>.Instance.Settings.compound_ElementMatchYellow == 1
			|| baseUnit.Master.elemId != 5 );

		return (unitIsElemMatch && condElemIsElemMatch);
	}

	/// <summary>
	/// Sums UnitHelper.GetMaterialExp over the selected units, multiplying element-matched ones by
	/// compound_ElementMatchBonus and rounding; for example 200 exp with a bonus of 1.5 gives 300.
	/// An empty selection yields 0.
	/// </summary>
	private int GetMaterialExp()
	{
		int sum = 0;

		UserModel user = SingletonMonoBehaviour<UserManager>.Instance.User;
		foreach (long selectedUid in this.selectedUnits)
		{
			var materialUnit = user.GetUnit(selectedUid);
			int materialExp = UnitHelper.GetMaterialExp(materialUnit);

			// Same rule as isElemMatch, evaluated inline per material.
			var unitIsElemMatch = (baseUnit.Master.elemId == materialUnit.Master.elemId);
			var condElemIsElemMatch = ( SingletonMonoBehaviour<SettingManager>.Instance.Settings.compound_ElementMatchYellow == 1
				|| baseUnit.Master.elemId != 5 );

			if ( unitIsElemMatch && condElemIsElemMatch ) {
				materialExp = Mathf.RoundToInt( materialExp * SingletonMonoBehaviour<SettingManager>.Instance.Settings.compound_ElementMatchBonus );
			}

			sum += materialExp;
		}

		return sum;
	}

	/// <summary>
	/// Cost is the coin rate for the base unit's rarity times each material's LvInView, summed,
	/// then scaled by the bonus event ratio and truncated. Example: rate 50, materials at levels 10
	/// and 20 give 1500; a bonusMag of 80 makes the ratio 0.8 and the cost 1200.
	/// </summary>
	private int GetCost()
	{
		// Kept as 100 when the rarity matches none of the cases below.
		int uerCoinParam = 100;

		switch (baseUnit.Master.rarity)
		{
			case 1:	// rarity E
				uerCoinParam = SingletonMonoBehaviour<SettingManager>.Instance.Settings.compound_CoinBaseE;
				break;
			case 2:	// rarity D
				uerCoinParam = SingletonMonoBehaviour<SettingManager>.Instance.Settings.compound_CoinBaseD;
				break;
			case 3:	// rarity C
				uerCoinParam = SingletonMonoBehaviour<SettingManager>.Instance.Settings.compound_CoinBaseC;
				break;
			case 4:	// rarity B
				uerCoinParam = SingletonMonoBehaviour<SettingManager>.Instance.Settings.compound_CoinBaseB;
				break;
			case 5:	// rarity A
				uerCoinParam = SingletonMonoBehaviour<SettingManager>.Instance.Settings.compound_CoinBaseA;
				break;
			case 6:	// rarity S
				uerCoinParam = SingletonMonoBehaviour<SettingManager>.Instance.Settings.compound_CoinBaseS;
				break;
			case 7:	// rarity SS
				uerCoinParam = SingletonMonoBehaviour<SettingManager>.Instance.Settings.compound_CoinBaseSS;
				break;
		}

		float usedCoinRatio = 1.0f;

		// Without a matching event master the ratio stays 1.0 and the cost is unscaled.
		BonusEventMasterModel revMaster = SingletonMonoBehaviour<MasterManager>.Instance.GetBonusEventMasters(1, 2);
		if (revMaster != null)
		{
			usedCoinRatio = (float)revMaster.bonusMag / 100.0f;
		}

		int baseCost = 0;

		UserModel user = SingletonMonoBehaviour<UserManager>.Instance.User;
		foreach (long selectedUid in this.selectedUnits)
		{
			var unit = user.GetUnit(selectedUid);
			baseCost += unit.LvInView * uerCoinParam;
		}

		return (int)((float)baseCost * usedCoinRatio);
	}

	/// <summary>
	/// Linear search returning a one-based position, or -1 when the uid was not picked.
	/// </summary>
	private int IndexOfSelectedUnits(long uid)
	{
		for (int i = 0; i < this.selectedUnits.Count; i++)
		{
			if (this.selectedUnits[i] == uid)
			{
				return i + 1;
			}
		}
		return -1;
	}

	/// <summary>
	/// 合成の画面演出
	/// </summary>
	void ShowCompoundScreenEffect(PlayerUnitModel prevUnit , PlayerUnitModel afterUnit , PlayerUnitModel[] materialUnits , Action onComplete = null)
	{
		// Declared here so the WhenDownhill handler and the nested callbacks can reach the effect
		// and parent new objects to it.
		ScreenEffectController eff = null;

		// Sequence: fade out, play the first effect until a tap finishes it, then show the bonus
		// effect and animate the parameters from prevUnit to afterUnit; taps during that animation
		// skip it, and the first tap after it fades out, hides the effect and runs onComplete.
		SingletonMonoBehaviour<OverlayManager>.Instance.Fadeout( delegate {

			SingletonMonoBehaviour<SoundManager>.Instance.StopMusic();
			SingletonMonoBehaviour<OverlayManager>.Instance.HideFader();

			// エフェクトを出す
			eff = MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ShowScreenEffect ( "screen_effect_reinforcement_01" , delegate(GameObject obj){

				// 強化エフェクトを一から設定していくコールバック
				ScreenEffectReinforcement01Controller rein = obj.GetComponent<ScreenEffectReinforcement01Controller>();
				rein.Setup( afterUnit , materialUnits );

				// 画面を一回タッチで終了
				var dialog = DialogHelper.ShowInvisible();
				dialog.OnClick += () => {
					SingletonMonoBehaviour<DialogManager>.Instance.HideJust( null );
					rein.finish();
				};
			} , null , false , 600f );
			eff.WhenDownhill = delegate {

				SingletonMonoBehaviour<DialogManager>.Instance.HideJust( delegate {
					MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ShowScreenEffect ( this.GetScreenEffectBonusName(this.bonus) , null ,
													   delegate {
						
					// 画面を一回タッチで終了
					var invisibleDialog = DialogHelper.ShowInvisible();
					// One click stream serves two purposes: skipping the animation until it
					// completes, then closing the screen.
					var clickStream = Observable.FromEvent(
						(Action h) => invisibleDialog.OnClick += h,
						(Action h) => invisibleDialog.OnClick -= h
					);

					// Emits once when the parameter animation ends, ending the skip subscription
					// below.
					var animCompleteStream = new Subject<Unit>();

					UnitParameterController unit_parameter = null;

					UIFactory.CreateByName<UnitParameterController>("UnitParameter" ,
						delegate (UnitParameterController ctrl)
						{
							unit_parameter = ctrl;
							unit_parameter.gameObject.transform.SetParent(eff.transform);
							// Moves the panel further down by half the extra screen height; with
							// IncreasedHeight 100 the y position is -405.5.
							unit_parameter.gameObject.transform.localPosition = new Vector3(0, -355.5f - SingletonMonoBehaviour<ScreenManager>.Instance.IncreasedHeight / 2f, 0);
							unit_parameter.Setup(prevUnit);
							unit_parameter.StartAnim(prevUnit, afterUnit, delegate {
							
							SingletonMonoBehaviour<SoundManager>.Instance.PlayMusic(1002);

							// 下部のタッチ画面
							Component comp = UIFactory.CreateByName<Component>("TouchScreenOverlay");
							comp.transform.SetParent(eff.transform);
							comp.transform.localPosition = new Vector3(0, -240, 0);

							// パラメータのアニメーションが終了した

							animCompleteStream.OnNext(Unit.Default);

							// First() makes only one tap run the fade-out and onComplete.
							clickStream
								.First()
								.Subscribe(_ =>
									{
										DialogHelper.Hide(null);

										SingletonMonoBehaviour<OverlayManager>.Instance.Fadeout(() => {
										
										eff.Hide(null);

										Util.Invoke(onComplete);

										SingletonMonoBehaviour<OverlayManager>.Instance.Fadein(null);
										});
									});
									// 演出終了
							});
				});

					// パラメ画面が完了していない時に、クリックすると
					// 途中経過までアニメーションをすすます
					clickStream
						.TakeUntil(animCompleteStream)
						.Subscribe(_ => unit_parameter.CancelAnim());

					} , true , 300f);
				});
			};

		});
	}

	/// <summary>
	/// ボーナスに応じた合成のスクリーンエフェクト名
	/// </summary>
	string GetScreenEffectBonusName ( int _bonus )
	{
		// Bonus 1 and 2 have their own effects; any other value, including 0, uses the default.
		switch (_bonus)
		{
			case 1:
				return "screen_effect_reinforcement_02_02";

			case 2:
				return "screen_effect_reinforcement_02_03";

			default:
				return "screen_effect_reinforcement_02_01";
		}
	}

	/// <summary>
	/// Rebuilds the list only when empty or forced, keeping units where IsUnrelated holds other
	/// than the base unit; every call re-sorts the list in place by the current sort type.
	/// </summary>
	void UpdateUnitList(bool forceUpdate = false)
	{
		if (this.unitList == null || forceUpdate)
		{
			this.unitList = new List<PlayerUnitModel>(SingletonMonoBehaviour<UserManager>.Instance.User.GetUnitList().FindAll((PlayerUnitModel unit) =>
			{
				return unit.IsUnrelated && unit.id != SubInstanceOf<MenuSceneController, MenuManager>.Instance.LastSelectedCompoundUid;
			}));
		}
		unitList.Sort(UnitSortHelper.GetPlayerUnitModelSorter(sortTypes[sortIndex]));
	}

	// event

	private int sortIndex = 0;

	void TriggerSort()
	{
		// The chosen index is stored before the list is re-sorted, because both UpdateUnitList and
		// the icon labels read sortIndex.
		SingletonMonoBehaviour<DialogManager>.Instance.ShowSortDialog(sortTypes,sortIndex, (int index) => {
			this.sortIndex = index;
			this.sortButton.SortType = sortTypes[this.sortIndex];
			this.UpdateUnitList();
			this.itemList.RebuildItems();
		});
	}

	// init header

	void OnCreateHeader(GameObject menuHeaderObj) {
		MenuTitleCotroller header = menuHeaderObj.GetComponent<MenuTitleCotroller>();
		header.Setup("unit_synthesis_title_02", this.TriggerBack, -10f);
	}

	// init sort button

	private SortButtonController sortButton;
	void OnCreateSortButton(GameObject sortButtonObj) {
		this.sortButton = sortButtonObj.GetComponent<SortButtonController>();
		this.sortButton.Setup(sortTypes[this.sortIndex], this.TriggerSort, false);
	}

	/// <summary>
	/// Resets to the no-material state: preview copied from the base unit, button disabled, cost
	/// shown as 0, and the cost coloured red only when totalCost exceeds the user's coin.
	/// </summary>
	void Setup(PlayerUnitModel baseUnit)
	{
		this.previewUnitModel = ObjectHelper.Clone<PlayerUnitModel>(baseUnit);
		this.unitParameter.Setup(baseUnit);

		this.SetButton(this.compoundButton, false);

		tk2dHelper.SetText(this.cost, "0");

		if (!this.Compoundable())
		{
			this.cost.color = Color.red;
		}
		else
		{
			this.cost.color = Color.white;
		}
	}

	/// <summary>
	/// Preview exp is the base unit's exp plus the material exp, and its level is derived from that
	/// exp capped at lvMax; for example base exp 1000 plus 300 gives 1300.
	/// </summary>
	private void SetAdditionalExp(int _additionalExp)
	{
		this.additionalExp = _additionalExp;

		int prevExp = this.previewUnitModel.exp;
		int newExp = this.baseUnit.exp + this.additionalExp;

		// Returns without redrawing or calling SetButton when the total is unchanged;
		// OnUnitSelected still calls SetCost, which updates the button.
		if (prevExp == newExp)
		{
			return;
		}

		this.previewUnitModel.exp = newExp;
		this.previewUnitModel.level = UnitLevelHelper.GetLevelByExp(newExp, this.previewUnitModel.Master.expType, this.previewUnitModel.Master.lvMax);

		this.unitParameter.SetupPreview(this.previewUnitModel);

		this.SetButton();
	}

	/// <summary>
	/// Returns the view to its zero-selection state after a compound, re-cloning the preview from
	/// baseUnit and zeroing cost and exp before SetButton reads them.
	/// </summary>
	private void Refresh()
	{
		this.unitParameter.Setup(this.baseUnit);
		this.previewUnitModel = ObjectHelper.Clone<PlayerUnitModel>(this.baseUnit);

		this.totalCost = 0;
		this.additionalExp = 0;

		this.SetButton();

		tk2dHelper.SetText(this.cost, "0");
		if (!this.Compoundable())
		{
			this.cost.color = Color.red;
		}
		else
		{
			this.cost.color = Color.white;
		}
	}


	/// <summary>
	/// Stores the cost first, since Compoundable and SetButton both read totalCost.
	/// </summary>
	private void SetCost(int _cost)
	{
		this.totalCost = _cost;
		tk2dHelper.SetText(this.cost, StringHelper.Commalize(_cost));
		if (!this.Compoundable())
		{
			this.cost.color = Color.red;
		}
		else
		{
			this.cost.color = Color.white;
		}

		this.SetButton();
	}

	/// <summary>
	/// Builds the confirmation text from the materials and totalCost, adding an extra notice when
	/// any material has rarity 3 or more; on Yes the global tabs are locked and the compound
	/// routine starts.
	/// </summary>
	void TriggerCompound()
	{
		var materialUnits = ListHelper.Map ( this.selectedUnits , uid => SingletonMonoBehaviour<UserManager>.Instance.User.GetUnit(uid) ).ToArray();

		// 希少★3以上が含まれる場合は注意文を付ける
		bool hasBriliantGrade = materialUnits.Any ( u => 3 <= u.Master.rarity );
		string info = string.Format ( TextHelper.Get( 18022 ) , hasBriliantGrade ? TextHelper.Get( 18023 ) : string.Empty , this.totalCost );

		DialogHelper.ShowYesNo (

			TextHelper.Get( 18021 ) ,

			info,

			() => {
				MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.GlobalTabLock = true;
				StartCoroutine(this.Routine_Compound());
			},

			null

			);
	}

	/// <summary>
	/// Polls each frame until the request reports success or failure; on failure the tabs are
	/// unlocked and the selection kept, on success the view is hidden for one second and the result
	/// effect plays.
	/// </summary>
	IEnumerator Routine_Compound()
	{
		// 送るデータを取る

		PlayerUnitModel[] material_units = ListHelper
			.Map ( this.selectedUnits , uid => SingletonMonoBehaviour<UserManager>.Instance.User.GetUnit(uid) )
			.ToArray();

		// Copied before the request so the effect can animate from the stats before the compound.
		var prev_unit = ObjectHelper.Clone<PlayerUnitModel>(this.baseUnit);

		var isNeedWait = true;
		Exceptions.AppException ex = null;

		var base_uid = SubInstanceOf<MenuSceneController, MenuManager>.Instance.LastSelectedCompoundUid;
		var material_uids = this.selectedUnits.ToArray();

		WWWHelper
			.RequestCompound( base_uid , material_uids )
			.Subscribe(
				ret => {
					this.bonus = ret.bonus;

					// 作成おわった
					isNeedWait = false;
				} ,
				baseEx => {
					ex = Exceptions.AppException.Get (baseEx);
					isNeedWait = false;

				}
			);

		// 終わるまで待つ
		while(isNeedWait) yield return null;

		if (ex != null) {
			MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.GlobalTabLock = false;
			yield break;
		}

		// 一回隠す
		FakeDeactivated ();

		yield return new WaitForSeconds (1f);

		// On completion the selection is cleared before the list is forcibly rebuilt and Refresh
		// resets the preview, and only then is the view shown again and the tabs unlocked.
		this.ShowCompoundScreenEffect(prev_unit , this.baseUnit , material_units , () => {

		SingletonMonoBehaviour<SaveManager>.Instance.FinishRequest();
		
		this.selectedUnits.Clear();
		this.UpdateUnitList(true);
		itemList.Refresh(this.unitList.Count);
		this.Refresh();

		FakeActivated ();
		MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.GlobalTabLock = false;
		});
	}

	private void SetButton()
	{
		// Enabled only when the materials add exp, the cost is affordable and the base unit is not
		// at max level.
		SetButton(this.compoundButton, 0 < this.additionalExp && this.Compoundable() && !this.baseUnit.IsLevelMax);
		this.lackOfCoinObj.SetActive(!Compoundable());
	}

	private void SetButton(ColoredObjectCollection button, bool enable)
	{
		// A disabled button is drawn at half brightness and its collider is turned off so taps do
		// not reach it.
		button.SetBrightness(enable ? 1.0f : 0.5f);
		button.GetComponent<Collider>().enabled = enable;
	}

	/// <summary>
	/// A cost equal to the user's coin still counts as affordable.
	/// </summary>
	private bool Compoundable()
	{
		return (this.totalCost <= SingletonMonoBehaviour<UserManager>.Instance.User.coin);
	}

	protected void OnCreateUnitParameter(GameObject obj)
	{
		this.unitParameter = obj.GetComponent<UnitParameterController>();
	}

	/// <summary>
	/// Plays the result sequence without a server request, using the base unit plus 10000 exp as
	/// the result and ten copies of it as materials.
	/// </summary>
	IEnumerator Routine_CompoundDebug(int _bonus)
	{
		this.bonus = _bonus;

		PlayerUnitModel after_unit = new PlayerUnitModel(this.baseUnit);
		after_unit.exp = (int)(after_unit.exp + 10000);
		after_unit.level = UnitLevelHelper.GetLevelByExp(after_unit);

		PlayerUnitModel[] material_units = new[] {
			new PlayerUnitModel(this.baseUnit), new PlayerUnitModel(this.baseUnit) , new PlayerUnitModel(this.baseUnit) , new PlayerUnitModel(this.baseUnit) ,new PlayerUnitModel(this.baseUnit),
			new PlayerUnitModel(this.baseUnit), new PlayerUnitModel(this.baseUnit) , new PlayerUnitModel(this.baseUnit) , new PlayerUnitModel(this.baseUnit) ,new PlayerUnitModel(this.baseUnit),
		};

		// 一回隠す
		FakeDeactivated ();
		yield return new WaitForSeconds (1f);

		ShowCompoundScreenEffect(this.baseUnit , after_unit, material_units , () => {
			
			// 復帰
			FakeActivated ();
			MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.GlobalTabLock = false;
		});
	}

	/// <summary>
	/// The three buttons pass bonus 0, 1 and 2 to preview each result effect.
	/// </summary>
	private void DrawDebugMenu()
	{
		if (GUILayout.Button("start success"))
		{
			StartCoroutine(Routine_CompoundDebug(0));
		}

		if (GUILayout.Button("start super success"))
		{
			StartCoroutine(Routine_CompoundDebug(1));
		}

		if (GUILayout.Button("start ultra success"))
		{
			StartCoroutine(Routine_CompoundDebug(2));
		}
	}
}
