/*
 * Passes named, parameterless messages on to callbacks that can be assigned. OnFinish and
 * TriggerComplete both fire WhenEnd, OnDownhill fires WhenDownhill, and TriggerFadeOut fires
 * OnFadeOut. The getters are protected, so only subclasses can read the callbacks.
 */
using System;
using UnityEngine;

public class AnimationBaseController : MonoBehaviour {
	/**
	 * 下り坂 イベント発火 
	 */
	void OnDownhill() {
		Util.Invoke(WhenDownhill);
	}

	/**
	 * 最終的なアニメーション終了時のメッセージ
	 */
	void OnFinish() {
		Util.Invoke(WhenEnd);
	}

	void TriggerComplete() {
		Util.Invoke(WhenEnd);
	}

	void TriggerFadeOut() {
		Util.Invoke(OnFadeOut);
	}

	public System.Action WhenDownhill { protected get; set; }
	public System.Action WhenEnd { protected get; set; }
	public System.Action OnFadeOut { protected get; set; }
}
