/*
 * Shows a player's tech-quest record in six labels. SetupState reads the stored state for a tech
 * id and prints the high and last score and floor plus the play count through Commalize. When no
 * state exists, it prints dashes and a count of 0 instead.
 */
using UnityEngine;

namespace QuestSelect
{
	public class QuestSectorScoreController : MonoBehaviour
	{
		#region Component
		
		[SerializeField]
		TextMeshController myHighScoreText;
		[SerializeField]
		TextMeshController myHighFloorText;
		[SerializeField]
		TextMeshController myLastScoreText;
		[SerializeField]
		TextMeshController myLastFloorText;
		[SerializeField]
		TextMeshController tryCountText;
		[SerializeField]
		TextMeshController myRankText;
		
		#endregion
		
		#region Public Methods
		
		public void SetupState(int techId)
		{
			PlayerTechquestModel playerTechquestModel = SingletonMonoBehaviour<UserManager>.Instance.User.GetTechquestState(techId);
			
			// プレー済み
			if (playerTechquestModel != null) {
				// API通信結果を反映
				int myHighScore = playerTechquestModel.highScore;
				int myHighFloor = playerTechquestModel.highFloor;
				int myLastScore = playerTechquestModel.lastScore;
				int myLastFloor = playerTechquestModel.lastFloor;
				int tryCount = playerTechquestModel.playCount;
				
				myHighScoreText.Text = StringHelper.Commalize(myHighScore);
				myHighFloorText.Text = StringHelper.Commalize(myHighFloor);
				myLastScoreText.Text = StringHelper.Commalize(myLastScore);
				myLastFloorText.Text = StringHelper.Commalize(myLastFloor);
				tryCountText.Text = StringHelper.Commalize(tryCount);
				// Rank is reset to a dash even after a play. SetupRank writes the number, so it
				// must run after SetupState.
				myRankText.Text = "-";
				
			} else {		// プレー前
				// Before any play the count still goes through Commalize, so both branches format
				// it the same way.
				int tryCount = 0;
				
				myHighScoreText.Text = "-";
				myHighFloorText.Text = "-";
				myLastScoreText.Text = "-";
				myLastFloorText.Text = "-";
				tryCountText.Text = StringHelper.Commalize(tryCount);
				myRankText.Text = "-";
			}
		}
		
		public void SetupRank(int myRank)
		{
			// A later SetupState call puts the dash back.
			myRankText.Text = StringHelper.Commalize(myRank);
		}
		
		#endregion
	}
}
