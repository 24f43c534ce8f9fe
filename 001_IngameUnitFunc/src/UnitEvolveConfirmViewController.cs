/*
 * Shows the confirmation screen for evolving one player unit. It previews the unit before and
 * after evolution, lists the selected recipe's materials, and grays out the confirm button when
 * the level, coin or material requirements are not met. When the evolved form has more than one
 * recipe, two tabs switch between them; each switch clears the grayout and reruns the recipe,
 * level and coin checks, and any failing check grays it again. Confirming sends the evolve request
 * with the selected recipe index, plays the evolution effect coroutine and then navigates back.
 * SetupEvolve must run before the other handlers, because it fills baseUnit, evolvedMaster and the
 * cached components.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;

public class UnitEvolveConfirmViewController : MenuViewController
{
	/// <summary>
	/// The selected recipe tab is moved to -0.1 on local Z so it sits in front, and the other tab
	/// is moved back to 0.1.
	/// </summary>
	const float TabBack_ZPos = 0.1f;
	const float TabFlont_ZPos = -0.1f;

	/// <summary>
	/// Starts at -1 so the first SetRecipeId(0) call is never skipped by its equality check. It is
	/// also the recipe index sent with the evolve request and passed to the first effect.
	/// </summary>
	int lastSelectRecipeId = -1;


	//-- before
	[SerializeField]
	GameObject BeforeObj;
	[SerializeField]
	GameObject AfterObj;

	PrefabInPrefab before;
	PrefabInPrefab after;

	// material
	[SerializeField]
	GameObject[] ItemObjects;

	// coin
	[SerializeField]
	GameObject CoinObj;

	[SerializeField]
	GameObject CoinLockObj;

	//-- bottom
	[SerializeField]
	GameObject ConfirmObj;

	UIButtonGrayout ConfirmGrayout;

	//  タブ
	[SerializeField]
	GameObject Recipe1Obj;
	[SerializeField]
	GameObject Recipe2Obj;

	ColoredObjectCollection Recipe1Color;
	ColoredObjectCollection Recipe2Color;

	UITouchController Recipe1Touch;
	UITouchController Recipe2Touch;

	//  アイテム
	[SerializeField]
	GameObject itemParentObj;

	MenuInOutSlideController itemParentSlideIn;

	PlayerUnitModel baseUnit;
	UnitMasterModel evolvedMaster;
	UnitEvoMasterModel selectEvoRecipeMaster;
	/// <summary>
	/// Non-null while an evolve request is running, which makes TriggerEvolve ignore further taps.
	/// It is reset to null on both success and error.
	/// </summary>
	IDisposable evolveRequest;

	//  函数
	void Awake()
	{
		// Registers DrawDebugMenu as a debug page so the effect sequence can be replayed without a
		// server request.
		SingletonMonoBehaviour<DebugManager>.Instance.AddPageWithSelect(gameObject, DrawDebugMenu);
	}

	//--------------------------------------
	//	OnCreate
	//--------------------------------------
	public override void OnCreate()
	{
	}

	//--------------------------------------
	//	進化Setup
	//--------------------------------------
	public void SetupEvolve(PlayerUnitModel beforeUnit)
	{
		baseUnit = new PlayerUnitModel (beforeUnit);

		GameObjectHelper.GetComponent<UIButtonGrayout> (ConfirmObj, out ConfirmGrayout);

		// The preview keeps the unit's data but switches to the evolved unit id and half the exp,
		// using integer division (1001 exp becomes 500). The level is then recomputed from that
		// exp with the evolved master's exp type.
		var after = new PlayerUnitBaseModel(beforeUnit.ToBaseModel());

		this.evolvedMaster = SingletonMonoBehaviour<UnitManager>.Instance.GetEvolvedUnit(beforeUnit.unitId);
		after.unitId = evolvedMaster.id;
		after.exp = beforeUnit.exp / 2;

		after.level = UnitLevelHelper.GetLevelByExp(after.exp, evolvedMaster.expType);

		GameObjectHelper.GetComponent<PrefabInPrefab>(BeforeObj, out before);
		GameObjectHelper.GetComponent<PrefabInPrefab>(AfterObj, out this.after);

		before.GetComponentInChildren<UnitParameterController>().Setup(beforeUnit);
		this.after.GetComponentInChildren<UnitParameterController>().Setup(new PlayerUnitModel(after));
		
		// CheckLevel uses ConfirmGrayout and this.after, so it has to run after both are fetched
		// above.
		CheckLevel();

		// Recipe 0 is shown first. CheckCoin runs after the materials have been set, and either
		// step may gray the button.
		SetRecipeId (0);
		CheckCoin();

		// The tabs appear only when the evolved master has more than one recipe. Their components
		// are fetched only in this branch. Recipe 1 starts selected: its collider is off so it
		// cannot be tapped again, and recipe 2 is dimmed to half brightness.
		if(this.evolvedMaster.Evo.Count > 1) {

			GameObjectHelper.GetComponent<ColoredObjectCollection>(this.Recipe1Obj, out Recipe1Color);
			GameObjectHelper.GetComponent<UITouchController>(this.Recipe1Obj, out Recipe1Touch);
			GameObjectHelper.GetComponent<ColoredObjectCollection>(this.Recipe2Obj, out Recipe2Color);
			GameObjectHelper.GetComponent<UITouchController>(this.Recipe2Obj, out Recipe2Touch);
			GameObjectHelper.GetComponent<MenuInOutSlideController>(this.itemParentObj, out itemParentSlideIn);

			// These trigger message strings match the names of the two tab handlers defined below.
			Recipe1Touch.triggerMessage = "TriggerSelectRecipe1";
			Recipe1Touch.SetInputLockSecToShort();
			Recipe2Touch.triggerMessage = "TriggerSelectRecipe2";
			Recipe2Touch.SetInputLockSecToShort();
			Recipe1Obj.GetComponent<Collider>().enabled = false;
			Recipe2Color.SetBrightness(0.5f);
		} else {
			Recipe1Obj.SetActive(false);
			Recipe2Obj.SetActive(false);
		}
	}

	void OnCreateHeader(GameObject menuHeaderObj)
	{
		MenuTitleCotroller menuTitle = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
		menuTitle.Setup("unit_evolve_icon_01", TriggerBack, -10.0f);
	}

	public override void OnDeactivated(System.Action whenFinished)
	{
		base.OnDeactivated(whenFinished);
	}

	//--------------------------------------
	//	select recipe
	//--------------------------------------
	void CheckLevel()
	{
		// The required level is ceil(lvMax * evolve_ReleaseLevel / 100). For example, lvMax 50
		// with a setting of 75 gives 37.5, which rounds up to 38.
		var level = (int)Mathf.Ceil((float)(baseUnit.Master.lvMax) * SingletonMonoBehaviour<SettingManager>.Instance.Settings.evolve_ReleaseLevel / 100.0f);

		// This only ever turns the grayout on. The tab handlers clear it before rerunning the
		// checks.
		if(baseUnit.level < level) {
			after.GetComponentInChildren<UnitParameterController>().ShowMask(true, string.Format(TextHelper.Get(2027), level));
			ConfirmGrayout.Grayout(true);
		}
	}

	void CheckCoin()
	{
		// The cost comes from the evolved form's rarity. An active bonus scales it by bonusMag
		// percent, and the int cast truncates: a cost of 10000 with bonusMag 50 becomes 5000.
		int cost = UnitHelper.GetEvolveCost(evolvedMaster.rarity);
		var bonus = SingletonMonoBehaviour<MasterManager>.Instance.GetBonusEventMasters(1, 4);

		if(bonus!=null)
		{
			cost = (int)(cost * (bonus.bonusMag / 100.0f));
		}

		tk2dTextMesh coinText;
		GameObjectHelper.GetComponent<tk2dTextMesh>(CoinObj, out coinText);
		coinText.text = cost.Commalize();

		// If the user lacks coins, the lock object is shown, the confirm button is grayed and the
		// cost text turns red.
		if(cost > SingletonMonoBehaviour<UserManager>.Instance.User.coin) {
			CoinLockObj.SetActive(true);
			ConfirmGrayout.Grayout(true);
			coinText.color = Color.red;
		} else {
			coinText.color = Color.white;
		}
	}

	/// <summary>
	/// The grayout is cleared first because SetRecipeId, CheckLevel and CheckCoin can only set it.
	/// The tab visuals are then swapped so tab 1 is in front, bright and not tappable, and the
	/// material list slides in again.
	/// </summary>
	void TriggerSelectRecipe1()
	{		
		ConfirmGrayout.Grayout(false);

		SetRecipeId(0);
		CheckLevel();
		CheckCoin();

		Recipe1Obj.GetComponent<Collider>().enabled = false;
		Recipe2Obj.GetComponent<Collider>().enabled = true;
		Recipe1Color.SetBrightness(1.0f);
		Recipe2Color.SetBrightness(0.5f);
		TransformHelper.SetLocalPositionZ (Recipe1Obj.transform, TabFlont_ZPos);
		TransformHelper.SetLocalPositionZ (Recipe2Obj.transform, TabBack_ZPos);
		itemParentSlideIn.OnActivated();
	}

	/// <summary>
	/// This mirrors TriggerSelectRecipe1 for recipe index 1, putting tab 2 in front.
	/// </summary>
	void TriggerSelectRecipe2()
	{
		ConfirmGrayout.Grayout(false);

		SetRecipeId(1);
		CheckLevel();
		CheckCoin();

		Recipe1Obj.GetComponent<Collider>().enabled = true;
		Recipe2Obj.GetComponent<Collider>().enabled = false;
		Recipe1Color.SetBrightness(0.5f);
		Recipe2Color.SetBrightness(1.0f);
		TransformHelper.SetLocalPositionZ (Recipe1Obj.transform, TabBack_ZPos);
		TransformHelper.SetLocalPositionZ (Recipe2Obj.transform, TabFlont_ZPos);
		itemParentSlideIn.OnActivated();
	}

	void SetRecipeId(int recipeId)
	{
		// Asking again for the recipe already shown returns early, leaving the icons and the
		// grayout state as they are.
		if(lastSelectRecipeId == recipeId) {
			return;
		}

		lastSelectRecipeId = recipeId;

		/// set
		selectEvoRecipeMaster = evolvedMaster.GetEvoMaster(recipeId);
		// The recipe has four material slots, each an id and a count. Slot i drives
		// ItemObjects[i], so ItemObjects needs at least four entries.
		var evoMaterials = new List<UserItemModel>();
		evoMaterials.Add(new UserItemModel(selectEvoRecipeMaster.evoMaterial1,selectEvoRecipeMaster.evoMaterialCount1));
		evoMaterials.Add(new UserItemModel(selectEvoRecipeMaster.evoMaterial2,selectEvoRecipeMaster.evoMaterialCount2));
		evoMaterials.Add(new UserItemModel(selectEvoRecipeMaster.evoMaterial3,selectEvoRecipeMaster.evoMaterialCount3));
		evoMaterials.Add(new UserItemModel(selectEvoRecipeMaster.evoMaterial4,selectEvoRecipeMaster.evoMaterialCount4));

		for(int i=0;i<4;i++)
		{
			UserItemModel evoMaterial = evoMaterials[i];

			// A slot whose id or count is zero is hidden.
			if(evoMaterial.itemId!=0 && evoMaterial.count!=0)
			{
				ItemObjects[i].SetActive(true);

				PrefabInPrefab itemPrefabInPrefab;
				GameObjectHelper.GetComponent<PrefabInPrefab>(ItemObjects[i], out itemPrefabInPrefab);

				var commonIconCtrl = itemPrefabInPrefab.GetComponentInChildren<CommonIconController>();
				int ownedCount = SingletonMonoBehaviour<UserManager>.Instance.User.GetItemCount(evoMaterial.itemId);
				commonIconCtrl.Setup(evoMaterial.itemId, evoMaterial.count, (Action<PlayerUnitModel>)null);
				// When the required count exceeds the owned count, the icon is grayed, the
				// shortage mark is shown and the confirm button is grayed.
				if(evoMaterial.count > SingletonMonoBehaviour<UserManager>.Instance.User.GetItemCount(evoMaterial.itemId))
				{
					commonIconCtrl.ActiveOption(CommonIconController.CommonIconOption.GrayOut, true);
					commonIconCtrl.ActiveOption(CommonIconController.CommonIconOption.CountShortage, true);
					ConfirmGrayout.Grayout(true);
				}
				else
				{
					commonIconCtrl.ActiveOption(CommonIconController.CommonIconOption.CountShortage, false);
					commonIconCtrl.ActiveOption(CommonIconController.CommonIconOption.DefaultColor, true);
				}
				// The text is shown as required(owned), with owned capped at 9999. Needing 3 while
				// owning 12000 shows "3(9999)".
				commonIconCtrl.SetCountText(string.Format("{0}({1})",evoMaterial.count,Mathf.Min(ownedCount,9999)));
				// レイヤーを変更する
				commonIconCtrl.SetLayer(1,"Menu");
			}
			else
			{
				ItemObjects[i].SetActive(false);
			}
		}
	}

	//--------------------------------------
	//	evolve
	//--------------------------------------
	void TriggerItems()
	{
		// Collects the non-zero material ids of the selected recipe and opens the item box
		// filtered to exactly those ids. ZeroRemove is turned off so materials with a count of
		// zero still appear.
		var evolvedMaster = SingletonMonoBehaviour<UnitManager>.Instance.GetEvolvedUnit(baseUnit.unitId);
		var itemBoxManager = SingletonMonoBehaviour<GameRuleManager>.Instance.itemBoxManager;

		var itemIds = new List<int>();
		Action<int> addItemId = (int id) => {
			if (id != 0) {
				itemIds.Add (id);
				SingletonMonoBehaviour<UserManager>.Instance.User.AddItemCount (id, 0); // unknown になるように所持数0で追加する.
			}
		};
		addItemId(selectEvoRecipeMaster.evoMaterial1);
		addItemId(selectEvoRecipeMaster.evoMaterial2);
		addItemId(selectEvoRecipeMaster.evoMaterial3);
		addItemId(selectEvoRecipeMaster.evoMaterial4);

		itemBoxManager.ZeroRemove = false;
		itemBoxManager.SetItemBox (ItemBoxManager.ItemBoxCondition.IdList, itemIds.ToList ());

		Navigation.PushView (MenuFactory.CreateItemBoxView);
	}

	/// <summary>
	/// Appends a newline and the item's name with its count, but only when the id is non-zero and
	/// the count is positive.
	/// </summary>
	void toItemText(int materialId, int materialCount,  ref string text)
	{
		if (materialId != 0 && materialCount > 0) 
		{
			text += "\n";
			text +=  SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(materialId).GetNameWithCount(materialCount, true);
		}
	}

	/// <summary>
	/// Builds the confirmation text with one line per material. On Yes, it requests the evolve for
	/// the base unit with lastSelectRecipeId. When the response arrives, loading is hidden and
	/// Routine_Evolve runs as an observable. FinishRequest is called only after that coroutine
	/// completes. No does nothing.
	/// </summary>
	public void TriggerEvolve()
	{
		if(null != evolveRequest)
		{
			return;
		}

		string message = TextHelper.Get (18030);
		message += "\n";

		toItemText(selectEvoRecipeMaster.evoMaterial1, selectEvoRecipeMaster.evoMaterialCount1, ref message);
		toItemText(selectEvoRecipeMaster.evoMaterial2, selectEvoRecipeMaster.evoMaterialCount2, ref message);
		toItemText(selectEvoRecipeMaster.evoMaterial3, selectEvoRecipeMaster.evoMaterialCount3, ref message);
		toItemText(selectEvoRecipeMaster.evoMaterial4, selectEvoRecipeMaster.evoMaterialCount4, ref message);

		DialogHelper.ShowYesNo (TextHelper.Get(18029), message,		
		() => {
			//" 確認された進化処理を行う."
			evolveRequest = 
				WWWHelper.RequestEvolve (baseUnit.id, lastSelectRecipeId)
				.Do(_=>SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading())
				.SelectMany(Observable.FromCoroutine(Routine_Evolve))
				.Subscribe(
				_=>{
					evolveRequest = null;
					SingletonMonoBehaviour<SaveManager>.Instance.FinishRequest();
				},

				(System.Exception baseEx) => {
					// On error only the guard is cleared, so the user can try again.
					evolveRequest = null;
				});
		}, 
		() => {
		});
	}

	/// <summary>
	/// Runs the effect sequence as a series of steps. Each step waits on isNeedWait, which a
	/// callback clears, and the flag is set back to true before the next step. The order is: fade
	/// out while hiding the global UI, then the first effect, then the evolved-unit effect, then
	/// fade back, restore the UI and navigate back.
	/// </summary>
	IEnumerator Routine_Evolve() 
	{
		var evolvedMaster = SingletonMonoBehaviour<UnitManager>.Instance.GetEvolvedUnit(baseUnit.unitId);
		bool isNeedWait = true;
		ScreenEffectController eff01 = null;
		
		SingletonMonoBehaviour<OverlayManager>.Instance.Fadeout(()=> {
			MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.GlobalUIVisible = false;
			FakeDeactivated();			
			isNeedWait = false;
		});

		yield return new WaitForSeconds(1.0f);
		// Waits at least one second and also until the fade-out callback has run.
		while(isNeedWait) {yield return null;}
		isNeedWait = true;

		SingletonMonoBehaviour<SoundManager>.Instance.StopMusic();

		SingletonMonoBehaviour<OverlayManager>.Instance.HideFader();

		UserModel user = SingletonMonoBehaviour<UserManager>.Instance.User;

		eff01 = MonoBehaviourSubInstanceOf<MenuSceneController,MenuUIManager>.Instance.ShowScreenEffect("screen_effect_evolution_01",
			(obj) => {
				var evo01 = obj.GetComponent<ScreenEffectEvolution01Controller>();
				evo01.Setup(baseUnit.Master, this.lastSelectRecipeId);

				// This invisible dialog catches taps and calls finish on the effect. It is hidden
				// in the effect's completion callback.
				var invisibleDialog = DialogHelper.ShowInvisible();
				invisibleDialog.OnClick += ()=>{
					evo01.finish();
				};
			},
			()=>{
				isNeedWait = false;
				DialogHelper.Hide(null);
			}, 
			true,
			600.0f
		);
		while(isNeedWait) {yield return null;}
		isNeedWait = true;

		// This runs only after the first effect has reported completion.
		eff01.Hide();

		ScreenEffectController eff03 = null;


		eff03 = MonoBehaviourSubInstanceOf<MenuSceneController,MenuUIManager>.Instance.ShowScreenEffect("screen_effect_evolution_03",
			(obj) => {
				var evo03 = obj.GetComponent<ScreenEffectEvolution03Controller>();
				// Uses the evolved master fetched at the top of the coroutine, so this effect
				// shows the new form.
				evo03.Setup(evolvedMaster);
			},
			()=>{
				isNeedWait = false;
			}, 
			false,
			200.0f
		);
		while(isNeedWait) {yield return null;}
		isNeedWait = true;

		eff03.Hide();

		// Any remaining dialogs are hidden while the screen is faded out, before fading back in.
		SingletonMonoBehaviour<OverlayManager>.Instance.Fadeout(()=> {
			SingletonMonoBehaviour<DialogManager>.Instance.Hide((System.Action)null);
			eff03.Hide();
			SingletonMonoBehaviour<OverlayManager>.Instance.Fadein();
			isNeedWait = false;
		});

		while(isNeedWait) {yield return null;}
		isNeedWait = true;

		MonoBehaviourSubInstanceOf<MenuSceneController,MenuUIManager>.Instance.GlobalUIVisible = true;

		// This restores the view after the earlier FakeDeactivated, then waits briefly before
		// leaving the screen.
		FakeActivated();
		yield return new WaitForSeconds(0.5f);
		Navigation.TriggerBack ();
	}

	void DrawDebugMenu()
	{
		if(GUILayout.Button("start evolve test")) {
			// Plays the sequence directly, with no request and no FinishRequest.
			StartCoroutine(Routine_Evolve());
		}
	}
}
