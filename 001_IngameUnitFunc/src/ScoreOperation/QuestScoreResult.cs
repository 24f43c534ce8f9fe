/*
 * Score outcome of a quest: clear score, high score and the high score player's name.
 */
using ScoreOperation;
namespace ScoreOperation
{
    public class QuestScoreResult
    {
        public int clearScore;

        public int highScore;

        public string highScorePlayerName;
    }
}
