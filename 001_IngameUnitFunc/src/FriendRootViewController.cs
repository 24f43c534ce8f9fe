/*
 * Builds the friend menu's root screen: a navigator character panel and five list entries that
 * each push a friend sub-view. Awake fills the panel, creates the entries and finds the slide
 * controller. Each activation resets entry effects and either slides the list in or, the first
 * time only, plays the list motion with input locked. UpdatePopCount then puts badge counts on the
 * approval and rescue-request entries, taken from the home result or from friendManager depending
 * on which response arrived later. Deactivation slides the list back out.
 */
using UnityEngine;
using UniRx;
using System.Collections;
using System.Collections.Generic;

public class FriendRootViewController : MenuViewController
{
	[SerializeField]
	private GameObject listAnchor;

	[SerializeField]
	private tk2dUIScrollableArea scrollArea;

	[SerializeField]
	private TextMesh navigatorMessage;

	[SerializeField]
	private TextMesh navigatorName;

	[SerializeField]
	private tk2dSprite navigatorSprite;

	[SerializeField]
	private tk2dSprite navigatorFaceSprite;

	// ------------------------------
	List<MenuListItemController> menuListItems = new List<MenuListItemController>();
	UISlideController slide;

	/// <summary>
	/// False until the first list motion completes; from then on, activations use the slide cut-in
	/// instead.
	/// </summary>
	bool isListSetupFinish;

	// Awake
	void Awake()
	{
		SettingNavigator();
		CreateList();

		// Looked up after CreateList has parented the entries to listAnchor; OnDeactivated and
		// Routine_AfterActivated both need it.
		if(slide == null) slide = GameObjectHelper.GetComponent<UISlideController>(listAnchor);
	}

	// OnCreate
	public override void OnCreate ()
	{
		MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.MenuHeader.SetTitle("frd_select_icon_01");
	}

	// OnActivate
	public override void OnActivated (System.Action whenFinished)
	{
		// whenFinished is called before the coroutine starts, so the navigation transition
		// completes without waiting for the list motion.
		System.Action afterActivated = () =>
		{
			Util.Invoke(whenFinished);

			Observable.FromCoroutine(Routine_AfterActivated).Subscribe();
		};

		base.OnActivated(afterActivated);
	}
	
	private IEnumerator Routine_AfterActivated()
	{
		foreach (MenuListItemController item in menuListItems) item.ResetEffect();

		if (isListSetupFinish)
		{
			// Later activations slide the list in from an offset of 700 on x.
			slide.StartCutin(new Vector3(700f, 0, 0), Constants.MenuInDuration);
		}

		if (!isListSetupFinish)
		{
			// Input stays locked from here until the nested list motion has been stepped to its
			// end and the flag is set.
			InputManager.Instance.LockInput();

			// menu start list motion
			IEnumerator MenuStart = Routine_MenuStart();
			while(MenuStart.MoveNext()) yield return MenuStart.Current;
			isListSetupFinish = true;

			InputManager.Instance.UnlockInput();
		}
		
		// Badge counts are refreshed on every activation, after any first-time motion.
		UpdatePopCount();
	}

	//
	public override void OnDeactivated(System.Action whenFinished)
	{
		// Mirrors the cut-in: slides the list back out by 700 on x while the base deactivation
		// runs.
		slide.StartCutout(new Vector3(700f, 0, 0), Constants.MenuOutDuration);
		base.OnDeactivated(whenFinished);
	}

	//
	void Update()
	{
		// downloadingの時はずっと黒い表示から動かないので、演出をカットする
		if (DialogManager.Instance.IsHiding)
		{
			// Runs every frame for as long as DialogManager reports IsHiding.
			foreach (MenuListItemController item in menuListItems) item.ResetEffect();
		}
	}
	
	// ------------------------------
	public void SettingNavigator()
	{
		navigatorName.text = MasterManager.Instance.GetTextMaster(20000);
		// The message text is passed through StringHelper.InsertReternForMultiLine before display.
		navigatorMessage.text = StringHelper.InsertReternForMultiLine(MasterManager.Instance.GetTextMaster(20001), 10);

        // アイコンの設定
        string CharacterIDNormal = "story_chara_001";
        // For example, the face sprite name becomes "story_chara_001_smile"; both sprites come
        // from the collection derived from the normal ID.
        string CharacterIDSmile = CharacterIDNormal + "_smile";
        string npcBundleCollectionName = ResourceHelper.GetNpcSpriteCollectionName(CharacterIDNormal);

        BundleSpriteSwitcher.AddComponentTo(navigatorSprite).SwitchJust(npcBundleCollectionName, CharacterIDNormal);

        // Facsの設定
        NpcMasterModel param = MasterManager.Instance.GetNpcMaster(1);
        Vector2 FacesPosition = new Vector2(param.faceX, param.faceY);
        // The face sprite is placed at the NPC master's faceX/faceY, with a z of -1 to separate it
        // in depth from the body sprite.
        navigatorFaceSprite.gameObject.transform.localPosition = new Vector3(param.faceX, param.faceY, -1);
        BundleSpriteSwitcher.AddComponentTo(navigatorFaceSprite).SwitchJust(npcBundleCollectionName, CharacterIDSmile);
    }
	
