/*
 * Requests ranking data from the ranking endpoint by copying the id, time, param and isMyRank
 * values of a RankingViewController.RankingOrder into the request, and parses the reply into
 * RankingOperationResult.
 */
using static Constants;
using UnityEngine;

namespace RankingOperation
{
    public class RankingOperation : WWWOperation
    {
        private RankingOperationResult result = null;

        public void Setup(RankingViewController.RankingOrder rOrder)
        {
            this.isNeedSaveRequest = false;
            this.retryDialogType = Types.RetryDialogType.YesNoOrTitle;
            var par = this.CreateSerializableObject();
            // Keys are renamed on the way out: rankingId becomes rId, time becomes rTime and param
            // becomes rParam, while isMyRank keeps its name.
            par.Add("rId", rOrder.rankingId);
            par.Add("rTime", rOrder.time);
            par.Add("rParam", rOrder.param);
            par.Add("isMyRank", rOrder.isMyRank);
            this.SetupObject(this.urlGenerator("ranking"),par);
        }

        public override object GetResult()
        {
            return this.result;
        }

        public override WWWModel ParseResult(string json)
        {
            this.result = LitJson.JsonMapper.ToObject<RankingOperationResult>(json);
            return this.result;
        }
    }
}
