// Stand-in for Unity's engine: Resources (text and bytes from a folder on disk), PlayerPrefs (a file
// under persistentDataPath), AssetBundle (a bundle file read as a zip archive of assets) and Profiler.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Reads from UNITY_RESOURCES_PATH if set, else the "Resources" folder beside the program.
	/// TextAsset: &lt;path&gt;.txt|.json|.bytes|.csv (also .xml, .html, .yaml); Texture2D: .png|.jpg.
	/// Prefabs and other engine assets are absent: GameObject (and other) loads give null;
	/// a GUISkin load gives the default skin.
	/// </summary>
	public static class Resources
	{
		static readonly string[] textExts = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml" };
		static readonly string[] imageExts = { ".png", ".jpg", ".jpeg" };

		public static string Root
		{
			get
			{
				var env = Environment.GetEnvironmentVariable("UNITY_RESOURCES_PATH");
				return string.IsNullOrEmpty(env) ? Path.Combine(AppContext.BaseDirectory, "Resources") : env;
			}
		}

		static string FindFile(string path, string[] exts)
		{
			foreach (var ext in exts)
			{
				var f = Path.Combine(Root, path + ext);
				if (File.Exists(f)) return f;
			}
			return null;
		}

		static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static GameObject assetRoot;

		/// <summary>
		/// Lets the host or a test stand in for a prefab asset: a GameObject with the given components,
		/// kept under an inactive root (so nothing of it runs) until Load and Instantiate copy it.
		/// </summary>
		public static GameObject AddPrefab(string path, params Type[] components)
		{
			if (assetRoot == null)
			{
				assetRoot = new GameObject("(assets)");
				assetRoot.SetActive(false);
				Object.DontDestroyOnLoad(assetRoot);
			}
			var prefab = new GameObject(Path.GetFileName(path));
			prefab.transform.SetParent(assetRoot.transform, false);
			foreach (var c in components) prefab.AddComponent(c);
			prefabs[path] = prefab;
			return prefab;
		}

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (string.IsNullOrEmpty(path)) return null;
			var type = systemTypeInstance ?? typeof(Object);
			if (type.IsAssignableFrom(typeof(TextAsset)))
			{
				var f = FindFile(path, textExts);
				if (f != null) return new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileName(path) };
			}
			if (type.IsAssignableFrom(typeof(Texture2D)))
			{
				var f = FindFile(path, imageExts);
				if (f != null)
				{
					var tex = new Texture2D(2, 2) { name = Path.GetFileName(path) };
					tex.LoadImage(File.ReadAllBytes(f));
					return tex;
				}
			}
			if (type == typeof(GUISkin)) return new GUISkin { name = Path.GetFileName(path) };
			if (prefabs.TryGetValue(path, out var prefab) && prefab != null)
			{
				if (type.IsAssignableFrom(typeof(GameObject))) return prefab;
				if (typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
			}
			return null;
		}
		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			op.Complete();
			return op;
		}
	}

	/// <summary>Keys kept in "PlayerPrefs.json" under Application.persistentDataPath, written on each change.</summary>
	public static class PlayerPrefs
	{
		static readonly object gate = new object();
		static Dictionary<string, JsonElement> values;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, JsonElement> Values
		{
			get
			{
				if (values == null)
				{
					values = new Dictionary<string, JsonElement>();
					if (File.Exists(FilePath))
					{
						try { values = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) ?? values; }
						catch (JsonException e) { Debug.LogWarning("PlayerPrefs: unreadable file " + FilePath + ": " + e.Message); }
					}
				}
				return values;
			}
		}
		static void Put(string key, object value)
		{
			lock (gate)
			{
				Values[key] = JsonSerializer.SerializeToElement(value);
				Save();
			}
		}
		static bool TryGet(string key, JsonValueKind kind, out JsonElement e)
		{
			lock (gate)
			{
				if (key != null && Values.TryGetValue(key, out e) && e.ValueKind == kind) return true;
				e = default(JsonElement);
				return false;
			}
		}

		public static void SetString(string key, string value) { Put(key, value ?? ""); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return TryGet(key, JsonValueKind.String, out var e) ? e.GetString() : defaultValue; }
		public static bool HasKey(string key) { lock (gate) return key != null && Values.ContainsKey(key); }
		public static void DeleteKey(string key)
		{
			lock (gate) { if (key != null && Values.Remove(key)) Save(); }
		}
		public static void DeleteAll()
		{
			lock (gate) { Values.Clear(); Save(); }
		}
		public static void Save()
		{
			lock (gate)
			{
				if (values == null) return;
				File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
			}
		}
		/// <summary>Forgets the cached keys so the next call reads the file again (after Application.persistentDataPath changed).</summary>
		internal static void Reload() { lock (gate) values = null; }
	}

	public sealed class AssetBundleCreateRequest : AsyncOperation
	{
		internal AssetBundle bundle;
		public AssetBundle assetBundle { get { return bundle; } }
	}

	public sealed class AssetBundleRequest : AsyncOperation
	{
		internal Object loaded;
		public Object asset { get { return loaded; } }
	}

	/// <summary>
	/// An asset bundle file is read as a zip archive: each entry is an asset, named by its path in lower
	/// case as Unity names bundle assets. TextAsset and Texture2D loads read the entry; others give null.
	/// A file that is not a zip archive opens as a bundle without assets.
	/// </summary>
	public sealed class AssetBundle : Object
	{
		readonly Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();

		static AssetBundle Open(byte[] data, string name)
		{
			var ab = new AssetBundle { name = name ?? "" };
			try
			{
				using (var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
					foreach (var e in zip.Entries)
					{
						if (e.FullName.EndsWith("/")) continue;
						using (var s = e.Open())
						using (var ms = new MemoryStream())
						{
							s.CopyTo(ms);
							ab.entries[e.FullName.ToLowerInvariant()] = ms.ToArray();
						}
					}
			}
			catch (InvalidDataException) { }
			return ab;
		}

		public static AssetBundle LoadFromFile(string path)
		{
			if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
			return Open(File.ReadAllBytes(path), Path.GetFileName(path));
		}
		public static AssetBundleCreateRequest LoadFromFileAsync(string path)
		{
			var r = new AssetBundleCreateRequest { bundle = LoadFromFile(path) };
			r.Complete();
			return r;
		}

		public string[] GetAllAssetNames() { return new List<string>(entries.Keys).ToArray(); }

		string Find(string name)
		{
			if (name == null) return null;
			var n = name.ToLowerInvariant();
			if (entries.ContainsKey(n)) return n;
			foreach (var k in entries.Keys)
				if (Path.GetFileNameWithoutExtension(k) == n || Path.GetFileName(k) == n) return k;
			return null;
		}

		public Object LoadAsset(string name, Type type)
		{
			var key = Find(name);
			if (key == null) return null;
			var data = entries[key];
			var ext = Path.GetExtension(key);
			var assetName = Path.GetFileNameWithoutExtension(key);
			bool image = ext == ".png" || ext == ".jpg" || ext == ".jpeg";
			if (image && type.IsAssignableFrom(typeof(Texture2D)))
			{
				var tex = new Texture2D(2, 2) { name = assetName };
				tex.LoadImage(data);
				return tex;
			}
			if (!image && type.IsAssignableFrom(typeof(TextAsset))) return new TextAsset(data) { name = assetName };
			return null;
		}
		public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object { return LoadAssetAsync(name, typeof(T)); }
		public AssetBundleRequest LoadAssetAsync(string name, Type type)
		{
			var r = new AssetBundleRequest { loaded = LoadAsset(name, type) };
			r.Complete();
			return r;
		}
		public void Unload(bool unloadAllLoadedObjects) { entries.Clear(); destroyed = true; }
	}

	/// <summary>Memory figures of this process (GC heap), in bytes.</summary>
	public static class Profiler
	{
		public static uint usedHeapSize { get { return (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false)); } }
		public static uint GetMonoHeapSize() { return (uint)Math.Min(uint.MaxValue, GC.GetGCMemoryInfo().HeapSizeBytes); }
		public static uint GetMonoUsedSize() { return (uint)Math.Min(uint.MaxValue, GC.GetTotalMemory(false)); }
		public static uint GetTotalAllocatedMemory() { return (uint)Math.Min(uint.MaxValue, GC.GetTotalAllocatedBytes()); }
		public static uint GetTotalReservedMemory() { return (uint)Math.Min(uint.MaxValue, Environment.WorkingSet); }
	}
}
