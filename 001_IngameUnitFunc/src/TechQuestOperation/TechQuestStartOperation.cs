/*
 * Holds two tech quest requests that both parse their replies into TechQuestStartResult.
 * TechQuestStartOperation sends a deck id and a tech quest id to techquest/start, and
 * TechquestRestartOperation sends a deck id and the isNeedData flag to techquest/restart. Each
 * keeps its own result field, which GetResult returns once ParseResult has run.
 */
using UnityEngine;

namespace TechQuestOperation
{
    public class TechQuestStartOperation : WWWOperation
    {
        private TechQuestStartResult result = null;

        public void Setup(int did, int tqid)
        {
            this.isNeedSaveRequest = false;
            this.retryDialogType = Constants.Types.RetryDialogType.YesNoOrTitle;
            var par = this.CreateSerializableObject();
            par.Add("did", did);
            par.Add("tqid", tqid);
            this.SetupObject(this.urlGenerator("techquest/start"), par);   
        }

        public override object GetResult()
        {
            return this.result;
        }

        public override WWWModel ParseResult(string json)
        {
            this.result = LitJson.JsonMapper.ToObject<TechQuestStartResult>(json);
            return this.result;
        }
    }

    public class TechquestRestartOperation : WWWOperation
    {
        private TechQuestStartResult result = null;

        public void Setup(int did, bool isNeedData)
        {
            this.isNeedSaveRequest = false;
            // Restart uses the YesNoOrTitleOrAny retry dialog while start uses YesNoOrTitle; the
            // two classes differ only in this, the endpoint and the second parameter.
            this.retryDialogType = Constants.Types.RetryDialogType.YesNoOrTitleOrAny;
            var par = this.CreateSerializableObject();
            par.Add("did", did);
            par.Add("isNeedData", isNeedData);
            this.SetupObject(this.urlGenerator("techquest/restart"), par);
        }

        public override object GetResult()
        {
            return this.result;
        }

        public override WWWModel ParseResult(string json)
        {
            this.result = LitJson.JsonMapper.ToObject<TechQuestStartResult>(json);
            return this.result;
        }
    }
}
