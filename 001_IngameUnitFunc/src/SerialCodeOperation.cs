/*
 * Posts a serial code as a form field to serial_code and parses the reply as a plain WWWModel.
 */
using UnityEngine;

public class SerialCodeOperation : WWWOperation
{
    private string serialCode = null;

    private WWWModel result = null;

    public void Setup(string _serialCode)
    {
        this.isNeedSaveRequest = false;
        this.retryDialogType = Constants.Types.RetryDialogType.YesNoOrTitleOrAny;
        this.serialCode = _serialCode;

        // A null code is turned into an empty string, so AddField always gets a non-null value and
        // the serialCode field is always sent.
        if (this.serialCode == null)
            this.serialCode = string.Empty;

        var form = new WWWForm();
        
        form.AddField("serialCode",this.serialCode);

        this.SetupPost(this.urlGenerator("serial_code"), form);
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
