/*
 * Holds the map requests, each a WWWOperation with its own result field. Setup picks the retry
 * dialog, builds the parameters and hands them to SetupObject or SetupPost with a map/ endpoint
 * from urlGenerator. ParseResult deserializes the reply with LitJson into the matching model and
 * stores it, and GetResult returns that stored object, or null before any reply. Start and skip
 * share the fid, did, mid, sector and grow fields and add debug only on request.
 */
namespace MapOperation
{
	using System.Collections.Generic;
	using LitJson;
	using UnityEngine;

	/// <summary>
	/// Represents information of map start request.
	/// </summary>
	public class MapStartOperation : WWWOperation
	{
		private MapStartResult result;

		#region implement WWWOperation
		/// <summary>
		/// The long mapId goes out under key mid, as in the other map requests.
		/// </summary>
		public void Setup(int fid, int did, long mapId, int sector, int grow, int debug)
		{
			isNeedSaveRequest = false;
			retryDialogType = Types.RetryDialogType.YesNoOrTitle;

			var param = CreateSerializableObject();
			param.Add("fid", fid);
			param.Add("did", did);
			param.Add("mid", mapId);
			param.Add("sector", sector);
			param.Add("grow", grow);
			// Only exactly 1 adds the key; a debug of 0 or 2 leaves it out, so the server sees no
			// debug field at all.
			if (debug == 1)
				param.Add("debug", debug);

			SetupObject(urlGenerator("map/start"), param);
		}
		
		public override object GetResult()
		{
			return result;
		}
		
		public override WWWModel ParseResult(string json)
		{
			result = JsonMapper.ToObject<MapStartResult>(json);
			return result;
		}
		#endregion // implement WWWOperation
	}

	public class MapSkipOperation : WWWOperation
	{
		/// <summary>
		/// The skip reply is read as QuestResult.ResultOperationResult, not as a map model, so
		/// callers must cast GetResult to that type.
		/// </summary>
		private QuestResult.ResultOperationResult result;

		#region implement WWWOperation
		public void Setup(int fid, int did, long mapId, int sector, int grow, QuestList.FriendModel supporter, int skipItemId, int debug)
		{
			isNeedSaveRequest = false;
			retryDialogType = Types.RetryDialogType.YesNoOrTitle;

			var param = CreateSerializableObject();
			param.Add("fid", fid);
			param.Add("did", did);
			param.Add("mid", mapId);
			param.Add("sector", sector);
			param.Add("grow", grow);
			// The whole supporter model goes in as one value, and skipItemId follows it as a plain
			// int.
			param.Add("supporter", supporter);
			param.Add("skipItemId", skipItemId);
			if (debug == 1)
				param.Add("debug", debug);

			SetupObject(urlGenerator("map/skip"), param);
		}
		
		public override object GetResult()
		{
			return result;
		}
		
		public override WWWModel ParseResult(string json)
		{
			result = JsonMapper.ToObject<QuestResult.ResultOperationResult>(json);
			return result;
		}
		#endregion // implement WWWOperation
	}

	public class MapRestartOperation : WWWOperation
	{
		private MapStartResult result;

		#region implement WWWOperation
		public void Setup(int did, bool isNeedData)
		{
			isNeedSaveRequest = false;
			// Restart differs from start: it sends only did and the isNeedData bool and uses the
			// YesNoOrTitleOrAny dialog, yet it parses into the same MapStartResult.
			retryDialogType = Types.RetryDialogType.YesNoOrTitleOrAny;

			var param = CreateSerializableObject();
			param.Add("did", did);
			param.Add("isNeedData", isNeedData);

			SetupObject(urlGenerator("map/restart"), param);
		}
		
		public override object GetResult()
		{
			return result;
		}
		
		public override WWWModel ParseResult(string json)
		{
			result = JsonMapper.ToObject<MapStartResult>(json);
			return result;
		}
		#endregion // implement WWWOperation
	}

	public class MapCopyOperation : WWWOperation
	{
		private MapCopyResult result;
		
		#region implement WWWOperation
		public void Setup(long mapId)
		{
			isNeedSaveRequest = false;
			retryDialogType = Types.RetryDialogType.YesNoOrTitle;
			
			var param = new UnityEngine.WWWForm();
			// WWWForm.AddField has no long overload, so the map id is sent as its decimal text;
			// for example, 123456789012 becomes "123456789012".
			param.AddField("mid", mapId.ToString());
			SetupPost(urlGenerator("map/copy"), param);
		}
		
		public override object GetResult()
		{
			return result;
		}
		
