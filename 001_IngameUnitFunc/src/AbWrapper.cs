/*
 * Loads assets by name out of one asset bundle, keeping one shared wrapper per asset name and
 * opening the bundle only while a fresh load needs it. LoadImmediate loads synchronously and
 * AssetLoad is a coroutine that reads the cached bundle file. Each loaded object is recorded in
 * the parent's AssetToNames map, which is how Unload gets from an object back to its wrapper. The
 * release callback built in GetResourceWrapper fully unloads the bundle once no wrapper still
 * holds a resource.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AbWrapper
{
	AssetBundleManager parent;
	public string abName;
	public AssetBundle ab;
	/// <summary>
	/// Keyed by asset name only. Entries are added in GetResourceWrapper and are not removed
	/// anywhere in this class.
	/// </summary>
	Dictionary<string, SharedResource<UnityEngine.Object>> assetWrappers = new Dictionary<string, SharedResource<UnityEngine.Object>>();

	public AbWrapper(AssetBundleManager _parent, string _abName)
	{
		parent = _parent;
		abName = _abName;
	}

	public T LoadImmediate<T>(string assetName)
		where T : UnityEngine.Object
	{
		// The bundle name comes from the parent's mapping for this asset, not from the abName
		// field. An empty result returns null before the wrapper map is touched.
		var abName = parent.AssetNameToBundleName(assetName);
		if (string.IsNullOrEmpty(abName)) { return null; }

		var assetWrapper = GetResourceWrapper(assetName, typeof(T));
		// The bundle is opened only when this wrapper holds no resource and no bundle is open, so
		// a cached asset is served without reading a file.
		if (null == assetWrapper.Resource && null == ab)
		{
			if (typeof(T) == typeof(AudioClip))
			{
				ab = AssetBundleHelper.GetImmediateFromFile(abName);
			}
			else
			{
				ab = AssetBundleHelper.GetImmediateFromFile(abName);
			}
		}

		// Unloading with false closes the bundle but keeps the returned object loaded.
		var asset = assetWrapper.Acquire() as T;
		UnloadAb(false);
		return asset;
	}


	public IEnumerator AssetLoad(string assetName, Type assetType, Action<UnityEngine.Object> OnNext)
	{
		var assetWrapper = GetResourceWrapper(assetName, assetType);
		UnityEngine.Object assetObj = null;

		if (null == assetWrapper.Resource && null == ab)
		{
			// If the cache file is missing, the coroutine ends without calling OnNext.
			string path = AssetBundleHelper.GetCachePath(abName);
			if (!System.IO.File.Exists(path))
			{
				yield break;
			}
			var abReq = AssetBundle.LoadFromFileAsync(path);			
			yield return abReq;
			ab = abReq.assetBundle;
		}

		if (null != assetWrapper.Resource)
		{
			assetObj = assetWrapper.Acquire();
		}
		else
		{
			// On a fresh load, the count is raised and resource is assigned here directly, not
			// through Acquire, so the wrapper's loader callback is not used on this path.
			assetWrapper.ReferenceCount += 1;

			var assetNameWithoutExt = System.IO.Path.GetFileNameWithoutExtension(assetName);
			var assetPath = "xxx";
			foreach (var n in ab.GetAllAssetNames())
			{
				// This is a suffix match against the lower-cased asset name. For example, n =
				// "assets/units/hero.prefab" has 24 characters and "Hero.prefab" has 11;
				// LastIndexOf gives 13, which equals 24 - 11, so n is chosen.
				if (n.LastIndexOf(assetName.ToLower()) == n.Length - assetName.Length)
				{
					assetPath = n;
					break;
				}
			}
			assetWrapper.resource = ab.LoadAsset(assetPath, assetType);
			assetObj = assetWrapper.Resource;

			// ReferenceEquals tests for a true null rather than Unity's overloaded equality. A
			// null result throws with every asset name in the bundle.
			if (ReferenceEquals(assetObj, null))
			{
				throw new System.Exception("LoadAssset from '" + abName + "' failed,\n"
					+ " assetName: '" + assetName + "',\n"
					+ " assetNameWithoutExt: '" + assetNameWithoutExt + "',\n"
					+ " assetPath: '" + assetPath + "',\n"
					+ " allAssetNames: " + ab.GetAllAssetNames().MkString("[", ",", "]"));
			}

			UnloadAb(false);
			// This entry is what lets Unload find the wrapper from the object.
			parent.AssetToNames[assetObj] = assetName;
		}
		OnNext(assetObj);
	}

	/// <summary>
	/// Passing true also unloads objects already loaded from the bundle, while false keeps them.
	/// Clearing ab lets the next load reopen the bundle.
	/// </summary>
	void UnloadAb(bool unloadAllLoadedObjects)
	{
		if (null == ab) { return; }
		ab.Unload(unloadAllLoadedObjects);
		ab = null;
	}

	SharedResource<UnityEngine.Object> GetResourceWrapper(string assetName, Type assetType)
	{
		// The first call for a name fixes the type the loader captures. Later calls with the same
		// name reuse that wrapper whatever type they pass.
		var assetWrapperOpt = assetWrappers.getOrNull(assetName);
		if (null != assetWrapperOpt)
		{
			return assetWrapperOpt;
		}

		var assetWrapper = new SharedResource<UnityEngine.Object>(
			() =>
			{
				var assetNameWithoutExt = System.IO.Path.GetFileNameWithoutExtension(assetName);
				var assetPath = "xxx";
				foreach (var n in ab.GetAllAssetNames())
				{
					if (n.LastIndexOf(assetName.ToLower()) == n.Length - assetName.Length)
					{
						assetPath = n;
						break;
					}
				}
				var assetObj = ab.LoadAsset(assetPath, assetType);
				if (ReferenceEquals(assetObj, null))
				{
					throw new System.Exception("LoadAssset from '" + abName + "' failed,\n"
						+ " assetName: '" + assetName + "',\n"
						+ " assetNameWithoutExt: '" + assetNameWithoutExt + "',\n"
						+ " assetPath: '" + assetPath + "',\n"
						+ " allAssetNames: " + ab.GetAllAssetNames().MkString("[", ",", "]"));
				}
				parent.AssetToNames[assetObj] = assetName;
				return assetObj;
			},
			asset =>
			{
				// This is the release callback. It removes the object from the parent's map, then
				// destroys a prefab (after unloading its tk2d sprite collection textures, if it
				// has them) or unloads any other asset type.
				var removeSuccess = parent.AssetToNames.Remove(asset);
				if (asset is GameObject)
				{
					var prefab = (GameObject)asset;
					var data = prefab.GetComponent<tk2dSpriteCollectionData>();
					if (data != null)
					{
						data.UnloadTextures();
					}
					// The true argument allows destroying an asset rather than only a scene
					// instance.
					GameObject.DestroyImmediate(prefab, true);
				}
				else
				{
					Resources.UnloadAsset(asset);
				}

				if (IsZeroRef())
				{
					UnloadAb(true);
				}
			});
		assetWrapper.name = assetName + " - in " + abName;
		assetWrappers[assetName] = assetWrapper;

		return assetWrapper;
	}

	public void Unload<T>(T asset)
		where T : UnityEngine.Object
	{
		// If the object maps to a null or empty name, nothing is disposed.
		var assetName = parent.AssetToNames.GetOrNullWithAssert(asset, "assetObj");
		if (string.IsNullOrEmpty(assetName)) { return; }

		var assetWrapper = assetWrappers.GetOrNullWithAssert(assetName, "assetName");
		assetWrapper.Dispose();
	}

	/// <summary>
	/// Returns true when no wrapper holds a Resource, which includes an empty map.
	/// </summary>
	public bool IsZeroRef()
	{
		foreach (var assetWrapper in assetWrappers.Values)
		{
			if (null != assetWrapper.Resource) { return false; }
		}
		return true;
	}
}
