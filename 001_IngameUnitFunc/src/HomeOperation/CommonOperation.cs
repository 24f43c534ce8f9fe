/*
 * Groups the home/ endpoint requests. A generic base deserializes each JSON reply into its type
 * parameter and keeps it for GetResult, and each subclass fills in only Setup. One sends an
 * optional request id to home/home as a keyed object, while the message requests post the uid from
 * WWWHelper, plus a message id where needed, as form fields.
 */
namespace HomeOperation
{

	//****************************************************
	// Base
	public class CommonOperation<t> : WWWOperation where t : WWWModel
	{
		/// <summary>
		/// Null until ParseResult runs, so GetResult before a reply returns null.
		/// </summary>
		private t result = null;

		public override object GetResult()
		{
			return result;
		}
		
		public override WWWModel ParseResult(string json)
		{
			result = LitJson.JsonMapper.ToObject<t>(json);
			return result;
		}
	}

	public class HomeOperation : CommonOperation<HomeResult>
	{
		public void Setup(int incompletedRequestId = 0)
		{
			isNeedSaveRequest = false;
			retryDialogType = Types.RetryDialogType.YesNoOrTitle;

			var param = new System.Collections.Generic.Dictionary<string, object>();
			// Zero is the default and means no id, so the key is left out and home/home gets an
			// empty object; for example, Setup(7) sends incompletedRequestId 7.
			if( incompletedRequestId != 0 )
			{
				param["incompletedRequestId"] = incompletedRequestId;
			}

			SetupObject(urlGenerator("home/home"), param);
		}
	}

	public class MsgListOperation : CommonOperation<MsgListResult>
	{
		public void Setup()
		{
			isNeedSaveRequest = false;
			retryDialogType = Types.RetryDialogType.YesNoOrTitle;

			var param = new UnityEngine.WWWForm();
			param.AddField("uid", WWWHelper.GetUid());
			SetupPost(urlGenerator("home/msg_list"), param);
		}
	}

	public class MsgReceiveOperation : CommonOperation<MsgReceiveResult>
	{
		public void Setup(int id)
		{
			isNeedSaveRequest = false;
			retryDialogType = Types.RetryDialogType.YesNoOrTitle;
			
			var param = new UnityEngine.WWWForm();
			param.AddField("mid", id);
			param.AddField("uid", WWWHelper.GetUid());
			SetupPost(urlGenerator("home/msg_receive"), param);
		}
	}

	public class MsgAllReceiveOperation : CommonOperation<MsgAllReceiveResult>
	{
		public void Setup()
		{
			isNeedSaveRequest = false;
			retryDialogType = Types.RetryDialogType.YesNoOrTitle;
			
			var param = new UnityEngine.WWWForm();
			param.AddField("uid", WWWHelper.GetUid());
			SetupPost(urlGenerator("home/msg_all"), param);
		}
	}
}
