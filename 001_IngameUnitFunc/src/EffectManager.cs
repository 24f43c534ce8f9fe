using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Effect masters (m_effects, shipped with the app) and the making of effects from them, held by
/// GameRuleManager.
/// </summary>
public class EffectManager : SubInstanceOf<GameRuleManager, EffectManager>
{
	public IDictionary<int, EffectMasterModel> EffectMasters { get; private set; }

	public EffectManager()
	{
		EffectMasters = new SortedDictionary<int, EffectMasterModel>();
	}

	/// <summary>
	/// Reads the effect masters from the local resources.
	/// </summary>
	public void LoadMaster()
	{
		SingletonMonoBehaviour<ResourceManager>.Instance.LoadEffect(models =>
		{
			var masters = new SortedDictionary<int, EffectMasterModel>();
			foreach (var m in models)
			{
				masters.AddWithAssertUnique(m.id, new EffectMasterModel(m));
			}
			EffectMasters = masters;
		});
	}

	/// <summary>
	/// Makes the effect on the given layer; its renderers keep their order relative to each other.
	/// </summary>
	public EffectContainer CreateEffect(int id, bool isWorldCamera, int layer)
	{
		var container = CreateEffect(id, isWorldCamera);
		if (container != null)
		{
			GameObjectHelper.SetLayerRecursively(container.gameObject, layer);
		}
		return container;
	}

	/// <summary>
	/// Makes the effect on the named layer, its renderers from the given sorting layer and order on.
	/// </summary>
	public EffectContainer CreateEffect(int id, bool isWorldCamera, string layerName, string sortingLayerName, int sortingOrder)
	{
		var container = CreateEffect(id, isWorldCamera);
		if (container != null)
		{
			IngameHelper.SetLayerParams(container.gameObject, layerName, sortingLayerName, sortingOrder);
		}
		return container;
	}

	/// <summary>
	/// An unknown id gives null. The master's scale is in percent, and its sound plays with the
	/// effect.
	/// </summary>
	EffectContainer CreateEffect(int id, bool isWorldCamera)
	{
		var master = EffectMasters.GetOrNullWithAssert(id, "m_effects.id");
		if (master == null)
		{
			return null;
		}
		var prefab = master.GetPrefab();
		// Without the prefab the container holds an empty object, so the caller's flow goes on.
		var effectObj = prefab != null ? GameObjectHelper.Instantiate(prefab) : new GameObject(master.path);
		if (master.scale > 0)
		{
			effectObj.transform.localScale = Vector3.one * (master.scale / 100f);
		}
		var container = EffectContainer.Create(effectObj, master, isWorldCamera);
		if (master.soundId != 0)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(master.soundId);
		}
		return container;
	}
}
