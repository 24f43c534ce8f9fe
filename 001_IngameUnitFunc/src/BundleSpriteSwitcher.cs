/*
 * Swaps a tk2d sprite onto a sprite collection loaded at run time, from local resources or from
 * AssetBundleManager, and releases the previous collection. Switch is the entry point. It cancels
 * any pending load, reuses the current collection when only the sprite name changes, and otherwise
 * blanks the sprite and loads the named collection, now or through a callback. OnLoadScd applies
 * the result, and OnComplete clears the pending state and calls the caller's callback. Destroy
 * cancels the load and releases the collection, and can run more than once.
 */
using UnityEngine;
using System;

/**
 * SpriteのSpriteCollectionをプレファブから読み込んで置き換えるスクリプト
 * 
 * SpriteのSpriteCollectionを読み込むより前にインスタンス化するような使い方になる
 */
public class BundleSpriteSwitcher : MonoBehaviour {
	[SerializeField]
	private GameObject spriteObj;
	private tk2dBaseSprite sprite;

	private bool isDestroy = false;
	private tk2dSpriteCollectionData spriteCollectionData;
	private string spriteCollectionDataName;
	private string spriteName;
	private Action onComplete;
	/// <summary>
	/// isDirty is set by SwitchEmpty and cleared only in OnComplete. While it is true, Switch skips
	/// its reuse shortcut and reloads.
	/// </summary>
	private bool isDirty = false;

	private int instanceId;
	private static int instanceCount;

	private IDisposable switchRequest;
	private bool isAwaked = false;

	public static BundleSpriteSwitcher AddComponentTo(tk2dBaseSprite sprite) {
		var switcher = GameObjectHelper.GetOrAddComponent<BundleSpriteSwitcher>(sprite.gameObject);
		// Awake is called directly so that sprite is resolved before Unity runs Awake, which it
		// does not do on an inactive object. isAwaked keeps the second call from doing anything.
		switcher.Awake();
		return switcher;
	}

	public void Destroy() {
		// Runs from explicit calls and from OnDestroy. The flag makes the second call do nothing.
		if (isDestroy) {
			return;
		}
		isDestroy = true;
		if (switchRequest != null) {
			switchRequest.Dispose();
			switchRequest = null;
		}
		SingletonMonoBehaviour<AssetBundleManager>.Instance.UnloadComponent(ref spriteCollectionData);
		
		spriteObj = null;
		sprite = null;
		onComplete = null;
	}

	void OnDestroy() {
		Destroy();
	}

	public tk2dBaseSprite Sprite { get { return sprite; } }

	private string GetDebugName() {
		return "i:" + instanceId + ", scdName:" + spriteCollectionDataName + ", spriteName:" + spriteName; 
	}

	void Awake() {
		if (isAwaked) {
			return;
		}
		isAwaked = true;
		// Each instance gets a distinct number from a shared counter. It is used only in
		// GetDebugName.
		instanceId = ++instanceCount;
		sprite = GameObjectHelper.GetComponent<tk2dBaseSprite>(spriteObj != null ? spriteObj : this.gameObject);
		if (sprite == null) {
			Debug.LogWarning("sprite null");
		}
	}

	public void SwitchEmpty() {
		isDirty = true;
		SingletonMonoBehaviour<AssetBundleManager>.Instance.UnloadComponent(ref spriteCollectionData);
		if (sprite != null) { // 最後に ice に置き換えてみている
			tk2dHelper.SetSpriteEmpty(sprite);
		}
	}

	/**
	 * 単独のテクスチャの時用 
	 */
	public void SwitchForSingleSprite(string _spriteName, Action _onComplete = null) {
		// The collection name comes from the sprite name, e.g. "sword" gives
		// "sword_SpriteCollection".
		var scdName = _spriteName + "_SpriteCollection";
		Switch(scdName, _spriteName, _onComplete);
	}

	public void SwitchJustForSingleSprite(string _spriteName) {
		var scdName = _spriteName + "_SpriteCollection";
		SwitchJust(scdName, _spriteName);
	}

