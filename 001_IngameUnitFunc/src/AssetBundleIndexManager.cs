using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UniRx;

/// <summary>
/// The asset bundle index (asset_bundle.json of an asset bundle version): which bundle holds which
/// resource, and the CRC of each bundle. Bundles live in the cache folder; the CRC of each cached
/// one is kept in the asset bundle save data, so only new or changed bundles are downloaded.
/// </summary>
public class AssetBundleIndexManager
{
	public const string IndexFileName = "asset_bundle.json";

	AssetBundleIndexModel index = new AssetBundleIndexModel();
	string version;
	/// <summary>Resource name (as listed, and its file name alone) to bundle name.</summary>
	Dictionary<string, string> resourceToBundle = new Dictionary<string, string>();

	/// <summary>
	/// Folder of a version on the asset bundle host: host, platform, version.
	/// </summary>
	string GetBaseUrl()
	{
		return WWWHelper.GetAssetBundleUrl() + PlatformHelper.PlatformRuntimeShortName + "/" + version + "/";
	}

	/// <summary>
	/// Downloads the index of the version and makes it current; a copy is kept in the cache folder.
	/// </summary>
	public IObservable<AssetBundleIndexModel> DownloadAssetBundleIndexAsync(string ver)
	{
		version = ver;
		return WWWHelper.DownloadTextAsync(GetBaseUrl() + IndexFileName).Select(json =>
		{
			var model = LitJson.JsonMapper.ToObject<AssetBundleIndexModel>(json);
			SetIndex(model);
			var path = AssetBundleHelper.GetCachePath(IndexFileName);
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			File.WriteAllText(path, json);
			return model;
		});
	}

	void SetIndex(AssetBundleIndexModel model)
	{
		index = model;
		var map = new Dictionary<string, string>();
		if (model.assetBundles != null)
		{
			foreach (var info in model.assetBundles)
			{
				if (info.files == null)
				{
					continue;
				}
				foreach (var file in info.files)
				{
					map[file] = info.name;
					var fileName = Path.GetFileName(file);
					if (!map.ContainsKey(fileName))
					{
						map[fileName] = info.name;
					}
				}
			}
		}
		resourceToBundle = map;
	}

	/// <summary>The bundle holding the resource, or null.</summary>
	public string ResourceNameToBundleName(string resourceName)
	{
		string bundleName;
		return resourceToBundle.TryGetValue(resourceName, out bundleName) ? bundleName : null;
	}

	public bool HasResource(string resourceName)
	{
		return resourceToBundle.ContainsKey(resourceName);
	}

	Dictionary<string, uint> SavedCrcs
	{
		get
		{
			var saveData = SingletonMonoBehaviour<SaveManager>.Instance.AsssetBundleSaveData;
			if (saveData.crc32Values == null)
			{
				saveData.crc32Values = new Dictionary<string, uint>();
			}
			return saveData.crc32Values;
		}
	}

	/// <summary>
	/// Deletes the cached bundles that the index no longer lists or lists with another CRC.
	/// </summary>
	public IObservable<Unit> DeleteOldFilesAsync()
	{
		return Observable.Defer(() =>
		{
			var saveManager = SingletonMonoBehaviour<SaveManager>.Instance;
			var crcs = SavedCrcs;
			foreach (var name in crcs.Keys.ToList())
			{
				var info = index.FindInfoByName(name);
				if (info != null && info.crc == crcs[name])
				{
					continue;
				}
				var path = AssetBundleHelper.GetCachePath(name);
				if (File.Exists(path))
				{
					File.Delete(path);
				}
				crcs.Remove(name);
				saveManager.IsDirtyAbSaveData = true;
			}
			return Observable.Return(Unit.Default);
		});
	}

	/// <summary>
	/// Downloads the bundles of the index that are not cached with their CRC, a few at a time,
	/// reporting progress to AssetBundleManager. Fails with StorageSizeOverException when the disk
	/// has less free space than GameRuleManager.storagePaddingSize.
	/// </summary>
	public IObservable<Unit> DownloadAssetBundlesAsync()
	{
		return Observable.Defer(() =>
		{
			var saveManager = SingletonMonoBehaviour<SaveManager>.Instance;
			var crcs = SavedCrcs;
			var targets = new Dictionary<string, AssetBundleInfo>();
			if (index.assetBundles != null)
			{
				foreach (var info in index.assetBundles)
				{
					uint crc;
					if (crcs.TryGetValue(info.name, out crc) && crc == info.crc && File.Exists(AssetBundleHelper.GetCachePath(info.name)))
					{
						continue;
					}
					targets[GetBaseUrl() + info.name] = info;
				}
			}
			if (targets.Count == 0)
			{
				return Observable.Return(Unit.Default);
			}

			var padding = SingletonMonoBehaviour<GameRuleManager>.Instance.storagePaddingSize;
			var available = GetAvailableSize(AssetBundleHelper.GetCachePath(IndexFileName));
			if (available < padding)
			{
				return Observable.Throw<Unit>(new Exceptions.StorageSizeOverException(padding, available));
			}

			int done = 0;
			var manager = SingletonMonoBehaviour<AssetBundleManager>.Instance;
			manager.UpdateProgress(done, targets.Count);
			return WWWHelper.PipelineDownloadAsObservable(targets.Keys.ToList(), WWWHelper.ParallelDownloadNum)
				.Do(www =>
				{
					var info = targets[www.url];
					var path = AssetBundleHelper.GetCachePath(info.name);
					Directory.CreateDirectory(Path.GetDirectoryName(path));
					File.WriteAllBytes(path, www.bytes);
					crcs[info.name] = info.crc;
					saveManager.IsDirtyAbSaveData = true;
					done++;
					manager.UpdateProgress(done, targets.Count);
				})
				.Last()
				.Select(_ => Unit.Default);
		});
	}

	/// <summary>Free bytes on the drive of the path.</summary>
	static long GetAvailableSize(string path)
	{
		var root = Path.GetPathRoot(Path.GetFullPath(path));
		return new DriveInfo(root).AvailableFreeSpace;
	}
}
