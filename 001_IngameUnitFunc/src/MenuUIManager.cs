using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The menu scene's UI around the screens: global tab, header, background, user status panel and
/// the two cameras (on the menu scene object), plus the menu UIs opened over the screens (unit
/// detail, purchase, map making, selling, screen effects). A menu UI is a prefab of the menu
/// folder, made under the UI root and closed through HideMenuUI with its Id.
/// </summary>
public class MenuUIManager : MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>
{
	/// <summary>Tutorial steps the menu UI waits for.</summary>
	public enum TutorialId
	{
		QuestMission1 = Defs.TutorialStepId.Quest4130,
	}

	[SerializeField]
	private GameObject globalUIObj;
	[SerializeField]
	private GameObject globalTabObj;
	[SerializeField]
	private GameObject menuHeaderObj;
	[SerializeField]
	private GameObject menuBgObj;
	[SerializeField]
	private GameObject userStatusPanelObj;
	[SerializeField]
	private GameObject uiRoot;
	[SerializeField]
	private tk2dCamera viewCamera;
	[SerializeField]
	private tk2dCamera uiCamera;

	readonly Dictionary<int, MenuUIController> menuUIs = new Dictionary<int, MenuUIController>();
	int lastId;
	bool globalTabLock;

	public GlobalTabController GlobalTab { get; private set; }
	public MenuHeaderController MenuHeader { get; private set; }
	public UIOnOffController MenuBgInOut { get; private set; }
	/// <summary>Camera of the screens.</summary>
	public tk2dCamera ViewCamera { get { return viewCamera; } }
	/// <summary>Camera of the global UI.</summary>
	public tk2dCamera UICamera { get { return uiCamera; } }

	/// <summary>While true, the global tab ignores taps.</summary>
	public bool GlobalTabLock
	{
		get { return globalTabLock; }
		set
		{
			globalTabLock = value;
			if (GlobalTab != null)
			{
				GlobalTab.GlobalTabLock(value);
			}
		}
	}

	/// <summary>Shows or hides the global UI (tab, header, status panel).</summary>
	public bool GlobalUIVisible
	{
		get { return globalUIObj == null || globalUIObj.activeSelf; }
		set
		{
			if (globalUIObj != null)
			{
				globalUIObj.SetActive(value);
			}
		}
	}

	void Awake()
	{
		GlobalTab = GameObjectHelper.GetComponent<GlobalTabController>(globalTabObj);
		MenuHeader = GameObjectHelper.GetComponent<MenuHeaderController>(menuHeaderObj);
		MenuBgInOut = GameObjectHelper.GetComponent<UIOnOffController>(menuBgObj);
		if (uiRoot == null)
		{
			uiRoot = gameObject;
		}
	}

	/// <summary>
	/// Places the object at the offset from the user status panel.
	/// </summary>
	public void SetUIPositionByUserStatusPanel(GameObject obj, Vector3 offset)
	{
		if (userStatusPanelObj == null)
		{
			return;
		}
		obj.transform.position = userStatusPanelObj.transform.position + offset;
	}

	// ---- menu UIs

