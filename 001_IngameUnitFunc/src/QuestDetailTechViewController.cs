/*
 * Builds the detail screen for the selected tech quest: name, an icon from the tech quest master,
 * an empty bonus label and one score-showing banner per sector. Awake wires the rule button to a
 * text dialog that shows the rule title and body from the tech quest schedule master. Starting a
 * sector always stores the schedule's supportId as the support NPC and goes straight to the start
 * view, with no support selection step.
 */
using System.Collections.Generic;
using UnityEngine;

public class QuestDetailTechViewController : MenuViewController {

    // ---- スクロールエリアの管理
    const int bannerSize=300;

	[SerializeField]
    private ShadowTextController nameLabel;
	[SerializeField]
	private  TextMesh bonus;
	[SerializeField]
	private GameObject content;
	[SerializeField]
	private tk2dUIScrollableArea area;
	[SerializeField]
    private tk2dSlicedSprite sectorBack;
	[SerializeField]
    private tk2dSprite iconSprite;
	[SerializeField]
	private GameObject ruleBtnObj;
	UITouchController ruleBtn;

    private List<QuestSelect.QuestSectorController> uiSectors;
	
	void Awake(){
		ruleBtn=GameObjectHelper.GetComponentWithAssert<UITouchController>(ruleBtnObj);
		ruleBtn.onClick+=TriggerRule;
	}


    public override void OnCreate() {

		var questModel = SingletonMonoBehaviour< GameRuleManager >.Instance.QuestSelect.activeQuest;

        //タイトルとバナー
		nameLabel.Text = nameLabel.Text = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.activeQuest.name;

		// デフォルトアイコンが入る
		var sectorIconId = SingletonMonoBehaviour< MasterManager >.Instance.TechquestMasters[ questModel.id ].iconId;
		BundleSpriteSwitcher.AddComponentTo(this.iconSprite).SwitchForSingleSprite( ResourceHelper.GetQuestIconName(sectorIconId) );
		GameObjectHelper.SetSortingOrderRecursively(this.iconSprite.gameObject, 13 );

		bonus.text = string.Empty;

        // スクロールエリアの作成
        int nowPos = 0;
        int nowSectorIndex = 0;
        uiSectors = new List<QuestSelect.QuestSectorController>();
        foreach ( QuestList.SectorModel sector in SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.activeQuest.sectors ) {
            // 結合処理
            QuestSelect.QuestSectorController ui = UIFactory.CreateQuestSectorWithScore(
                this.content,
                sector,
                nowPos,
                this.whenMission,
                this.whenStart
            );
			uiSectors.Add( ui );
			
            // With n sectors the content length is 300 * n; for example, 900 for three sectors.
            nowPos += bannerSize;
            nowSectorIndex++;
		}

        // エリアのコンテンツサイズを設定.
        this.area.ContentLength = Mathf.Max(0, nowPos);

        // 背景の下部分をあまってる部分に併せて伸ばす.
        var newDimensions = this.sectorBack.dimensions;
        newDimensions.y = newDimensions.y + SingletonMonoBehaviour<ScreenManager>.Instance.IncreasedHeight;
        this.sectorBack.dimensions = newDimensions;

    }


    public override void OnActivated( System.Action whenFinished ) {
		base.OnActivated( whenFinished );
    }

    public override void OnDeactivated( System.Action _onDeactivatedComplete ) {
        
		base.OnDeactivated( _onDeactivatedComplete );

    }

    void whenMission( QuestList.SectorModel model ) {
        SingletonMonoBehaviour<DialogManager>.Instance.ShowMissonDialog(
            model.GetXquestSectorId(),
            SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst,
            false,
            null,
            null
        );
    }

    void whenStart( QuestList.SectorModel model ) {
		
        QuestList.BlockModel activeQuest = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.activeQuest;
		// The schedule is looked up by the active quest id, the same key TriggerRule uses for the
		// rule text.
		TechquestScheduleMasterModel sche = SingletonMonoBehaviour<MasterManager>.Instance.TechquestScheduleMasters[activeQuest.id];

        // 選択したクエストを記録しておく
        SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.selectSector = model;
        // Stored even when it is 0, since this view has no branch to support selection.
        SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.supportNpcId = sche.supportId;

        this.navigation.PushView( MenuFactory.CreateQuestStartView );
    }

    void TriggerStart() {
        
		this.navigation.PushView( MenuFactory.CreateQuestStartView );

    }
	
	/// <summary>
	/// Reads the schedule on each tap, so the dialog shows the rule for whichever quest is active
	/// at that moment.
	/// </summary>
	void TriggerRule(){
        QuestList.BlockModel activeQuest = SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.activeQuest;
		TechquestScheduleMasterModel sche = SingletonMonoBehaviour<MasterManager>.Instance.TechquestScheduleMasters[activeQuest.id];

        SingletonMonoBehaviour<DialogManager>.Instance.ShowTextViewerDialog(
			sche.ruleTitle,
			sche.ruleBody,
			null,
			22,
			false
        );
	}

    void OnCreateHeader(GameObject menuHeaderObj) {
        MenuTitleCotroller titleCtrl = GameObjectHelper.GetComponent<MenuTitleCotroller>( menuHeaderObj );
        titleCtrl.Setup( "tech_title_01",TriggerBack, -10.0f);
    }
}
