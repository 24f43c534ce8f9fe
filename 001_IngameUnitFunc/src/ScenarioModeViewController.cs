/*
 * Scenario mode menu whose three buttons each open a story list for one category. Awake binds the
 * first three mode items to the category handlers. SetupStoryList filters TheaterStory masters by
 * category and play state, sorts them and pushes the story list view. Activation resets the
 * effects of open items after the base activation finishes. Deactivation starts sliding the list
 * anchor out by (700, 0, 0) before the base deactivation.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScenarioModeViewController : MenuViewController
{
	[SerializeField] GameObject listAnchor;
	[SerializeField] GameObject[] modeItemObjs;

	MenuListItemController[] menuListItems;
	UISlideController slide;

	void Awake()
	{
		menuListItems = new MenuListItemController[modeItemObjs.Length];
		for (int i = 0; i < modeItemObjs.Length; i++) {
			var modeItemObj = modeItemObjs[i];
			menuListItems[i] = GameObjectHelper.GetComponentWithAssert<MenuListItemController>(modeItemObj);
		}

		this.slide = GameObjectHelper.GetComponent<UISlideController>(listAnchor);

		// modeItemObjs needs at least three entries; items past the third get no handler here.
		menuListItems[0].SetupButtonOnly(this.TriggerStoryView);
		menuListItems[1].SetupButtonOnly(this.TriggerSubStoryView);
		menuListItems[2].SetupButtonOnly(this.TriggerEtcStoryView);
	}
	public override void OnActivated(System.Action whenFinished)
	{
		// whenFinished runs before the effects of open items are reset.
		base.OnActivated( () => {
				whenFinished.Call();
				for (int i = 0; i < modeItemObjs.Length; i++)
				{
					if (menuListItems[i].IsOpen) {
						menuListItems[i].ResetEffect(false);
					}
				}
			}
		);
	}

	public override void OnDeactivated(System.Action whenFinished)
	{
		this.slide.StartCutout(new Vector3(700, 0, 0), Constants.MenuOutDuration, null);

		base.OnDeactivated( whenFinished );
	}

	void TriggerStoryView()
	{
		SetupStoryList(Types.TheaterStoryCategory.Story);
	}

	void TriggerSubStoryView()
	{
		SetupStoryList(Types.TheaterStoryCategory.SubStory);
	}

	void TriggerEtcStoryView()
	{
		SetupStoryList(Types.TheaterStoryCategory.Etc);
	}

	void SetupStoryList(Types.TheaterStoryCategory category)
	{
		var stories = this.GetTheaterStoriesByCategory(category);
		// Ascending by scenarioSortValue.
		stories.Sort((a, b) => (a.scenarioSortValue  - b.scenarioSortValue) );

		this.Navigation.PushView(MenuFactory.CreateStoryListView, (MenuViewController _baseView) => {
			var view = (StoryListView)_baseView;
			// CategoryType is set before Setup receives the stories.
			view.CategoryType = category;
			view.Setup(stories);
		} );
	}
		
	private List<TheaterStoryMasterModel> GetTheaterStoriesByCategory(Types.TheaterStoryCategory categoryType)
	{
		var records = new List<TheaterStoryMasterModel>();
		foreach (var record in SingletonMonoBehaviour<MasterManager>.Instance.TheaterStoryMasters.Values) 
		{
			if (record.scenarioCategory != (int)categoryType) continue;
			// A once-only story that is not Force-triggered is listed only when CanPlayStory finds
			// it played at least once. Every other story in the category is listed.
			if(record.IsOnce && record.triggerType != TheaterStoryTriggerType.Force && CanPlayStory(record.id) == false) continue;
			records.Add(record);
		}
		return records;
	}

	private bool CanPlayStory(int storyId)
	{
		// 一回だけしか読めないストーリーを検査.
		var record = SingletonMonoBehaviour<UserManager>.Instance.User.GetTheaterStory(storyId);
		if(1 <= record.playedCount) return true;
		return false;
	}

	private void OnCreateHeader(GameObject menuHeaderObj)
	{
		var header = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
		header.Setup("scenario_title_01", this.TriggerBack, -10f);
	}

}
