/*
 * Mission list dialog for a quest sector, with optional start and capture buttons. Setup must run
 * before any trigger: it fills the mission list, stores the close and start callbacks, may play a
 * clear effect, and decides which buttons stay visible. TriggerStart, TriggerCapture and
 * TriggerClose then use those stored values.
 */
using System;
using UnityEngine;
using UniRx;

public class QuestMissionDialogController : DialogController
{
	/*****************************************
	**                Types                 **
	*****************************************/
	#region Types

	#endregion Types

	/*****************************************
	**               Variable               **
	*****************************************/
	#region Field

	[SerializeField]
	private PrefabInPrefab	uiQuestMissionListPrefab	= null;
	private UIQuestMissionListController	uiQuestMissionList;

	private Action whenClose;

	[SerializeField]
	private GameObject screenEffectAnchorObj = null;

	/* キャプチャシステム */
	[SerializeField]
	private GameObject button2;


	/* 出撃ボタン */
	[SerializeField]
	private GameObject start;
	private Action<QuestList.SectorModel> whenStart;

	[SerializeField]
	private XquestSectorId sectorId;

	#endregion Field

	#region Function

	/*****************************************
	**               Function               **
	*****************************************/
	protected override void Awake()
	{
		base.Awake();
	}

	public void Setup (
		XquestSectorId xsectorId,
		System.DateTime missionStartAt,
		bool clearPop,
		Action _whenClose,
		Action<QuestList.SectorModel> _whenStart)
	{
		// Looked up on every Setup call, since the list controller is a child of the nested
		// prefab.
		this.uiQuestMissionList = this.uiQuestMissionListPrefab.GetComponentFromChild<UIQuestMissionListController>();
		this.uiQuestMissionList.Setup(xsectorId, missionStartAt);

		this.whenClose	= _whenClose;
		this.whenStart	= _whenStart;

		sectorId = xsectorId;


		// When clearPop is set, a mission screen effect is created under screenEffectAnchorObj at
		// its local origin, on this dialog's layer with Dialog sorting and order 71.
		if (clearPop)
		{
			GameObject effectObj = GameObjectHelper.GetPrefab("Effects/screen_effect_mission");
			GameObject go= GameObjectHelper.Instantiate(effectObj);
			IngameHelper.SetLayerParams(
				go,
				this.gameObject.layer,
				"Dialog",
				71
			);
			go.transform.parent =  this.screenEffectAnchorObj.transform;
			go.transform.localPosition = Vector3.zero;
			go.gameObject.SetActive(true);
		}

		// ハンター (CaptureCode) とステージid の対応がわからないと遷移できないようにして、
		// それをクエストクリアの時に出てくるダイアログ経由で出すようにしたのでここに記述


		string captureCode = CaptureCodeModel.getCodeFromSectoreId(sectorId.sectorId);

		// The capture button stays visible only when the sector has a capture code, a start
		// callback was given, and CheckRecommendPage returns 1; in every other case it is hidden.
		if (captureCode != null && whenStart != null)
		{
			int i = CaptureSdkHelper.CheckRecommendPage(captureCode);
			if( i != 1 )
			{
				button2.SetActive(false);
			}
		}
		else
		{
			//キャプチャの処理
			button2.SetActive(false);
		}

		// The start button is hidden whenever no start callback was given.
		if( this.whenStart == null )
		{
			this.start.SetActive(false);
		}
	}

	public void TriggerStart()
	{


		DialogManager.Instance.Hide(whenClose);
		// The sector passed on comes from GameRuleManager's current quest selection, not from the
		// sectorId given to Setup.
		whenStart(SingletonMonoBehaviour<GameRuleManager>.Instance.QuestSelect.selectSector);
	}


	public void TriggerCapture()
	{
		// Looks up the capture code again from the sector that Setup stored.
		string captureCode = CaptureCodeModel.getCodeFromSectoreId(sectorId.sectorId);
		CaptureSdkHelper.ShowRecommendPage(captureCode);
	}

	void TriggerClose()
	{
		DialogManager.Instance.Hide(whenClose);
	}

	#endregion
}

// EOF
