using System;
using UnityEngine;

public class RankingMasterModel : RankingMasterBaseModel
{
    public RankingMasterModel()
    {
    }

    public RankingMasterModel(RankingMasterBaseModel baseModel) : base(baseModel)
    {
    }

    /// <summary>
    /// dataType under the names the ranking view uses; the values are Defs.RankingDataType's.
    /// Map rankings list maps, tech quest rankings list the fixed deck of each score.
    /// </summary>
    public enum RankingDataType
    {
        MapHighScoreQuestCount = Defs.RankingDataType.MAP_PLAY_COUNT,
        MapHighScore = Defs.RankingDataType.MAP_SCORE,
        DeckScore = Defs.RankingDataType.TECHQUEST_SCORE,
        DeckLeaderPowerScore = Defs.RankingDataType.TECHQUEST_FLOOR,
    }

    /// <summary>
    /// Moves dt by the number of days that periodDiff periods of this periodType span. Negative
    /// diffs are passed on unchanged.
    /// </summary>
    public DateTime MoveDateTime(DateTime dt, int periodDiff)
    {
        return dt.AddDays((double)Defs.RankingPeriodType.GetDiffDays(this.periodType, periodDiff));
    }

    public RankingViewController.RankingOrder CreateRankingOrder(int param, DateTime dt, int periodDiff, bool isMyRank)
    {
        return new RankingViewController.RankingOrder(this.id, param, new DateTime?(this.MoveDateTime(dt, periodDiff)), isMyRank);
    }

    /// <summary>
    /// Japanese label shown before the score for each dataType. Types 2 and 3 share a label, and
    /// unknown types get an empty string.
    /// </summary>
    public string GetScorePrefix()
    {
        switch (this.dataType)
        {
            case 1:
                return "プレイ回数";
            case 2:
                return "スコア";
            case 3:
                return "スコア";
            case 4:
                return "到達フロア";
            default:
                return string.Empty;
        }
    }
}
