/*
 * Posts the deck id and a TechQuestRequestModel to techquest/result under the keys did and req,
 * and parses the reply into TechQuestResult. GetResult returns that instance after ParseResult has
 * run, and null before.
 */
using UnityEngine;

namespace TechQuestOperation
{
    public class TechQuestResultOperation : WWWOperation
    {
        private TechQuestResult result = null;

        public void Setup(int did, TechQuestRequestModel request)
        {
            this.isNeedSaveRequest = false;
            this.retryDialogType = Constants.Types.RetryDialogType.YesNoOrTitle;
            var par = this.CreateSerializableObject();
            par.Add("did", did);
            par.Add("req", request);

            this.SetupObject(this.urlGenerator("techquest/result"), par);
        }

        public override object GetResult()
        {
            return this.result;
        }

        public override WWWModel ParseResult(string json)
        {
            this.result = LitJson.JsonMapper.ToObject<TechQuestResult>(json);
            return this.result;
        }
    }
}
