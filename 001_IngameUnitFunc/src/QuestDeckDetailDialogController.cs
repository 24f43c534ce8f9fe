/*
 * Shows a deck's leader in a dialog: the leader unit's icon, its leader skill name and the skill
 * note split over lines. Awake caches the text meshes and finds the icon controller inside the
 * PrefabInPrefab, and Setup then fills them. TriggerClose hides the dialog with no callback.
 */
using UniRx;
using UnityEngine;

public class QuestDeckDetailDialogController : DialogController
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
	private GameObject atkRangeObj;
	private AttackRangeController atkRange;

	[SerializeField]
	private GameObject leaderObj;

	[SerializeField]
	private GameObject leaderSkillObj;
	[SerializeField]
	private GameObject leaderSkillTextObj;

	[SerializeField]
	private GameObject leaderIconObj;

	private TextMesh leaderSkill;
	private TextMesh leaderSkillText;

	private UnitIconController leaderIcon;

	#endregion Field

	/*****************************************
	**               Function               **
	*****************************************/
	#region Function

	private void Awake()
	{
		this.atkRange = GameObjectHelper.GetComponent<AttackRangeController>(this.atkRangeObj);
		this.leaderSkill = GameObjectHelper.GetComponent<TextMesh>(this.leaderSkillObj);
		this.leaderSkillText = GameObjectHelper.GetComponent<TextMesh>(this.leaderSkillTextObj);

		PrefabInPrefab piip;
		
		// リーダー
		this.leaderIconObj.GetComponent<PrefabInPrefab>( out piip );
		// The icon controller sits on a child of the nested prefab, so it is fetched through
		// PrefabInPrefab and not from leaderIconObj itself.
		piip.GetComponentFromChild( out leaderIcon );
	}

	public void Setup(UnitDeckModel deckModel,PlayerUnitModel friend)
	{
		var user = SingletonMonoBehaviour<UserManager>.Instance.User;

		// ユニットデータ取得(リーダー)
		var unit = user.GetUnit( deckModel.Uids[0] );

		// 表示更新(リーダー)
		if ( unit != null )
		{
			leaderIcon.SetUnit( unit );
			// Moves the icon onto the Dialog layer and sorting layer with order 1 so it draws
			// inside the dialog.
			leaderIcon.SetLayer( LayerMask.NameToLayer("Dialog"), "Dialog" );
			leaderIcon.SortingOrder = 1;

			UnitAbilityMasterModel ability = unit.UnitWithLv.LeaderAbility;

			if( ability != null )
			{
				leaderSkill.text = ability.name;
				// The note goes through StringHelper.InsertReternForMultiLine with 18 before it is
				// shown.
				leaderSkillText.text = StringHelper.InsertReternForMultiLine( ability.note, 18 );
			}
			else
			{
				// With no leader ability, both the name and the note show text 10008.
				leaderSkill.text= TextHelper.Get( 10008 );
				leaderSkillText.text = TextHelper.Get( 10008 );
			}
		}
		else
		{
			// いないとき
			leaderObj.SetActive( false );
		}
	}

	/// <summary>
	/// OKボタンを押した時のイベント
	/// </summary>
	void TriggerClose()
	{
		// The cast picks the Hide overload that takes an Action, passing no callback to run.
		DialogManager.Instance.Hide( (System.Action)null );
	}

	#endregion Function
}

// EOF
