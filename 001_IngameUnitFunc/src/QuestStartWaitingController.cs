/*
 * Shows a waiting panel for a started quest. Setup hides it for DeckType.None. Otherwise it picks
 * an icon by deck type and fills the block name, current/max floor and start time from normal, map
 * or tech quest data, keeping the dash defaults when progress is missing or a lookup throws.
 * TriggerClose and TriggerOpen play a clip only from a settled window state, and the finish
 * methods settle the next one.
 */
using UnityEngine;
using System;
using System.Linq;

/// <summary>
/// クエスト開始待ち(帰ってきたらスト画面出すまでの待ち)表示.
/// </summary>
public class QuestStartWaitingController : MonoBehaviour
{
	private const string BlockNameLabelDefault = "-"; 
	private const string NowFloorLabelDefault = "-/-";
	private const string NowFloorLabelTmpl = "{0}/{1}F"; 

	// アイコン
	[SerializeField]
	private GameObject WaitingIconObj;
	private tk2dSprite WaitingIcon;

	// 背景
	[SerializeField]
	private GameObject WaitingBackObj;

	// ブロック名
	[SerializeField]
	private GameObject BlockNameObj;
	private TextMesh BlockNameLabel;

	// 現在のフロア
	[SerializeField]
	private GameObject NowFloorObj;
	private TextMesh NowFloorLabel;

	// クエスト開始時間
	[SerializeField]
	private GameObject StartTimeObj;
	private TextMesh StartTimeLabel;

	/// <summary>
	/// Starts as Open, the enum's zero value, and cycles through Open, CloseWait, Close and
	/// OpenWait.
	/// </summary>
	private WindowType windowType;

	public enum DeckType
	{
		None = 0,
		Rescue = 1,
		Rescued = 2,
		Saved = 3,
	}

	private enum WindowType
	{
		Open = 0,
		CloseWait = 1,
		Close = 2,
		OpenWait = 3,
	}
	
	private void Awake()
	{
		GameObjectHelper.GetComponent<TextMesh>(this.StartTimeObj, out this.StartTimeLabel);
		GameObjectHelper.GetComponent<TextMesh>(this.NowFloorObj, out this.NowFloorLabel);
		GameObjectHelper.GetComponent<TextMesh>(this.BlockNameObj, out this.BlockNameLabel);
		
		GameObjectHelper.GetComponent<tk2dSprite>(this.WaitingIconObj, out this.WaitingIcon);

		// The panel stays hidden until Setup is called with a deck type other than None.
		this.WaitingBackObj.SetActive(false);
		this.WaitingIconObj.SetActive(false);

	}