	/**
	 * アイテムテクスチャの時用 
	 */
	public void SwitchByItemSpriteName(string itemSpriteName, Action _onComplete = null) {
		// All items share one collection and differ only by sprite name.
		Switch("item_SpriteCollection", itemSpriteName, _onComplete);
	}

	/**
	 * 武器やスキルテクスチャの時用 
	 */
	public void SwitchByPieceSpriteName(string pieceSpriteName, Action _onComplete = null) {
		SwitchForSingleSprite(pieceSpriteName, _onComplete);
	}

	public void SwitchJust(string _scdName, string _spriteName) {
		Switch(_scdName, _spriteName, true, null);
	}

	public void Switch(string _scdName, string _spriteName, Action _onComplete = null) {
		Switch(_scdName, _spriteName, false, _onComplete);
	}

	public void Switch(string _scdName, string _spriteName, bool isJustNow, Action _onComplete = null) {
		Awake();
		onComplete = _onComplete;
		// A load still in flight is cancelled, so its callback cannot overwrite this request.
		if (switchRequest != null) {
			switchRequest.Dispose();
			switchRequest = null;
		}

		// Shortcut for the same collection name: an identical sprite name only completes, and a
		// loaded collection just swaps the sprite. If the collection is not loaded, control falls
		// through to a full reload.
		if (!isDirty && spriteCollectionDataName == _scdName) { // 前回と同じデータの場合は情報だけ変更
			if (spriteName == _spriteName) {
				OnComplete(); // 前回と完全に同じだった場合何もやらない
				return;
			}
			spriteName = _spriteName; // 今回のをセット
			if (spriteCollectionData != null) { // 準備できてるならここで終り
				sprite.SetSprite(spriteCollectionData, spriteName);
				OnComplete();
				return;
			}
		}

		// The names are stored before SwitchEmpty, so OnLoadScd reads the new sprite name when the
		// collection arrives.
		spriteCollectionDataName = _scdName;
		spriteName = _spriteName;
		SwitchEmpty();

		if (ResourceHelper.IsLocalLodableSpriteCollection(spriteCollectionDataName)) {
			var asset = ResourceHelper.LoadLocalSpriteCollectionData(spriteCollectionDataName);
			OnLoadScd(asset);
		} else if (isJustNow) {
			var asset = SingletonMonoBehaviour<AssetBundleManager>.Instance.GetOrNull<GameObject>(spriteCollectionDataName + ".prefab");
			tk2dSpriteCollectionData scd = GameObjectHelper.GetComponentWithAssert<tk2dSpriteCollectionData>(asset);
			OnLoadScd(scd);
		} else {
			// The returned handle is kept so that a later Switch or Destroy can cancel this load.
			switchRequest = SingletonMonoBehaviour<AssetBundleManager>.Instance.LoadOrNull<GameObject>(spriteCollectionDataName + ".prefab", OnLoadScd);
		}
	}

	private void OnLoadScd(GameObject asset) {
		OnLoadScd(GameObjectHelper.GetComponentWithAssert<tk2dSpriteCollectionData>(asset));
	}

	private void OnLoadScd(tk2dSpriteCollectionData asset) {
		// A load can finish after the component has been destroyed; in that case its result is
		// ignored.
		if (GameObjectHelper.Destroyed(this)) {
			return;
		}

		if (asset == null) {
			// With no collection the sprite stays blank from SwitchEmpty, but OnComplete still
			// runs, so callers are always notified.
			Debug.LogWarning("spriteCollectionData null");
		} else {
			spriteCollectionData = asset;
			if (string.IsNullOrEmpty(spriteName)) {
				// An empty sprite name falls back to the collection's first sprite, index 0.
				sprite.SetSprite(spriteCollectionData, 0);
			} else {
				sprite.SetSprite(spriteCollectionData, spriteName);
			}
		}
		OnComplete();
	}

	private void OnComplete() {
		isDirty = false;
		switchRequest = null;
		Util.Invoke(onComplete);
	}
}
