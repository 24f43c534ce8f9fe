/*
 * Posts a unit's unique id and favorite flag to the favorite endpoint and parses the reply as a
 * plain WWWModel.
 */
using System.Collections.Generic;

public class SetFavoriteOperation : WWWOperation
{
    private WWWModel result = null;

    public void Setup(long uniqueId, int isFavortie)
    {
        this.isNeedSaveRequest = false;
        this.retryDialogType = Constants.Types.RetryDialogType.YesNoOrTitle;

        // Unlike most operations here, the parameters go into a plain Dictionary instead of
        // CreateSerializableObject; the int argument is sent under the key isFavorite.
        var par = new Dictionary<string,object>();
        
        par.Add("id", uniqueId);
        par.Add("isFavorite", isFavortie);

        this.SetupObject(this.urlGenerator("favorite"), par);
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
