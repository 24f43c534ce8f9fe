/*
 * Pools HP gauges and damage effects and creates effects through EffectManager. Setup must run
 * first, because it creates the pools and the id-to-gauge dictionary. A gauge is bound to an id
 * until its own end callback frees it back to the pool. Freed damage effects also return to their
 * pool. The debug menu spawns one effect at a time, in the world or on the UI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public partial class IngameWorldEffectManager : MonoBehaviour
{
	const int hpGaugePoolCapacity = 32;
	const int damageEffectPoolCapacity = 32;
	const int poolCapacity = 128;
	[SerializeField]
	IngameWorldEffectController baseEffect;
	[SerializeField]
	IngameDamageEffectController baseDamageEffect;
	[SerializeField]
	IngameUnitHpGaugeController hpGaugePrefab;
	public ObjectPool<IngameDamageEffectController> damageEffectPool;
	public ObjectPool<IngameUnitHpGaugeController> hpGaugePool;
	public IDictionary<int, IngameUnitHpGaugeController> hpGauges;
	#region DEBUG
	EffectContainer debug_lastEffect;
	bool debug_isWorldCamera;
	#endregion

	void Awake()
	{
	}

	#region PUBLIC
	public void Setup()
	{
		hpGauges = new Dictionary<int, IngameUnitHpGaugeController>();
		// Each pooled gauge is created once, set to sort order 67 and put in the world. It is
		// wired to OnHpGaugeEnd and left inactive. Alloc activates it, and Free deactivates it.
		hpGaugePool = ObjectPool<IngameUnitHpGaugeController>.Create(
		hpGaugePoolCapacity,
		(i) =>
		{
		//一端Instantiateしたあとにtransformを移動してparentを設定する
		IngameUnitHpGaugeController obj = hpGaugePrefab.Instantiate();
		obj.gameObject.SetLayerParams("Ingame", "Ingame", 67);
		IngameSceneController.Instance.PutToWorld(obj.transform);
		obj.onEffectEnd = OnHpGaugeEnd;
		obj.gameObject.SetActive(false);
		return obj;
		},
		(item) =>
		{
		item.gameObject.SetActive(true);
		},
		(item) =>
		{
		// Unregistering the id means a later request for the same id gets a newly allocated gauge
		// rather than this freed one.
		hpGauges.Remove(item.HpGaugeId);
		item.TargetObj = null;
		item.gameObject.SetActive(false);
		});
		// Damage effects are copied from baseDamageEffect and return themselves to this pool
		// through OnDamageEffectEnd.
		damageEffectPool = ObjectPool.CreateForGameObject<IngameDamageEffectController>(
		damageEffectPoolCapacity,
		baseDamageEffect,
		(item, i) =>
		{
		item.onEffectEnd = OnDamageEffectEnd;
		item.gameObject.SetActive(false);
		},
		(item) =>
		{
		item.gameObject.SetActive(true);
		},
		(item) =>
		{
		item.gameObject.SetActive(false);
		});
	}

	public IngameUnitHpGaugeController GetOrAllocHpGauge(int hpGaugeId, GameObject targetObj)
	{
		IngameUnitHpGaugeController hpGauge;
		hpGauge = hpGauges.getOrNull(hpGaugeId);
		// Reuses the gauge already bound to this id, so repeated requests share one gauge. If
		// Alloc returns null, nothing is registered and null is returned.
		if (hpGauge == null)
		{
			hpGauge = hpGaugePool.Alloc();
			if (hpGauge != null)
			{
				hpGauge.HpGaugeId = hpGaugeId;
				hpGauge.TargetObj = targetObj;
				hpGauges[hpGaugeId] = hpGauge;
			}
		}
		return hpGauge;
	}

	void OnDamageEffectEnd(IngameDamageEffectController effect)
	{
		damageEffectPool.Free(effect);
	}

	void OnHpGaugeEnd(IngameUnitHpGaugeController effect)
	{
		hpGaugePool.Free(effect);
	}

	public EffectContainer CreateUI_Effect(int id)
	{
		return SubInstanceOf<GameRuleManager, EffectManager>.Instance.CreateEffect(id, false, "IngameUI", "Default", 64);
	}

	/// <summary>
	/// World effects go to the Ingame layer with a caller-chosen sort order. UI effects are fixed
	/// at IngameUI/Default with order 64.
	/// </summary>
	public EffectContainer CreateWorldEffect(int id, int layerSortOrder = 64)
	{
		return SubInstanceOf<GameRuleManager, EffectManager>.Instance.CreateEffect(id, true, "Ingame", "Ingame", layerSortOrder);
	}
	#endregion
	#region DEBUG
	public void DrawDebugMenu()
	{
		IngameUnitPieceController playerUnit = IngameSceneController.Instance.unitManager.ownUnit;
		GUILayout.Label("---- effect");
		if (GUILayout.Button("isWorldCamera: " + debug_isWorldCamera))
		{
			debug_isWorldCamera = !debug_isWorldCamera;
		}
		GUILayout.Label("----");
		foreach (var e in SubInstanceOf<GameRuleManager, EffectManager>.Instance.EffectMasters.Values)
		{
			if (GUILayout.Button(e.id.ToString("F0") + ": " + e.path))
			{
				// Keeps only one debug effect alive by destroying the previous one before
				// spawning.
				if (debug_lastEffect != null)
				{
					UnityEngine.Object.Destroy(debug_lastEffect.gameObject);
					debug_lastEffect = null;
				}
				EffectContainer effect;
				if (debug_isWorldCamera)
				{
					effect = this.CreateWorldEffect(e.id);
				}
				else
				{
					effect = this.CreateUI_Effect(e.id);
				}
				debug_lastEffect = effect;
				if (debug_isWorldCamera)
				{
					effect.transform.parent = playerUnit.UnitBody.transform.parent;
					effect.transform.localPosition = playerUnit.UnitBody.transform.localPosition;
				}
				else
				{
					effect.transform.parent = IngameSceneController.Instance.hud.transform.parent;
					effect.transform.localPosition = Vector3.zero + Vector3.forward * 30f;
				}
			}
		}
	}
	#endregion
}
