// Stand-in for Unity's engine: WWW and WWWForm doing real HTTP with System.Net.Http (GET, POST of form
// fields, raw body with headers). The request runs in the background; the frame loop polls isDone, and
// while a request is in flight each frame waits up to one frame's time for it, so simulated time keeps
// pace with the network.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// Only text fields are supported here; Unity's WWWForm also has AddBinaryData, and when binary
	/// data is added it sends multipart/form-data instead of url-encoded fields.
	/// </summary>
	public class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }

		public Dictionary<string, string> headers
		{
			get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
		}

		/// <summary>The fields, url-encoded.</summary>
		public byte[] data
		{
			get
			{
				var sb = new StringBuilder();
				foreach (var f in fields)
				{
					if (sb.Length > 0) sb.Append('&');
					sb.Append(WWW.EscapeURL(f.Key)).Append('=').Append(WWW.EscapeURL(f.Value));
				}
				return Encoding.UTF8.GetBytes(sb.ToString());
			}
		}
	}

	public class WWW : CustomYieldInstruction, IDisposable
	{
		static readonly HttpClient client = new HttpClient(new SocketsHttpHandler { UseCookies = false, AllowAutoRedirect = true })
		{
			Timeout = System.Threading.Timeout.InfiniteTimeSpan
		};
		static readonly List<WWW> inFlight = new List<WWW>();

		static WWW()
		{
			EngineLoop.beforeFrame += WaitForPending;
		}

		readonly CancellationTokenSource cts = new CancellationTokenSource();
		readonly Task task;
		volatile bool done;
		byte[] body = new byte[0];
		string err;
		Dictionary<string, string> respHeaders = new Dictionary<string, string>();

		public string url { get; private set; }

		public WWW(string url) : this(url, null, null, false) { }
		public WWW(string url, WWWForm form) : this(url, form?.data ?? new byte[0], form?.headers, true) { }
		public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, postData != null) { }

		WWW(string url, byte[] postData, Dictionary<string, string> headers, bool post)
		{
			this.url = url;
			HttpRequestMessage req;
			try
			{
				req = new HttpRequestMessage(post ? HttpMethod.Post : HttpMethod.Get, url);
			}
			catch (Exception e) when (e is UriFormatException || e is ArgumentException || e is InvalidOperationException)
			{
				err = "Malformed URL: " + url;
				done = true;
				task = Task.CompletedTask;
				return;
			}
			string contentType = post ? "application/x-www-form-urlencoded" : null;
			if (headers != null)
				foreach (var h in headers)
				{
					if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) { contentType = h.Value; continue; }
					if (string.Equals(h.Key, "Content-Length", StringComparison.OrdinalIgnoreCase)) continue;
					req.Headers.TryAddWithoutValidation(h.Key, h.Value);
				}
			if (post)
			{
				req.Content = new ByteArrayContent(postData ?? new byte[0]);
				if (contentType != null) req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
			}
			lock (inFlight) inFlight.Add(this);
			task = Run(req);
		}

		async Task Run(HttpRequestMessage req)
		{
			try
			{
				using (req)
				using (var resp = await client.SendAsync(req, cts.Token).ConfigureAwait(false))
				{
					var bytes = await resp.Content.ReadAsByteArrayAsync(cts.Token).ConfigureAwait(false);
					var h = new Dictionary<string, string>();
					h["STATUS"] = "HTTP/" + resp.Version.ToString(2) + " " + (int)resp.StatusCode + " " + resp.ReasonPhrase;
					foreach (var x in resp.Headers) h[x.Key.ToUpperInvariant()] = string.Join("; ", x.Value);
					foreach (var x in resp.Content.Headers) h[x.Key.ToUpperInvariant()] = string.Join("; ", x.Value);
					body = bytes;
					respHeaders = h;
					int code = (int)resp.StatusCode;
					if (code < 200 || code >= 300) err = code + " " + resp.ReasonPhrase;
				}
			}
			catch (OperationCanceledException) { err = "Request aborted"; }
			catch (HttpRequestException e)
			{
				var uri = req.RequestUri;
				if (e.InnerException is SocketException se && (se.SocketErrorCode == SocketError.HostNotFound || se.SocketErrorCode == SocketError.NoData || se.SocketErrorCode == SocketError.TryAgain))
					err = "Could not resolve host: " + uri?.Host;
				else
					err = "Failed to connect to " + uri?.Host + " port " + uri?.Port + ": " + (e.InnerException?.Message ?? e.Message);
			}
			catch (Exception e) { err = e.Message; }
			finally
			{
				done = true;
				lock (inFlight) inFlight.Remove(this);
			}
		}

		static void WaitForPending()
		{
			Task[] tasks;
			lock (inFlight)
			{
				if (inFlight.Count == 0) return;
				tasks = inFlight.ConvertAll(w => w.task).ToArray();
			}
			Task.WaitAny(tasks, TimeSpan.FromSeconds(Time.FrameDuration));
		}

		public bool isDone { get { return done; } }
		public override bool keepWaiting { get { return !done; } }
		/// <summary>
		/// Jumps from 0 straight to 1 on completion, unlike Unity, which reports partial download
		/// progress.
		/// </summary>
		public float progress { get { return done ? 1f : 0f; } }
		public string error { get { return done ? err : null; } }
		public byte[] bytes { get { return done ? body : new byte[0]; } }
		public string text { get { return done ? Encoding.UTF8.GetString(body) : ""; } }
		public Dictionary<string, string> responseHeaders { get { return done ? respHeaders : new Dictionary<string, string>(); } }

		public void Dispose()
		{
			if (!done) cts.Cancel();
		}

		public static string EscapeURL(string s) { return EscapeURL(s, Encoding.UTF8); }
		/// <summary>
		/// The encoding argument is ignored, since WebUtility.UrlEncode always encodes as UTF-8,
		/// whereas Unity's overload escapes with the encoding it is given.
		/// </summary>
		public static string EscapeURL(string s, Encoding e)
		{
			if (s == null) return null;
			if (s.Length == 0) return "";
			return WebUtility.UrlEncode(s);
		}
	}
}