	/// <summary>
	/// 状態によって表示切替
	/// </summary>
	public void Setup(DeckType type, PlayerQuestStateModel state, IngameProgressModel progress)
	{
		if (type == DeckType.None) {
			this.WaitingBackObj.SetActive(false);
			this.WaitingIconObj.SetActive(false);
			return;
		}

		this.WaitingBackObj.SetActive(true);
		this.WaitingIconObj.SetActive(true);
		

		// スプライトを更新しておく
		switch (type)
		{
		case DeckType.Rescued:
			this.WaitingIcon.SetSprite("unit_organize_icon_05");
			break;
		case DeckType.Rescue:
			this.WaitingIcon.SetSprite("unit_organize_icon_06");
			break;
		case DeckType.Saved:
			this.WaitingIcon.SetSprite("unit_organize_icon_07");
			break;
		}		
		
		// ブロック名
		this.BlockNameLabel.text = BlockNameLabelDefault;
		// The defaults are written first, so any branch that skips its work or throws still shows
		// dashes.
		this.NowFloorLabel.text = NowFloorLabelDefault;

		// state is also read after this block for the start time, so it must not be null even when
		// progress is.
		try {
			// 5.エラーメッセージが以後お迎えに行くまで保持される現象に対し、暫定対応を実施
			if ( progress == null ) {
				// プログレスがない場合は何も処理できない。
			} else if ( state.IsNormalQuest ) {
				// フロア番号
				var models = SingletonMonoBehaviour<MasterManager>.Instance.QuestSectorMasters.GetOrNullWithAssert(state.sectorId);
				// ブロック1
				var model = models.FindFirst(m => m.clusterId == 1);
				if (model != null) {
					this.BlockNameLabel.text = SingletonMonoBehaviour<MasterManager>.Instance.QuestBlockMasters.GetOrDefault(model.blockId).name;
				}
				var maxFloor = 0;
				models.Foreach(m => { 
					// The last floor of each master is floorStart + floorCount - 1, so blocks
					// starting at 1 and 11 with 10 floors each give a maxFloor of 20.
					maxFloor = Mathf.Max(maxFloor, m.floorCount + m.floorStart - 1);
				});

				// With cluster 1 starting at floor 1 and a floorIndex of 4, this shows "5/20F". If
				// no cluster 1 exists, model is null, the access throws, and the catch keeps
				// "-/-".
				this.NowFloorLabel.text = string.Format(NowFloorLabelTmpl, (model.floorStart + (int)progress.quest.floorIndex), maxFloor);
			} else if ( state.IsMapQuest ) {
				// フロア番号
				var activeMap = progress.preStartInfo.activeMapData;
				if ( activeMap != null ) {
					// エリア名
					this.BlockNameLabel.text = activeMap.map.mapName;
					var mapPatternConst = SingletonMonoBehaviour<MasterManager>.Instance.GetMapPatternConstant(activeMap.map.mapPattern);
					var models = SingletonMonoBehaviour<MasterManager>.Instance.GetMapFloorMasterToSector(state.sectorId, mapPatternConst.mapFloorVer);
					var start = models.GetMin(sector => sector.floor);
					// The end floor is capped by the map level: floors 1 to 30 with a mapLevel of
					// 15 and a floorIndex of 2 show "3/15F".
					var end = Mathf.Min(activeMap.map.mapLevel, models.GetMax(sector => sector.floor));
	
					this.NowFloorLabel.text = string.Format(NowFloorLabelTmpl, (start + (int)progress.quest.floorIndex), end);
				}
			} else if ( state.IsTechQuest ) {
				// テックマスター参照
				var tech = SingletonMonoBehaviour<MasterManager>.Instance.TechquestMasters.GetOrException (
					                                                   progress.preStartInfo.techQuestId); 
				// エリア名
				this.BlockNameLabel.text = tech.questName;
				// テックマスタから最大フロアを取得しても選定ミスの可能性があるので、進行クエストから取得する.
				if ( progress.playSector != null ) {
					var max = progress.playSector.floors.Length;
					var start = 1;
					// Tech floors always count from 1, so a floorIndex of 0 shows "1/" followed by
					// the floor count.
					var now = start + (int)progress.quest.floorIndex;
					this.NowFloorLabel.text = string.Format(NowFloorLabelTmpl, now, max);
				}				
			}
		} catch ( Exception ) {
		}
		
		// クエスト開始日時
		this.StartTimeLabel.text = DateTimeFormatHelper.ToYMDHMS(state.startTime);
	}
	
	private void TriggerClose()
	{
		// Ignored unless the window is Open, so repeated calls while the clip plays do nothing.
		if (this.windowType == WindowType.Open) {
			this.GetComponent<Animation>().Play("QuestStartWaitingOpen");
			this.windowType = WindowType.CloseWait;
		}
	}
	
	private void TriggerOpen()
	{
		if (this.windowType == WindowType.Close) {
			this.GetComponent<Animation>().Play("QuestStartWaitingClose");
			this.windowType = WindowType.OpenWait;
		}
	}
	
	/// <summary>
	/// Moves the window to Close, which lets TriggerOpen run again.
	/// </summary>
	private void OnCloseFinish()
	{
		this.windowType = WindowType.Close;
	}
	
	private void OnOpenFinish()
	{
		this.windowType = WindowType.Open;
	}
}
