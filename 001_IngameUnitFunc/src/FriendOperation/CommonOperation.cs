/*
 * Defines the friend requests: a generic base deserializes each JSON reply into its type parameter
 * t with LitJson and keeps it for GetResult, and each subclass supplies only a Setup that posts
 * form fields to a friend/ endpoint. Each Setup sends the uid from WWWHelper.GetUid, most add a
 * target id, and all use the YesNoOrTitle dialog with isNeedSaveRequest off.
 */
namespace FriendOperation
{

	//****************************************************
	// Base
	public class CommonOperation<t> : WWWOperation where t : WWWModel
	{
		/// <summary>
		/// Null until ParseResult stores a reply, so calling GetResult first returns null.
		/// </summary>
		private t result = null;

		public override object GetResult()
		{
			return result;
		}

		public override WWWModel ParseResult(string json)
		{
			// The constraint t : WWWModel lets the typed result be returned as a WWWModel without
			// a cast.
			result = LitJson.JsonMapper.ToObject<t>(json);
			return result;
		}
	}

	public class ListOperation : CommonOperation<ListResult>
	{
		public void Setup()
		{
			isNeedSaveRequest = false;
			retryDialogType = Types.RetryDialogType.YesNoOrTitle;

			var param = new UnityEngine.WWWForm();
			param.AddField("uid", WWWHelper.GetUid());
			SetupPost(urlGenerator("friend/list"), param);
		}
	}

	public class RequestOperation : CommonOperation<RequestResult>
	{
		public void Setup(int id)
		{
			isNeedSaveRequest = false;
			retryDialogType = Types.RetryDialogType.YesNoOrTitle;

			var param = new UnityEngine.WWWForm();
			param.AddField("uid", WWWHelper.GetUid());
			// The int id is posted under target; remove, cancel, consent, search and mark all use
			// the same key.
			param.AddField("target", id);
			SetupPost(urlGenerator("friend/request"), param);
		}
	}

	/// <summary>
	/// Remove, cancel and mark use WWWModel itself as t, so their replies are parsed only as the
	/// base model.
	/// </summary>
	public class RemoveOperation : CommonOperation<WWWModel>
	{
		public void Setup(int id)
		{
			isNeedSaveRequest = false;
			retryDialogType = Types.RetryDialogType.YesNoOrTitle;

			var param = new UnityEngine.WWWForm();
			param.AddField("uid", WWWHelper.GetUid());
			param.AddField("target", id);
			SetupPost(urlGenerator("friend/remove"), param);
		}
	}

	public class CancelOperation : CommonOperation<WWWModel>
	{
		public void Setup(int id)
		{
			isNeedSaveRequest = false;
			retryDialogType = Types.RetryDialogType.YesNoOrTitle;

			var param = new UnityEngine.WWWForm();
			param.AddField("uid", WWWHelper.GetUid());
			param.AddField("target", id);
			SetupPost(urlGenerator("friend/cancel"), param);
		}
	}

	public class ConsentOperation : CommonOperation<ConsentResult>
	{
		public void Setup(int id)
		{
			isNeedSaveRequest = false;
			retryDialogType = Types.RetryDialogType.YesNoOrTitle;

			var param = new UnityEngine.WWWForm();
			param.AddField("uid", WWWHelper.GetUid());
			param.AddField("target", id);
			SetupPost(urlGenerator("friend/consent"), param);
		}
	}

	public class SearchOperation : CommonOperation<SearchResult>
	{
		public void Setup(int id)
		{
			isNeedSaveRequest = false;
			retryDialogType = Types.RetryDialogType.YesNoOrTitle;

			var param = new UnityEngine.WWWForm();
			param.AddField("uid", WWWHelper.GetUid());
			param.AddField("target", id);
			SetupPost(urlGenerator("friend/search"), param);
		}
	}

	public class MarkOperation : CommonOperation<WWWModel>
	{
		public void Setup(int id)
		{
			isNeedSaveRequest = false;
			retryDialogType = Types.RetryDialogType.YesNoOrTitle;

			var param = new UnityEngine.WWWForm();
			param.AddField("uid", WWWHelper.GetUid());
			param.AddField("target", id);
			SetupPost(urlGenerator("friend/mark"), param);
		}
	}

	public class TakeOperation : CommonOperation<TakeResult>
	{
		public void Setup(long id)
		{
			isNeedSaveRequest = false;
			retryDialogType = Types.RetryDialogType.YesNoOrTitle;

			var param = new UnityEngine.WWWForm();
			param.AddField("uid", WWWHelper.GetUid());
			// AddField takes no long, so the id is split across two int fields: target1 gets the
			// low 32 bits by truncation and target2 the high 32 bits by shifting. For example,
			// 0x0000000500000003 gives target1 3 and target2 5, and a low half with bit 31 set
			// arrives negative, so 0xFFFFFFFF gives -1 and 0.
			param.AddField("target1", (int)id);
			param.AddField("target2", (int)(id >> 32));
			SetupPost(urlGenerator("friend/take"), param);
		}
	}

	public class LogOperation : CommonOperation<LogResult>
	{
		public void Setup()
		{
			isNeedSaveRequest = false;
			retryDialogType = Types.RetryDialogType.YesNoOrTitle;

			var param = new UnityEngine.WWWForm();
			param.AddField("uid", WWWHelper.GetUid());
			SetupPost(urlGenerator("friend/log"), param);
		}
	}
}
