// Stand-in for Unity's engine: Application (data folders from settings, OpenURL logged, LoadLevel, Quit),
// Screen, SystemInfo, Input (nothing pressed unless set), Caching, and their enums.
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }
	public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumberPad = 4 }

	public static class Application
	{
		static string persistentPath;

		/// <summary>UNITY_PERSISTENT_DATA_PATH if set, else a folder under the temp path (created).</summary>
		public static string persistentDataPath
		{
			get
			{
				if (persistentPath == null)
				{
					var env = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
					persistentPath = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "unity-persistent-data") : env;
					Directory.CreateDirectory(persistentPath);
				}
				return persistentPath;
			}
		}
		/// <summary>UNITY_STREAMING_ASSETS_PATH if set, else StreamingAssets beside the program.</summary>
		public static string streamingAssetsPath
		{
			get
			{
				var env = Environment.GetEnvironmentVariable("UNITY_STREAMING_ASSETS_PATH");
				return string.IsNullOrEmpty(env) ? Path.Combine(AppContext.BaseDirectory, "StreamingAssets") : env;
			}
		}
		/// <summary>UNITY_TEMPORARY_CACHE_PATH if set, else a folder under the temp path (created).</summary>
		public static string temporaryCachePath
		{
			get
			{
				var env = Environment.GetEnvironmentVariable("UNITY_TEMPORARY_CACHE_PATH");
				var p = string.IsNullOrEmpty(env) ? Path.Combine(Path.GetTempPath(), "unity-temporary-cache") : env;
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static int targetFrameRate { get; set; } = -1;

		/// <summary>A real connection is assumed; UNITY_NETWORK_REACHABLE=0 reports none.</summary>
		public static NetworkReachability internetReachability
		{
			get { return Environment.GetEnvironmentVariable("UNITY_NETWORK_REACHABLE") == "0" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
		}

		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }

		[Obsolete("Use SceneManager.LoadScene")]
		public static void LoadLevel(string name) { SceneManagement.SceneManager.LoadScene(name); }

		/// <summary>Raised by Quit after OnApplicationQuit has been sent; the host ends the program.</summary>
		public static event Action quitting;
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			EngineLoop.Broadcast("OnApplicationQuit", null);
			quitting?.Invoke();
		}
		internal static void ResetState() { persistentPath = null; PlayerPrefs.Reload(); }
	}

	public static class Screen
	{
		public static int width { get; set; } = 640;
		public static int height { get; set; } = 1136;
	}

	public static class SystemInfo
	{
		static string deviceId;
		/// <summary>A stable id for this machine, derived from its name.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				if (deviceId == null)
				{
					using (var sha = SHA1.Create())
					{
						var h = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
						var sb = new StringBuilder();
						foreach (var b in h) sb.Append(b.ToString("x2"));
						deviceId = sb.ToString();
					}
				}
				return deviceId;
			}
		}
	}

	/// <summary>Input: nothing is pressed unless the host or a test sets it (SetKey, with KeyCode.Mouse0 + n for mouse button n; mousePosition).</summary>
	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
		static int changedFrame = -1;

		public static Vector3 mousePosition { get; set; }

		static bool Current() { return changedFrame == Time.frameCount; }

		/// <summary>Presses or releases a key (or KeyCode.Mouse0.. for mouse buttons) for the next frame.</summary>
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (changedFrame != Time.frameCount + 1) { down.Clear(); up.Clear(); }
			changedFrame = Time.frameCount + 1;
			if (pressed) { if (held.Add(key)) down.Add(key); }
			else if (held.Remove(key)) up.Add(key);
		}

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return Current() && down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return Current() && up.Contains(key); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }

		internal static void Reset()
		{
			held.Clear(); down.Clear(); up.Clear();
			changedFrame = -1;
			mousePosition = Vector3.zero;
		}
	}

	public enum KeyCode
	{
		None = 0, Escape = 27, D = 100, Mouse0 = 323
	}

	/// <summary>The asset bundle cache: bundles are not downloaded here, so it is empty.</summary>
	public static class Caching
	{
		public static long maximumAvailableDiskSpace { get; set; } = 4L * 1024 * 1024 * 1024;
		public static long spaceFree { get { return maximumAvailableDiskSpace - spaceOccupied; } }
		public static long spaceOccupied { get { return 0; } }
		public static bool CleanCache() { return true; }
	}
}