	/// <summary>
	/// Makes the menu UI from the prefab of that name; null without the prefab. A MenuUIController
	/// gets an Id for HideMenuUI; other overlays close themselves.
	/// </summary>
	T ShowMenuUI<T>(string name) where T : Component
	{
		var prefab = GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath(name));
		if (prefab == null)
		{
			return null;
		}
		var obj = GameObjectHelper.Instantiate(prefab);
		obj.transform.parent = uiRoot.transform;
		var ui = GameObjectHelper.GetComponent<T>(obj);
		if (ui == null)
		{
			Destroy(obj);
			return null;
		}
		var menuUI = ui as MenuUIController;
		if (menuUI != null)
		{
			menuUI.Id = ++lastId;
			menuUIs[menuUI.Id] = menuUI;
			menuUI.OnAppear();
		}
		return ui;
	}

	/// <summary>
	/// Closes the menu UI with the Id; whenEnd runs in any case.
	/// </summary>
	public void HideMenuUI(int id, Action whenEnd)
	{
		MenuUIController ui;
		if (menuUIs.TryGetValue(id, out ui))
		{
			menuUIs.Remove(id);
			if (ui != null)
			{
				ui.OnDisappear();
				Destroy(ui.gameObject);
			}
		}
		Util.Invoke(whenEnd);
	}

	/// <summary>
	/// Unit detail; isScreenBack adds the back button over the whole screen.
	/// </summary>
	public UnitDetailUIController ShowUnitDetail(PlayerUnitModel model, bool isScreenBack = false, Action action = null)
	{
		var ui = ShowMenuUI<UnitDetailUIController>("UnitDetailUI");
		if (ui != null)
		{
			ui.Setup(model, action);
			if (isScreenBack)
			{
				ui.ShowScreenBackButton();
			}
		}
		return ui;
	}

	/// <summary>Unit detail that swipes through the units, from the target.</summary>
	public UnitDetailUIController ShowUnitDetail(IList<PlayerUnitModel> units, int target, bool isScreenBack, Action action)
	{
		var ui = ShowMenuUI<UnitDetailUIController>("UnitDetailUI");
		if (ui != null)
		{
			ui.SetupWithTopSwipe(units, target, action);
			if (isScreenBack)
			{
				ui.ShowScreenBackButton();
			}
		}
		return ui;
	}

	/// <summary>Unit detail of another player's unit: no favourite button.</summary>
	public UnitDetailUIController ShowUnitDetailWithoutFav(PlayerUnitModel model, Action action = null)
	{
		var ui = ShowMenuUI<UnitDetailUIController>("UnitDetailUI");
		if (ui != null)
		{
			ui.Setup(model, action);
			ui.FavStateCustom(false, false);
		}
		return ui;
	}

	/// <summary>Unit detail from the master (library).</summary>
	public UnitDetailUIController ShowUnitDetailMaster(UnitMasterModel master)
	{
		var ui = ShowMenuUI<UnitDetailUIController>("UnitDetailUI");
		if (ui != null)
		{
			ui.SetupMaster(master, null);
		}
		return ui;
	}

	public UnitDetailUIController ShowUnitDetailMaster(IList<UnitMasterModel> masters, int index)
	{
		var ui = ShowMenuUI<UnitDetailUIController>("UnitDetailUI");
		if (ui != null)
		{
			ui.SetupMasterWithTopSwipe(masters, index, null);
		}
		return ui;
	}

	/// <summary>Units a gacha recommends, each tinted.</summary>
	public UnitDetailUIController ShowUnitDetailRecommend(IList<UnitDetailUIController.RecommendUnitData> units, Action whenEnd)
	{
		var ui = ShowMenuUI<UnitDetailUIController>("UnitDetailUI");
		if (ui != null)
		{
			ui.SetupRecommendUnits(units, whenEnd);
		}
		return ui;
	}

	/// <summary>
	/// The gem shop, with its purchase log and the legal notice page.
	/// </summary>
	public PurchaseUIController ShowPurchase(Action onCompleted)
	{
		var ui = ShowMenuUI<PurchaseUIController>("PurchaseUI");
		if (ui != null)
		{
			ui.Setup(onCompleted, () => ShowPurchaseLog(null), () =>
			{
				SingletonMonoBehaviour<DialogManager>.Instance.ShowWebOpenDialog(SingletonMonoBehaviour<SettingManager>.Instance.Settings.webview_TokushoUrl);
			});
		}
		return ui;
	}

	PurchaseLogUIController ShowPurchaseLog(Action onCompleted)
	{
		var ui = ShowMenuUI<PurchaseLogUIController>("PurchaseLogUI");
		if (ui != null)
		{
			// The log's back button only calls this back, so the log is closed here.
			ui.Setup(() => ui.Hide(onCompleted));
		}
		return ui;
	}

	public MapCreateGaugeUIController ShowMapCreateGauge()
	{
		return ShowMenuUI<MapCreateGaugeUIController>("MapCreateGaugeUI");
	}

	public MapCreateConfirmUIController ShowMapCreateConfirm()
	{
		return ShowMenuUI<MapCreateConfirmUIController>("MapCreateConfirmUI");
	}

	public UnitSellUIController ShowUnitSell()
	{
		return ShowMenuUI<UnitSellUIController>("UnitSellUI");
	}

	/// <summary>
	/// A full-screen effect from the menu prefab of that name under the UI root: onCreate sets it
	/// up, whenEnd runs at its end. posZ is its local depth; isMask is kept for the callers. Null
	/// without the prefab.
	/// </summary>
	public ScreenEffectController ShowScreenEffect(string name, Action<GameObject> onCreate, Action whenEnd = null, bool isMask = true, float posZ = 0f)
	{
		var prefab = GameObjectHelper.GetPrefab(ResourceHelper.GetMenuPrefabPath(name));
		if (prefab == null)
		{
			return null;
		}
		var obj = GameObjectHelper.Instantiate(prefab);
		obj.transform.parent = uiRoot.transform;
		obj.transform.localPosition = new Vector3(0f, 0f, posZ);
		var effect = GameObjectHelper.GetOrAddComponent<ScreenEffectController>(obj);
		effect.WhenEnd = whenEnd;
		Util.Invoke(onCreate, obj);
		return effect;
	}
}
