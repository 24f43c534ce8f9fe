using System;
using System.Collections;
using System.IO;
using UniRx;
using UnityEngine;

/// <summary>
/// Where downloaded asset bundles are kept and how they are opened and read.
/// </summary>
public static class AssetBundleHelper
{
	const string CacheFolderName = "AssetBundles";

	/// <summary>URL prefix of the bundles shipped with the app (StreamingAssets), ending in '/'.</summary>
	public static string StreamingAssetsPath
	{
		get { return "file://" + Application.streamingAssetsPath + "/"; }
	}

	static string CacheRoot
	{
		get { return Path.Combine(Application.temporaryCachePath, CacheFolderName); }
	}

	/// <summary>The file a downloaded bundle (or the bundle index) is kept in.</summary>
	public static string GetCachePath(string name)
	{
		return Path.Combine(CacheRoot, name);
	}

	/// <summary>Opens a downloaded bundle from the cache at once; null when it is not there.</summary>
	public static AssetBundle GetImmediateFromFile(string abName)
	{
		var path = GetCachePath(abName);
		if (!File.Exists(path))
		{
			Debug.LogWarning("AssetBundleHelper: not in the cache: " + path);
			return null;
		}
		return AssetBundle.LoadFromFile(path);
	}

	/// <summary>Deletes every downloaded bundle and the bundle index.</summary>
	public static void ClearAssetsCache()
	{
		var root = CacheRoot;
		if (Directory.Exists(root))
		{
			Directory.Delete(root, true);
		}
	}

	/// <summary>Unloads every open bundle and its assets, then calls onComplete.</summary>
	public static void UnloadAllAssetBundle(Action onComplete)
	{
#pragma warning disable 612, 618
		SingletonMonoBehaviour<AssetBundleManager>.Instance.UnloadAllAssetBundle(onComplete);
#pragma warning restore 612, 618
	}

	/// <summary>
	/// Coroutine that loads the asset from the bundle and gives it to the observer (then completes);
	/// nothing when cancelled, an error when the bundle has no such asset.
	/// </summary>
	public static IEnumerator LoadAssetRoutine<T>(IObserver<T> observer, CancellationToken cancellationToken, AssetBundle assetBundle, string assetName)
		where T : UnityEngine.Object
	{
		var request = assetBundle.LoadAssetAsync<T>(assetName);
		yield return request;
		if (cancellationToken.IsCancellationRequested)
		{
			yield break;
		}
		var asset = request.asset as T;
		if (asset == null)
		{
			observer.OnError(new Exception("LoadAsset failed: '" + assetName + "' in " + assetBundle.name));
			yield break;
		}
		observer.OnNext(asset);
		observer.OnCompleted();
	}
}