	void CreateList()
	{
		int offsetX = 120;
		int contentWidth = 800;
		// Starts at -1 so the pre-increments give the entries indices 0 to 4.
		int index = -1;
		
		// 新しいリスト生成
		menuListItems.Add(UIFactory.CreateMenuListItem(listAnchor, ++index, contentWidth, "フレンド一覧", TriggerList));
		menuListItems.Add(UIFactory.CreateMenuListItem(listAnchor, ++index, contentWidth, "フレンド検索", TriggerSearch));
		menuListItems.Add(UIFactory.CreateMenuListItem(listAnchor, ++index, contentWidth, "フレンド承認", TriggerConsent));
		menuListItems.Add(UIFactory.CreateMenuListItem(listAnchor, ++index, contentWidth, "救助要請一覧", TriggerRescue));
		menuListItems.Add(UIFactory.CreateMenuListItem(listAnchor, ++index, contentWidth, "救助確認", TriggerLog));

		int count = 0;
		foreach (var m in menuListItems)
		{
			if (m.gameObject.activeSelf)
			{
				count++;
			}
		}
		
		// Only active entries count toward the scroll length: with all five active it is 5 * 120 +
		// 40 = 640.
		scrollArea.ContentLength = count * offsetX + 40;
	}
	
	IEnumerator Routine_MenuStart()
	{
		// Waits 0.2 seconds, then steps Routine_ListMotion over the entries and yields each of its
		// values in turn.
		yield return new WaitForSeconds(0.2f);

		IEnumerator ListMotion = Routine_ListMotion(menuListItems, listAnchor.transform, new Vector3(0,-90,0));
		while(ListMotion.MoveNext()) yield return ListMotion.Current;
	}


	// ------------------------------
	public void UpdatePopCount()
	{
		// Both counts stay 0 when neither source provides data.
		int popCountReqFriend = 0;
		int popCountReqRescue = 0;

		//historyでは「0」のことがあるので[ホーム画面起因でレスポンスが返ってくる]をすべてクリアした後なら件数0で優先して良い
        if (
				(SubInstanceOf<MenuSceneController, MenuManager>.Instance.friendResult.LastReceive <= SubInstanceOf<MenuSceneController, MenuManager>.Instance.homeResult.LastReceive)
			)
		{
			// Reached when the friend response is not newer than the home response; a null
			// HomeResult leaves both counts at 0.
			if(SubInstanceOf<MenuSceneController, MenuManager>.Instance.HomeResult != null)
			{
				popCountReqFriend = SubInstanceOf<MenuSceneController, MenuManager>.Instance.HomeResult.frequest;
				popCountReqRescue = SubInstanceOf<MenuSceneController, MenuManager>.Instance.HomeResult.frescue;


				if(popCountReqFriend > 0)
				{
					// 「件数あり」だと最新状態が分からないので History側をクリアする
					SubInstanceOf<MenuSceneController, MenuManager>.Instance.friendResult.clear();
				}
			}
		}
		else
		{
			// フレンド: 検索しかしていない場合は「前回居た時の取得結果のままだがそんなデータは無い」ので履歴系はスルー
	        if (GameRuleManager.Instance.friendManager != null)
	        {
	            // Otherwise the counts are the sizes of friendManager's requests and rescues
	            // lists, or 0 if friendManager is null.
	            popCountReqFriend = GameRuleManager.Instance.friendManager.requests.Count;
	            popCountReqRescue = GameRuleManager.Instance.friendManager.rescues.Count;
	        }
		}

        // Entry 2 is the approval entry and entry 3 the rescue-request entry, as created in
        // CreateList.
        menuListItems[2].ShowCount(popCountReqFriend);
        menuListItems[3].ShowCount(popCountReqRescue);
    }

	// ------------------------------
	// 一覧で使うボタンたち
	void TriggerList()
	{
		// Each trigger pushes the matching sub-view from MenuFactory; they are wired to the
		// entries in CreateList.
		Navigation.PushView(MenuFactory.CreateFriendListView);
	}
	
	void TriggerSearch()
	{
		Navigation.PushView(MenuFactory.CreateFriendSearchView);
	}

	void TriggerConsent()
	{
		Navigation.PushView(MenuFactory.CreateFriendConsentView);
	}

	void TriggerRescue()
	{
		Navigation.PushView(MenuFactory.CreateFriendRescueView);
	}

	void TriggerLog()
	{
		Navigation.PushView(MenuFactory.CreateFriendRescueLogView);
	}
}
