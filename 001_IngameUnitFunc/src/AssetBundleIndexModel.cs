/*
 * Serializable index of asset bundles, each entry with a name, a crc and a file list.
 */
using System;

[Serializable]
public class AssetBundleInfo {
	public string name;
	public uint crc;
	public string[] files;

	public AssetBundleInfo() {
	}

	/// <summary>
	/// Assigns the arrays by reference, without copying them.
	/// </summary>
	public static AssetBundleInfo Create(string name, uint crc, string[] files) {
		var it = new AssetBundleInfo();
		it.name = name;
		it.crc = crc;
		it.files = files;
		return it;
	}
}

[Serializable]
public class AssetBundleIndexModel
{
	public AssetBundleInfo[] assetBundles;

	/// <summary>
	/// Returns the first entry whose name equals the argument exactly. Returns null when the array
	/// is null or nothing matches.
	/// </summary>
	public AssetBundleInfo FindInfoByName(string name) {
		if (null == assetBundles) { return null; }
		foreach (var it in assetBundles) {
			if (it.name == name) {
				return it;
			}
		}
		return null;
	}
}
