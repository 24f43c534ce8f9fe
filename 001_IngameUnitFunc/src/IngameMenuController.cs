/*
 * Builds an in-game menu of two swipeable pages: drop summary and unit group for a sector result,
 * or drop summary and mission list during play. Both entry points first call Setup, which stores
 * the models, close callback and layer setter and subscribes to the swipe layout's page events.
 * They then instantiate the page prefabs and give them to the layout, starting at page 0. Each
 * page is activated and set up by hand, and then LayerSetter is applied to it.
 */
using System;
using UnityEngine;

public class IngameMenuController : MenuViewController
{
	[SerializeField]
	private PrefabInPrefab
		uiSwipeLayoutPrefab;

	private UISwipeLayout1Controller 
		uiSwipeLayout;

	////////////////////

	[SerializeField]
	private IngameMenuDropViewController
		dropViewPrefab;

	private IngameMenuDropViewController
		dropView;

	////////////////////

	[SerializeField]
	private IngameMenuUnitViewController
		unitViewPrefab;

	private IngameMenuUnitViewController
		unitView;

	////////////////////

	[SerializeField]
	private IngameMenuMissionViewController
		missionViewPrefab;

	private IngameMenuMissionViewController
		missionView;

	////////////////////

	private System.Action onClose;

	/// <summary>
	/// Applied to each page's GameObject after that page is set up.
	/// </summary>
	private Action<GameObject>
		LayerSetter;

	private IngameUnitGroup
		unitGroup;

	private IngameProgressModel
		progress;

	////////////////////

	protected override float MenuOutDuration
	{
		get { return 0.0f; }
	}

	////////////////////
	
	public void SetupForSectorResult(IngameProgressModel _progress, IngameUnitGroup _unitGroup, System.Action _onClose, Action<GameObject> _LayerSetter)
	{
		Setup(_progress, _unitGroup, _onClose, _LayerSetter);

		dropView = dropViewPrefab.Instantiate<IngameMenuDropViewController>();
		unitView = unitViewPrefab.Instantiate<IngameMenuUnitViewController>();

		// The drop page is index 0, so it is shown first.
		uiSwipeLayout.Setup(new[] { dropView.gameObject, unitView.gameObject }, 0);

		// この処理は通常手順では呼ばれないので、
		// このタイミング個別に実装する。

		dropView.OnActivated(null);
		// OnActivated must come before Setup, because it locates the drop summary component that
		// Setup forwards the progress to.
		dropView.Setup(progress);
		LayerSetter(dropView.gameObject);

		unitView.OnActivated(null);
		unitView.Setup(unitGroup);
		LayerSetter(unitView.gameObject);
	}

	public void SetupForIngame(IngameProgressModel _progress, IngameUnitGroup _unitGroup, System.Action _onClose, Action<GameObject> _LayerSetter)
	{
		Setup(_progress, _unitGroup, _onClose, _LayerSetter);
		
		dropView = dropViewPrefab.Instantiate<IngameMenuDropViewController>();
		missionView = missionViewPrefab.Instantiate<IngameMenuMissionViewController>();

		uiSwipeLayout.Setup(new[] { dropView.gameObject, missionView.gameObject }, 0);

		// この処理は通常手順では呼ばれないので、
		// このタイミング個別に実装する。
		
		dropView.OnActivated(null);
		dropView.Setup(progress);
		LayerSetter(dropView.gameObject);

		// The mission list is filled only when StagePrepare has a sector; the page is layered
		// either way.
		var sectorWrap = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.sector;

		if(sectorWrap != null)
		{
			missionView.Setup(SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.XquestSectorId, _progress.PlayerQuestState.startTime);
		}

		LayerSetter(missionView.gameObject);
	}

	private void Setup(IngameProgressModel _progress, IngameUnitGroup _unitGroup, System.Action _onClose, Action<GameObject> _LayerSetter)
	{
		onClose = _onClose;

		progress = _progress;
		unitGroup = _unitGroup;
		LayerSetter = _LayerSetter;

		// Fetches the swipe layout from its embedded prefab; both entry points need it before
		// calling uiSwipeLayout.Setup.
		uiSwipeLayout = uiSwipeLayoutPrefab.GetComponentFromChild<UISwipeLayout1Controller>();

		uiSwipeLayout.SwipeController.OnActivate += OnActivated;
		uiSwipeLayout.SwipeController.OnDeactivate += OnDeactivated;
	}

	private void OnActivated(int index)
	{
		switch(index)
		{
			case 0:
				break;

			case 1:
				break;
		}
	}

	private void OnDeactivated(int index)
	{
		switch(index)
		{
			case 0:
				break;

			case 1:
				break;
		}
	}

	/// <summary>
	/// Pops this view from Navigation when there is one and otherwise destroys its own object.
	/// onClose then runs in both cases, so a SetupFor method must have been called first.
	/// </summary>
	private void OnClickCloseButton()
	{
		if(Navigation != null)
		{
			Navigation.PopView();
		}
		else
		{
			Destroy(this.gameObject);
		}

		onClose();
	}
}
