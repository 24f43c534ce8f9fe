/*
 * Places a spawned effect object under a rotated child anchor and destroys the whole container
 * after a set lifetime or once the effect object is gone. Awake runs inside Create's GameObject
 * constructor and makes the anchor. Update counts the lifetime, and OnDestroy fires the
 * SetDestroyHandler callback once.
 */
using System;
using UnityEngine;

public class EffectContainer : MonoBehaviour
{
	float alivedSec;
	Transform effectTr;
	Transform rotTr;
	float destroyTime;
	Action destroyHandler;

	static Vector3 rotationForWorldCamera = new Vector3(90, 0, 0);

	public static EffectContainer Create(GameObject _effectObj, EffectMasterModel effectMaster, bool isWorldCamera)
	{
		var obj = new GameObject ("effect_container" + effectMaster.id, typeof(EffectContainer));
		var instance = GameObjectHelper.GetComponent<EffectContainer> (obj);
		instance.EffectObj = _effectObj;
		instance.effectTr = instance.EffectObj.transform;
		// rotTr already exists here because Awake has run. The effect sits at the anchor's origin
		// and inherits its rotation, with the extra 90° X tilt applied for the world camera.
		instance.effectTr.parent = instance.rotTr;
		instance.effectTr.localPosition = Vector3.zero;
		var rot = new Vector3 (effectMaster.rotationX, 0, 0);
		if (isWorldCamera) {
			instance.rotTr.localRotation = Quaternion.Euler (rot + rotationForWorldCamera);
		} else {
			instance.rotTr.localRotation = Quaternion.Euler (rot);
		}
		return instance;
	}

	public GameObject EffectObj {
		get;
		private set;
	}

	public void SetDestroyHandler(float _destroyTime, Action onDestory)
	{
		destroyTime = _destroyTime;
		destroyHandler = onDestory;
	}

	void Awake()
	{
		rotTr = new GameObject ("anchor").transform;
		rotTr.parent = transform;
		TransformHelper.ResetLocal (rotTr);
		alivedSec = 0;
	}

	void Update()
	{
		// A destroyTime of zero disables the timed destroy. Once alivedSec reaches it the effect
		// object is destroyed and nulled, so the next check destroys the container as well.
		if (destroyTime != 0 &&
			destroyTime <= alivedSec &&
			EffectObj != null)
		{
			Destroy (EffectObj);
			EffectObj = null;
		}

		if (EffectObj == null) {
			Destroy (gameObject);
		}

		alivedSec += Time.deltaTime;
	}

	void OnDestroy()
	{
		if (destroyHandler != null) {
			destroyHandler ();
			destroyHandler = null;
		}
	}

	public T GetComponentInEffect<T>()
		where T:Component
	{
		return GameObjectHelper.GetComponent<T> (EffectObj);
	}
}
