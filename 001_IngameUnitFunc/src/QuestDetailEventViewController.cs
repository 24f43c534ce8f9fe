/*
 * Builds the detail screen for the selected event quest: name, sector icon, bonus text, an
 * optional play-count badge, an optional remaining-time label and one scrolling banner per sector.
 * The badge and the time label are blink targets; when both exist, a coroutine swaps them every
 * three seconds by scaling their Y. Sector banners call whenMission to show the mission dialog,
 * and whenStart to record the sector and push the support selection view or, when the block fixes
 * a support NPC, the start view.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class QuestDetailEventViewController : MenuViewController {

    // ---- スクロールエリアの管理
    const int scaleOutAnchor = 0;
    const int scaleInAnchor = 1;
	const int bannerSize=100;

	[SerializeField]
    private ShadowTextController nameLabel;
	[SerializeField]
	private ShadowTextController spanLabel;
	[SerializeField]
	private ShadowTextController spanUnitLabel;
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
	private ShadowTextController playCountLabel;
	[SerializeField]
	private GameObject playCountBadgeObj;

	[SerializeField]
	private GameObject[] eventSpanParent;
	[SerializeField]
	private GameObject[] playCountParent;

	/// <summary>
	/// Each entry holds the transforms of one parent array. Elements 0 and 1 are the two objects
	/// swapped during a blink, so each array needs at least two elements once the coroutine runs.
	/// </summary>
	private List< List<Transform >> blinkTargets;
	private int nowBlinkTarget;

	void Awake(){
		blinkTargets = new List< List<Transform>>();
		
	}
 	void OnEnable(){
 		// ブリンク再生
 		if(this.blinkTargets != null && this.blinkTargets.Count>1){
 			this.StartCoroutine(Routine_TextsBlink());
 		}
	}

    public override void OnCreate() {
		var questModel = SingletonMonoBehaviour< GameRuleManager >.Instance.QuestSelect.activeQuest;

        //タイトルとバナー
		this.bonus.text  =string.Empty;
		
		this.nameLabel.Text = (questModel).name;
		
		// デフォルトアイコンが入る
		var sectorIconId = SingletonMonoBehaviour< MasterManager >.Instance.QuestSectorMasters[SingletonMonoBehaviour< GameRuleManager>.Instance.QuestSelect.activeQuest.sectorId][0].iconId;
		BundleSpriteSwitcher.AddComponentTo(this.iconSprite).SwitchForSingleSprite( ResourceHelper.GetQuestIconName(sectorIconId) );
		GameObjectHelper.SetSortingOrderRecursively(this.iconSprite.gameObject, 13 );

		if( questModel.bonus == null){
			this.bonus.text =string.Empty;
		}else{
			this.bonus.text = (questModel.bonus).bonusText + "     " + (questModel.bonus).remainText;
		}


        // プレイ回数の表示
        if ( questModel.blockBase.isPlayLimit ) {
        	// Added first, so when both targets exist the play count is the one shown at the
        	// start.
        	blinkTargets.Add( ListHelper.Map(playCountParent , (obj)=>obj.transform) );
            playCountBadgeObj.SetActive(true);
            playCountParent[0].SetActive(true);
            this.playCountLabel.Text =  questModel.blockBase.getCountRemain.ToString();
        }
        else {
        	this.playCountParent[0].SetActive(false);
			playCountBadgeObj.SetActive(false);
        }

        // 期限の表示
		var remains = questModel.blockBase.remainTexts;
        if ( remains != null ) {
			this.spanLabel.Text =remains[0];
			this.spanUnitLabel.Text = remains[1];

			if( questModel.bonus == null){
				this.bonus.text =string.Empty;
			}else{
				this.bonus.text = (questModel.bonus).bonusText + "     " + (questModel.bonus).remainText;
			}
					
			blinkTargets.Add(ListHelper.Map(eventSpanParent ,(obj)=>obj.transform));
			this.eventSpanParent[0].SetActive(true);
        }else{
			this.eventSpanParent[0].SetActive(false);
        }



        // ブリンク初期設定
        if ( blinkTargets.Count > 0 ) {
            // Collapses the first element of every target, then shows only the first target, so
            // exactly one label is visible before any blinking.
            blinkTargets.ForEach((c) => {
                TransformHelper.SetLocalScaleY(c[0].transform, scaleOutAnchor);
            });

            TransformHelper.SetLocalScaleY(blinkTargets[0][0].transform, scaleInAnchor);
            nowBlinkTarget = 0;

            if ( blinkTargets.Count > 1 ) {
                this.StartCoroutine( Routine_TextsBlink() );


            }

        }




        // スクロールエリアの作成
        int nowPos = 0;
        int nowSectorIndex = 0;
        foreach ( QuestList.SectorModel sector in SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.activeQuest.sectors ) {
            // 結合処理
            QuestSelect.QuestSectorController ui = UIFactory.CreateQuestSector(
                this.content,
                sector,
                nowPos,
                this.whenMission,
                this.whenStart
            );
            // Each sector banner sits bannerSize below the previous one: three sectors start at 0,
            // 100 and 200, and the content length becomes 300.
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

    void whenMission( QuestList.SectorModel model ) {
		// ミッションダイアログの表示.
        SingletonMonoBehaviour<DialogManager>.Instance.ShowMissonDialog(
            model.GetXquestSectorId(),
            SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst,
            false,
            null,
            null
        );
    }

    void whenStart( QuestList.SectorModel model ) {

        // 選択したクエストを記録しておく
        SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.selectSector = model;

		int supportNpcId = model.GetBlock().supportId;
        // A supportId of 0 sends the player to support selection; any other value is stored as the
        // fixed support NPC and that step is skipped.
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


        titleCtrl.Setup( "event_icon_01",TriggerBack, -10.0f);
    }

	IEnumerator Routine_TextsBlink() {


		while(true) {
			yield return new WaitForSeconds( 3.0f );

			// 次のフェードイン対象を選択
			int nextBlinkTarget = MathHelper.RotationInRange( nowBlinkTarget + 1, 0, blinkTargets.Count - 1 );

			// Before the 0.4 second transition, the incoming target's element 1 is collapsed and
			// its element 0 is set to full scale. The loop then shrinks the current target's
			// element 0 while it grows the incoming element 1.
			TransformHelper.SetLocalScaleY( blinkTargets[nextBlinkTarget][1], scaleOutAnchor );
			TransformHelper.SetLocalScaleY( blinkTargets[nextBlinkTarget][0], scaleInAnchor );

			float totalTime = 0;
			float maxTime = 0.4f;
			while( totalTime < maxTime ) {
				totalTime += Time.deltaTime;
				// Clamped so the last frame lands exactly on the end scales: at a deltaTime of
				// 0.03, the 14th frame gives 0.42 / 0.4, which is clamped to 1.
				float rate = Mathf.Min(1.0f,totalTime/maxTime);

				TransformHelper.SetLocalScaleY( blinkTargets[nowBlinkTarget][0], scaleInAnchor - rate );
				TransformHelper.SetLocalScaleY( blinkTargets[nextBlinkTarget][1], rate );
				yield return null;

			}

			nowBlinkTarget = nextBlinkTarget;
		}
	}
}
