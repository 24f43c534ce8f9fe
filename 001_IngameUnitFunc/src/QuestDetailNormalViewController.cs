/*
 * Builds the detail screen for the selected normal quest: name, sector icon, bonus text and one
 * scrolling banner per sector. While it creates the banners, it collects the sectors' capture
 * codes into a pipe-separated string and passes it to CaptureSdkHelper.GetRecommendPage. When
 * activated during the QuestMission1 tutorial, it starts a tutorial step aimed at the second
 * sector's start button and leaves that step on the first deactivation. Sector callbacks work as
 * in the event and tech views, except that the mission dialog also receives whenStart.
 */
using System.Collections.Generic;

using UnityEngine;

using UniRx;

public class QuestDetailNormalViewController : MenuViewController {

    // ---- スクロールエリアの管理
    const int bannerSize=100;

	[SerializeField]
    private ShadowTextController nameLabel;
	[SerializeField]
	private TextMesh bonus;
	[SerializeField]
	private GameObject content;
	[SerializeField]
	private tk2dUIScrollableArea area;
	[SerializeField]
    private tk2dSlicedSprite sectorBack;
	[SerializeField]
    private tk2dSprite iconSprite;
    /// <summary>
    /// Kept so OnActivated can reach a sector banner's start button for the tutorial.
    /// </summary>
    List<QuestSelect.QuestSectorController> uiSectors;


    public override void OnCreate() {
		var questModel = SingletonMonoBehaviour< GameRuleManager >.Instance.QuestSelect.activeQuest;

        //タイトルとバナー
		nameLabel.Text = nameLabel.Text = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.activeQuest.name;

		// デフォルトアイコンが入る
		var sectorIconId = SingletonMonoBehaviour< MasterManager >.Instance.QuestSectorMasters[SingletonMonoBehaviour< GameRuleManager>.Instance.QuestSelect.activeQuest.sectorId][0].iconId;
		BundleSpriteSwitcher.AddComponentTo(this.iconSprite).SwitchForSingleSprite( ResourceHelper.GetQuestIconName(sectorIconId) );
		GameObjectHelper.SetSortingOrderRecursively(this.iconSprite.gameObject, 13 );

		if( questModel.bonus == null){
			bonus.text =string.Empty;
		}else{
			bonus.text = questModel.bonus.bonusText + "     " + questModel.bonus.remainText;
		}

        // スクロールエリアの作成
        int nowPos = 0;
        int nowSectorIndex = 0;
        uiSectors = new List<QuestSelect.QuestSectorController>();
        string patternCodes = "";

        foreach ( QuestList.SectorModel sector in  SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.activeQuest.sectors ) {

            // 結合処理
            QuestSelect.QuestSectorController ui = UIFactory.CreateQuestSector(
                this.content,
                sector,
                nowPos,
                this.whenMission,
                this.whenStart
            );

            uiSectors.Add( ui );

            nowPos += bannerSize;
            nowSectorIndex++;

            if (CaptureCodeModel.getCodeFromSectoreId(sector.id) != null) {
                // Each code gets a separator in front of it, so codes A and B build |A|B; the
                // first character is cut below, which leaves A|B.
                patternCodes += "|" + CaptureCodeModel.getCodeFromSectoreId(sector.id);
            }
        }

        // Trimmed only when something longer than the separator was appended; with no codes the
        // empty string is passed on unchanged.
        if (patternCodes.Length > 1) {
            patternCodes = patternCodes.Substring(1);
        }

        CaptureSdkHelper.GetRecommendPage(patternCodes);


        // エリアのコンテンツサイズを設定.
        this.area.ContentLength = Mathf.Max(0, nowPos);

        // 背景の下部分をあまってる部分に併せて伸ばす.
        var newDimensions = this.sectorBack.dimensions;
        newDimensions.y = newDimensions.y + SingletonMonoBehaviour<ScreenManager>.Instance.IncreasedHeight;
        this.sectorBack.dimensions = newDimensions;

    }


    public override void OnActivated( System.Action whenFinished ) {



		// チュートリアルで通常のスクロールエリアの所に飛んできた場合.
		if ( SingletonMonoBehaviour<UserManager>.Instance.User.tutorialId == (int)MenuUIManager.TutorialId.QuestMission1 ) {
            // Targets uiSectors[1], so the quest must have at least two sectors while this
            // tutorial id is active.
            SingletonMonoBehaviour<GameRuleManager>.Instance.tutorialStep = new Tutorial.TutorialStepAnyButtonTap(
				SingletonMonoBehaviour<UserManager>.Instance.User.tutorialId,
				1.5f,
                MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ViewCamera.GetComponent<Camera>(),
                uiSectors[1].StartBtnObj.gameObject
            );
            SingletonMonoBehaviour<GameRuleManager>.Instance.tutorialStep.Enter().ToObservable().Subscribe();
            // Only the first deactivation after this activation ends the tutorial step.
            this.DeactivateStream.First().Subscribe( _ => {
                SingletonMonoBehaviour<GameRuleManager>.Instance.ExitTutorialStep();
			} );
		}

		
        base.OnActivated( whenFinished );

    }

    public override void OnDeactivated( System.Action _onDeactivatedComplete ) {
        
		base.OnDeactivated( _onDeactivatedComplete );

    }

    /// <summary>
    /// Unlike the event and tech views, this view passes whenStart to the mission dialog as its
    /// last argument.
    /// </summary>
    void whenMission( QuestList.SectorModel model ) {

        // ミッションダイアログの表示.
        SingletonMonoBehaviour<DialogManager>.Instance.ShowMissonDialog(
            model.GetXquestSectorId(),
            SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst,
	        false,
			null,
	        this.whenStart
        );

    }

    void whenStart( QuestList.SectorModel model ) {

        // 選択したクエストを記録しておく
        SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.selectSector = model;

		int supportNpcId = model.GetBlock().supportId;
        // supportId 0 leads to support selection; any other value is stored as the fixed support
        // NPC, and the start view is pushed directly.
        if ( supportNpcId == 0 ) {
            this.navigation.PushView( MenuFactory.CreateQuestSelectSupportView );
        }
        else {
            SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.supportNpcId = supportNpcId;
            this.navigation.PushView( MenuFactory.CreateQuestStartView );
        }

    }
    void TriggerStart() {
        
		this.navigation.PushView( MenuFactory.CreateQuestSelectSupportView );

    }

    void OnCreateHeader(GameObject menuHeaderObj) {
        MenuTitleCotroller titleCtrl = GameObjectHelper.GetComponent<MenuTitleCotroller>( menuHeaderObj );


        titleCtrl.Setup( "nomal_dungeon_icon_01",TriggerBack, -10.0f);
    }


}
