using System.Collections.Generic;
using UniRx;
using UnityEngine;

/// <summary>
/// The story list of the scenario mode for one category: one row a story, in the order given; a tap
/// plays the story in the theater dialog.
/// </summary>
public class StoryListView : MenuViewController
{
	private const int ItemTop = 90;
	private const int ItemHeight = 120;

	[SerializeField]
	private GameObject listAnchor;
	[SerializeField]
	private tk2dUIScrollableArea scrollArea;

	public Types.TheaterStoryCategory CategoryType { get; set; }

	private readonly List<MenuListItemController> menuListItems = new List<MenuListItemController>();

	public void Setup(List<TheaterStoryMasterModel> stories)
	{
		foreach (var item in menuListItems)
		{
			Destroy(item.gameObject);
		}
		menuListItems.Clear();

		for (int i = 0; i < stories.Count; i++)
		{
			var story = stories[i];
			menuListItems.Add(UIFactory.CreateMenuListItem(listAnchor, i, ItemTop + ItemHeight * i, story.title, () => PlayStory(story.id)));
		}
		if (scrollArea != null)
		{
			scrollArea.ContentLength = ItemTop + ItemHeight * stories.Count;
		}
	}

	private void PlayStory(int storyId)
	{
		SingletonMonoBehaviour<DialogManager>.Instance.Stream_TheaterDialog(storyId)
			.Subscribe(_ => { }, () =>
			{
				foreach (var item in menuListItems)
				{
					item.ResetEffect();
				}
			});
	}

	private void OnCreateHeader(GameObject menuHeaderObj)
	{
		var header = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
		header.Setup(string.Empty, TriggerBack, -10f);
	}
}