		public override WWWModel ParseResult(string json)
		{
			result = JsonMapper.ToObject<MapCopyResult>(json);
			return result;
		}
		#endregion // implement WWWOperation
	}

	public class MapDeleteOperation : WWWOperation
	{
		private WWWModel result;
		
		#region implement WWWOperation
		public void Setup(long mapId)
		{
			isNeedSaveRequest = false;
			retryDialogType = Types.RetryDialogType.YesNoOrTitle;
			
			// Unlike copy and supply, delete sends the id as a long inside a keyed object, not as
			// form text.
			var param = CreateSerializableObject();
			param.Add("mid", mapId);
			SetupObject(urlGenerator("map/delete"), param);
		}
		
		public override object GetResult()
		{
			return result;
		}
		
		public override WWWModel ParseResult(string json)
		{
			result = JsonMapper.ToObject<WWWModel>(json);
			return result;
		}
		#endregion // implement WWWOperation
	}

	public class MapCreateOperation : WWWOperation
	{
		private MapCreateResult result;
		
		#region implement WWWOperation
		public void Setup(MapCreateRequest request)
		{
			isNeedSaveRequest = false;
			retryDialogType = Types.RetryDialogType.YesNoOrTitle;
			
			var param = new Dictionary<string, object>();
			// The whole MapCreateRequest is nested under one key, req, in a plain Dictionary
			// rather than one from CreateSerializableObject.
			param.Add("req", request);
			SetupObject(urlGenerator("map/create"), param);
		}
		
		public override object GetResult()
		{
			return result;
		}
		
		public override WWWModel ParseResult(string json)
		{
			result = JsonMapper.ToObject<MapCreateResult>(json);
			return result;
		}
		#endregion // implement WWWOperation
	}

	public class MapFriendListOperation : WWWOperation
	{
		private MapFriendListResult result;
		
		#region implement WWWOperation
		public void Setup()
		{
			isNeedSaveRequest = false;
			retryDialogType = Types.RetryDialogType.YesNoOrTitle;
			
			var param = new UnityEngine.WWWForm();
			// The uid from WWWHelper.GetUid is the only form field.
			param.AddField("uid", WWWHelper.GetUid());
			SetupPost(urlGenerator("map/flist"), param);
		}
		
		public override object GetResult()
		{
			return result;
		}
		
		public override WWWModel ParseResult(string json)
		{
			result = JsonMapper.ToObject<MapFriendListResult>(json);
			return result;
		}
		#endregion // implement WWWOperation
	}

	public class MapFriendMapOperation : WWWOperation
	{
		private MapFriendMapResult result;
		
		#region implement WWWOperation
		public void Setup(int friendId)
		{
			isNeedSaveRequest = false;
			retryDialogType = Types.RetryDialogType.YesNoOrTitle;
			
			var param = CreateSerializableObject();
			// The friend id goes under fid, the same key that start and skip use.
			param.Add("fid", friendId);
			SetupObject(urlGenerator("map/fmap"), param);
		}
		
		public override object GetResult()
		{
			return result;
		}
		
		public override WWWModel ParseResult(string json)
		{
			result = JsonMapper.ToObject<MapFriendMapResult>(json);
			return result;
		}
		#endregion // implement WWWOperation
	}

	public class MapSupplyOperation : WWWOperation
	{
		private WWWModel result;
		
		#region implement WWWOperation
		/// <summary>
		/// Supply sets neither isNeedSaveRequest nor retryDialogType, so both keep whatever the
		/// base class holds; its id travels as form text, as in copy.
		/// </summary>
		public void Setup(long mapId)
		{
			var param = new UnityEngine.WWWForm();
			param.AddField("mid", mapId.ToString());
			SetupPost(urlGenerator("map/supply"), param);
		}
		
		public override object GetResult()
		{
			return result;
		}
		
		public override WWWModel ParseResult(string json)
		{
			result = JsonMapper.ToObject<WWWModel>(json);
			return result;
		}
		#endregion // implement WWWOperation
	}

	public class MapGetOperation : WWWOperation
	{
		private MapGetResult result;
		
		#region implement WWWOperation
		public void Setup(long mapId)
		{
			isNeedSaveRequest = false;
			retryDialogType = Types.RetryDialogType.YesNoOrTitle;
			
			// Get sends mid as a long in a keyed object and reads MapGetResult.
			var param = CreateSerializableObject();
			param.Add("mid", mapId);
			SetupObject(urlGenerator("map/get"), param);
		}
		
		public override object GetResult()
		{
			return result;
		}
		
		public override WWWModel ParseResult(string json)
		{
			result = JsonMapper.ToObject<MapGetResult>(json);
			return result;
		}
		#endregion // implement WWWOperation
	}
}
