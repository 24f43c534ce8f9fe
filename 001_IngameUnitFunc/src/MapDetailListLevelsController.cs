/*
 * Shows enemy, treasure and trap levels through three UIActionParamController instances found
 * under the prefabs in Awake, and animates increases one point at a time. Arrays passed in use
 * index 0 for enemy, 1 for treasure and 2 for trap. SetupDefault shows the levels minus the growth
 * amounts, so a following StartGrow with the same array animates them back up to the model's
 * values.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;

public class MapDetailListLevelsController : MonoBehaviour
{
	[SerializeField] GameObject enemyPrefab;
	[SerializeField] GameObject treasurePrefab;
	[SerializeField] GameObject trapPrefab;

	// レベル表示
	UIActionParamController enemyParam;
	UIActionParamController treasureParam;
	UIActionParamController trapParam;

	PlayerMapModel mapModel;
	/// <summary>
	/// Caches the controllers that every Setup and animation method uses.
	/// </summary>
	void Awake()
	{
		enemyParam = GameObjectHelper.GetComponentInChildren<UIActionParamController>(enemyPrefab);
		treasureParam = GameObjectHelper.GetComponentInChildren<UIActionParamController>(treasurePrefab);
		trapParam = GameObjectHelper.GetComponentInChildren<UIActionParamController>(trapPrefab);
	}

	public void Setup(PlayerMapModel model)
	{
		mapModel = model;
		    // アニメーションなしでレベル設定
		enemyParam.SetNowParam(model.map.enemyLevel);
		treasureParam.SetNowParam(model.map.treasureLevel);
		trapParam.SetNowParam(model.map.trapLevel);
	}

	public void SetupDefault(PlayerMapModel model,	int[] growth)
	{
		mapModel = model;
		// アニメーションなしでレベル設定
		enemyParam.SetNowParam(model.map.enemyLevel - growth[0]);//初期の+ビルドアップ増加分を引いた量を初期値
		treasureParam.SetNowParam(model.map.treasureLevel - growth[1]);
		trapParam.SetNowParam(model.map.trapLevel - growth[2]);
	}

	/// <summary>
	/// Expands the growth counts into one entry per point, shuffles the entries and plays them.
	/// Example: {2, 0, 1} becomes [0, 0, 2] before shuffling. Only the first three elements are
	/// read, and with no points whenFinish runs at once.
	/// </summary>
	public void StartGrow(int[] growth, Action whenFinish)
	{
		List<int> ids = new List<int>();
		for (int i = 0; i < 3; i++)
		{
			for (int j = 0; j < growth[i]; j++)
			{
				ids.Add(i);
			}
		}

		if (ids.Count > 0)
		{
			// 罠とか綺麗に並んでるのを気持ち悪く感じるので
			// ランダムシャッフル・ソートも具合悪いのでシャッフルだけ
			var rand = RandomWrapper.DefaultInstance;
			rand.ShuffleList(ids);

			StartCoroutine(Routine_LevelUp(ids, whenFinish));
		}
		else
		{
			whenFinish();
		}
	}

	/// <summary>
	/// Sets all three levels at once with no animation.
	/// </summary>
	public void SetLevels(int[] levels)
	{
		enemyParam.SetNowParam(levels[0]);
		treasureParam.SetNowParam(levels[1]);
		trapParam.SetNowParam(levels[2]);
	}

	/// <summary>
	/// Same expansion, shuffle and animation as StartGrow.
	/// </summary>
	public void AddLevels(int[] levels, Action whenFinish)
	{
		List<int> ids = new List<int>();
		for (int i = 0; i < 3; i++)
		{
			for (int j = 0; j < levels[i]; j++)
			{
				ids.Add(i);
			}
		}

		if (ids.Count > 0)
		{
			// 罠とか綺麗に並んでるのを気持ち悪く感じるので
			// ランダムシャッフル・ソートも具合悪いのでシャッフルだけ
			var rand = RandomWrapper.DefaultInstance;
			rand.ShuffleList(ids);

			StartCoroutine(Routine_LevelUp(ids, whenFinish));
		}
		else
		{
			whenFinish();
		}
	}

	/// <summary>
	/// After 0.5 s, adds one point per entry to the matching controller every 0.3 s with a sound.
	/// It then calls MargeParam on all three, plays a closing sound and waits 1 s before
	/// whenFinish.
	/// </summary>
	IEnumerator Routine_LevelUp(List<int> list, Action whenFinish)
	{
		UIActionParamController[] targets =
			{
				enemyParam,
				treasureParam,
				trapParam
			};

		yield return new WaitForSeconds(0.5f);

		foreach (var n in list)
		{
			targets[n].AddUpdateParam(1);
			SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(SoundManager.SEID.INGAME_UI_UP_POINT_1);
			yield return new WaitForSeconds(0.3f);
		}

		enemyParam.MargeParam();
		treasureParam.MargeParam();
		trapParam.MargeParam();
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(SoundManager.SEID.INGAME_UI_UP_GAUGE_CUT);
		yield return new WaitForSeconds(1.0f);

		whenFinish();
	}
}
