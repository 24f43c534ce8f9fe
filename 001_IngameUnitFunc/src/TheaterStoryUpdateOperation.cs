/*
 * Sends a list of player theater story records to theater_story/update under playerTheaterStories
 * and parses the reply as a plain WWWModel, so no update-specific data comes back to the caller.
 */
using UnityEngine;
using static Constants;
using System.Collections.Generic;

public class TheaterStoryUpdateOperation : WWWOperation
{
    private WWWModel result = null;

    public void Setup(IList<PlayerTheaterStoryBaseModel> plStories)
    {
        this.isNeedSaveRequest = false;
        this.retryDialogType = Constants.Types.RetryDialogType.YesNoOrTitle;
        var par = this.CreateSerializableObject();
        par["playerTheaterStories"] = plStories;
        this.SetupObject(this.urlGenerator("theater_story/update"), par);
    }

    public override object GetResult()
    {
        return this.result;
    }

    public override WWWModel ParseResult(string json)
    {
        this.result = LitJson.JsonMapper.ToObject<WWWModel>(json);
        return this.result;
    }
}
