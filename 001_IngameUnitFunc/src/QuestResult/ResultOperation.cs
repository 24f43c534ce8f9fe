/*
 * Holds two quest-ending requests that share ResultOperationResult as their reply type.
 * ResultOperation posts block and sector results with the deck id to quest/result, while
 * FailResultOperation posts a single sector request with the deck id to quest/fail. Each stores
 * the parsed reply in its own result field, which GetResult returns, null until ParseResult has
 * run.
 */
using UnityEngine;
using static Constants;
using QuestResult;

namespace QuestResult
{
    public class ResultOperation : WWWOperation
    {
        private ResultOperationResult result = null;

        public void Setup(ResultOperationRequest block, SectorResultOperationRequest sector, int deckId)
        {
            this.isNeedSaveRequest = false;
            this.retryDialogType = Constants.Types.RetryDialogType.YesNoOrTitle;
            var par = this.CreateSerializableObject();
            par.Add("block", block);
            par.Add("sector", sector);
            par.Add("did", deckId);

            this.SetupObject(this.urlGenerator("quest/result"), par);
        }

        public override object GetResult()
        {
            return this.result;
        }

        public override WWWModel ParseResult(string json)
        {
            this.result = LitJson.JsonMapper.ToObject<ResultOperationResult>(json);
            return this.result;
        }
    }

    public class FailResultOperation : WWWOperation
    {
        private ResultOperationResult result = null;

        public void Setup(SectorResultOperationRequest req, int deckId)
        {
            // This is the only request in this pair that sets isNeedSaveRequest to true, and it
            // uses the wider YesNoOrTitleOrAny retry dialog rather than YesNoOrTitle.
            this.isNeedSaveRequest = true;
            this.retryDialogType = Constants.Types.RetryDialogType.YesNoOrTitleOrAny;
            var par = this.CreateSerializableObject();
            par.Add("request", req);
            par.Add("did", deckId);
            this.SetupObject(this.urlGenerator("quest/fail"), par);
        }

        public override object GetResult()
        {
            return this.result;
        }

        public override WWWModel ParseResult(string json)
        {
            this.result = LitJson.JsonMapper.ToObject<ResultOperationResult>(json);
            return this.result;
        }
    }
}
