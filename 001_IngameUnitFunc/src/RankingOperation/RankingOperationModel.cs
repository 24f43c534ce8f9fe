/*
 * Response shapes of the ranking request. RankingOperationResult carries a ranking id, a note, a
 * period and RankingScore entries, and each entry pairs a rank and score with PlayerData, a player
 * map and a fixed deck.
 */
using RankingOperation;
namespace RankingOperation
{
    public class PlayerData
    {
        public int playerId;

        public string playerName;

        public int leaderUnitId;

        public int leaderLv;

        public int emblemId;

        public byte isLockEmblem;

        public int playerLv;

        public string subName;
    }

    public class RankingScore
    {
        public int rank;

        public int score;

        public PlayerData player;

        public PlayerMapModel playerMap;

        public FixedDeckModel deck;
    }

    public class RankingOperationResult : WWWModel
    {
        public int rankingId;

        public RankingScore[] scores;

        public string note;

        public DateTimeRange period;
    }
}
