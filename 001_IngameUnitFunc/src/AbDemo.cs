/*
 * Collects the tk2d sprites under this object once in Start, then draws an on-screen button panel
 * for loading and releasing assets and for showing memory use in megabytes. The sprite buttons
 * pass the first collected sprite to BundleSpriteSwitcher. The "2", "3" and "4" buttons load a
 * prefab, a text asset or an audio clip through AssetBundleManager, either with a callback or
 * directly. These buttons share the `disposable` and `unload2` fields, and each calls Unload2
 * before it loads, so the previous request is disposed and its asset released first.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AbDemo : MonoBehaviour {

	/// <summary>
	/// Filled in Start from the child objects; the sprite buttons use index 0, so at least one
	/// child must carry a tk2dBaseSprite.
	/// </summary>
	List<tk2dBaseSprite> sprites;

	void Start() {
		sprites = new List<tk2dBaseSprite>();
		GameObjectHelper.ForEachChildren (this.transform, obj => {
			var sprite = obj.GetComponent<tk2dBaseSprite>();
			if (sprite != null) {
				sprites.Add(sprite);
			}
		});
	}

	/// <summary>
	/// Set by a load to release the asset it obtained; captures the local by reference so Unload
	/// can be given that variable.
	/// </summary>
	Action unload2 = null;
	/// <summary>
	/// Handle of the pending async load, kept so a later load or unload can dispose it.
	/// </summary>
	IDisposable disposable = null;
	Vector2 scrollPos = new Vector2();

	/// <summary>
	/// Disposes the request before releasing the asset; both fields are nulled, so a second call
	/// does nothing.
	/// </summary>
	void Unload2 () {
		if (disposable != null) {
			disposable.Dispose();
			disposable = null;
		}
		if (unload2 != null) {
			unload2();
			unload2 = null;
		}
	}

	void OnGUI () {	
		var rect = new Rect(0, 0, 320, 640);
		GUILayout.BeginArea(rect);
		scrollPos = GUILayout.BeginScrollView(scrollPos,"box");

		if (GUILayout.Button ("Load Async Sprite")) {
			var frameName = "unit_0001_01_SpriteCollection";
			var spriteName = "unit_0001_01";
			BundleSpriteSwitcher.AddComponentTo(sprites[0]).Switch (frameName, spriteName, () => {

			});
		}

		if (GUILayout.Button ("Load Just Sprite")) {
			var frameName = "unit_0001_01_SpriteCollection";
			var spriteName = "unit_0001_01";
			BundleSpriteSwitcher.AddComponentTo(sprites[0]).SwitchJust (frameName, spriteName);
		}

		if (GUILayout.Button("UnLoad Sprite")) {
			BundleSpriteSwitcher.AddComponentTo(sprites[0]).SwitchEmpty();
		}

		if (GUILayout.Button ("Load Async 2")) {
			var scdName = "unit_0001_01_SpriteCollection.prefab";
			Unload2();
			// unload2 is assigned only when the callback runs, so until then Unload2 has only the
			// handle to dispose.
			disposable = AssetBundleManager.Instance.LoadOrNull<GameObject>(scdName, (scdObj) => {
				var scd = GameObjectHelper.GetComponentWithAssert<tk2dSpriteCollectionData>(scdObj);
				var tmp = scd.inst;
				unload2 = () => { AssetBundleManager.Instance.Unload(ref scdObj); };
			});
		}

		if (GUILayout.Button ("Load Just 2")) {
			var scdName = "unit_0001_01_SpriteCollection.prefab";
			Unload2();
			// Loaded synchronously, so no handle is stored and unload2 is set at once.
			var scdObj = AssetBundleManager.Instance.GetOrNull<GameObject>(scdName);
			var scd = GameObjectHelper.GetComponentWithAssert<tk2dSpriteCollectionData>(scdObj);
			unload2 = () => { AssetBundleManager.Instance.Unload(ref scdObj); };
		}

		if (GUILayout.Button ("UnLoad2")) {
			Unload2();
		}

		if (GUILayout.Button ("Load Async 3")) {
			var scriptName = "trap_001_clips.json";
			Unload2();
			disposable = AssetBundleManager.Instance.LoadOrNull<TextAsset>(scriptName, (resource) => {
				unload2 = () => { AssetBundleManager.Instance.Unload(ref resource); };
			});
		}

		if (GUILayout.Button ("Load Just 3")) {
			var scriptName = "trap_001_clips.json";
			Unload2();
			var resource = AssetBundleManager.Instance.GetOrNull<TextAsset>(scriptName);
			unload2 = () => { AssetBundleManager.Instance.Unload(ref resource); };
		}

		if (GUILayout.Button ("Load Async 4")) {
			var scriptName = "bgm_forest.mp3";
			Unload2();
			disposable = AssetBundleManager.Instance.LoadOrNull<AudioClip>(scriptName, (resource) => {
				unload2 = () => { AssetBundleManager.Instance.Unload(ref resource); };
			});
		}

		if (GUILayout.Button ("Load Just 4 ")) {
			var scriptName = "bgm_forest.mp3";
			Unload2();
			var resource = AssetBundleManager.Instance.GetOrNull<AudioClip>(scriptName);
			unload2 = () => { AssetBundleManager.Instance.Unload(ref resource); };
		}

		if (GUILayout.Button ("UnLoadUnusedAssets")) {
			Resources.UnloadUnusedAssets();
		}

		if (GUILayout.Button ("System.GC.Collect")) {
			GC.Collect();
		}

		// Integer division gives whole megabytes, e.g. 5,500,000 bytes shows as 5.
		var usedHeapSize = Profiler.usedHeapSize / (1024 * 1024);
		var totalReservedMemory = Profiler.GetTotalReservedMemory () / (1024 * 1024);
		var totalAllocatedMemory = Profiler.GetTotalAllocatedMemory () / (1024 * 1024);
		var monoUsedSize = Profiler.GetMonoUsedSize () / (1024 * 1024);
		var monoHeapSize = Profiler.GetMonoHeapSize () / (1024 * 1024);
		// Passing true forces a collection before measuring, and this runs on every OnGUI call.
		var gcTotalMemory = GC.GetTotalMemory(true) / (1024 * 1024);
		var text = "usedHeap: "+usedHeapSize+"\ntotalReserved: "+totalReservedMemory+"\ntotalAllocated: "+totalAllocatedMemory+"\nmonoUsedSize: "+monoUsedSize+"\nmonoHeapSize: "+monoHeapSize+"\ngc.total"+gcTotalMemory+"\n";
		GUILayout.Label (text);

		GUILayout.EndScrollView ();
		GUILayout.EndArea();
	}
}
