/*
 * Fills a map detail panel from a PlayerMapModel and animates its numbers. One Setup overload
 * shows a map's current state. Another shows a before-state; when exp changed below the level cap,
 * it starts a coroutine that counts exp up, recomputes level, stamina and gauge each frame, then
 * calls the supplied callback. SetupCreatePlain resets the panel to blank start values and stores
 * the result map and its level table, after which the SetCreate methods each start a separate
 * coroutine for rank, level cap, exp, icon, map name or creator name. expToLevel reads the
 * growthMaster field, which SetupCreatePlain or an exp coroutine must load before it runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MapDetailCommonController : MonoBehaviour
{
	//個別マップ(+reincarnate count)の成長パターン情報
	private IList<MapGrowthMasterModel> growthMaster;
	/// <summary>
	/// Set only by SetupCreatePlain; SetCreateMapName and SetCreatePlayerName read it, so they need
	/// that call first.
	/// </summary>
	private PlayerMapModel resultMap;

	private const string defaultSpriteName = "map_dungeon_detailwindow";
	private const string reincarnateSpriteName = "map_dungeon_detailwindow_02";
	/// <summary>
	/// Map name label X position: index 0 for maps with no reincarnation, index 1 for reincarnated
	/// maps, which also show the reincarnation icon.
	/// </summary>
	private readonly int[] MapNamePositionX = { -260, -215 };

	// inspector params
	[SerializeField] TextMesh mapNameLabel;
	[SerializeField] TextMesh creatorNameLabel;
	[SerializeField] tk2dTextMesh mapRankLabel;
	[SerializeField] tk2dTextMesh mapStaminaLabel;
	[SerializeField] tk2dTextMesh mapLevelLabel;
	[SerializeField] tk2dTextMesh mapExpLabel;
	[SerializeField] tk2dTextMesh mapLevelMaxLabel;
	[SerializeField] GameObject expGauge;
	[SerializeField] tk2dSprite iconSprite;
	[SerializeField] GameObject iconFrame;//再誕したかどうか
	[SerializeField] GameObject playCountObject;//作成したマップの場合のみ使用

	[SerializeField] UIButtonGrayout playCountButton;
	[SerializeField] tk2dTextMesh playCountLabel;
	[SerializeField] GameObject copyIconObj;
	/// <summary>
	/// Callback given to the first Setup overload; TriggerCount invokes it.
	/// </summary>
	Action whenSupply = null;

	/// <summary>
	/// Map from the single-map Setup; updatePlayCount reads its play count.
	/// </summary>
	PlayerMapModel model;

	[SerializeField] private GameObject levelupParentObj;
	[SerializeField] private GameObject levelupObj;
	[SerializeField] private tk2dTextMesh getExp;
	[SerializeField] private tk2dTextMesh levelAfter;
	[SerializeField] private GameObject reincarnateIcon;
	[SerializeField] private GameObject reincarnateOkIcon;
	[SerializeField] private tk2dSprite backSprite;

	/// <summary>
	/// Returns the highest stamina among all sector rows of the given floor version whose
	/// publishLevel is at most mapLevel, or 0 if none qualify. Example: rows with
	/// publishLevel/stamina 1/3, 5/5 and 10/8 and a mapLevel of 6 give 5.
	/// </summary>
	private int GetStamina(int mapLevel, int version)
	{
		int val = 0;
		var dic = SingletonMonoBehaviour<MasterManager>.Instance.GetMapFloorSectorMasters(version);
		var sectors = dic.Values;
		foreach (var secctor in sectors)
		{
			foreach (var m in secctor)
			{
				if (mapLevel < m.publishLevel)
				{
					continue;
				}
				val = Mathf.Max(val, m.stamina);
			}
		}
		return val;
	}

	/// <summary>
	/// Shows a map's current state with no animation: labels, stamina for its level, remaining exp
	/// and gauge, copy marker, play count, reincarnation look and the reincarnate-ready icon. The
	/// callback is only stored for TriggerCount.
	/// </summary>
	public void Setup(PlayerMapModel _model,Action _whenSupply=null)
	{
		whenSupply = _whenSupply;
		model = _model;
	    mapNameLabel.text = model.map.mapName;

        // The current user's own maps show the local user name; other maps show the creator name
        // from model.param.
        creatorNameLabel.text = model.map.creator == SingletonMonoBehaviour<UserManager>.Instance.User.id ?
                                SingletonMonoBehaviour<UserManager>.Instance.UserName : model.param.creator;

		mapRankLabel.text = model.map.mapRank.ToString();

		int ver = SingletonMonoBehaviour<MasterManager>.Instance.GetMapPatternConstant(model.map.mapPattern).mapFloorVer;
		mapStaminaLabel.text = GetStamina(model.map.mapLevel, ver).ToString();

		mapLevelLabel.text = model.map.mapLevel.ToString();
		mapLevelMaxLabel.text= model.map.mapLevelMax.ToString();
		// At the level cap the remaining exp reads 0 and the gauge is full, without consulting the
		// growth table.
		if (model.map.mapLevelMax == model.map.mapLevel)
		{
			mapExpLabel.text = "0";
			expGauge.transform.SetLocalScaleX(1);
		}
		else
		{
			var exp = SingletonMonoBehaviour<MasterManager>.Instance.GetMapGrowthPattern(model.map.patternGrowth,model.map.reincarnate);
			// Needs a growth row for the next level. The gauge fills from the current level's exp
			// to the next level's. Example: current row 100, next row 250, mapExp 160 gives 90
			// remaining and a scale of 1 - 90/150 = 0.4.
			int expNext = exp.FindFirst(growth => growth.level == model.map.mapLevel + 1).exp;
			MapGrowthMasterModel findFirst = exp.FindFirst(growth => growth.level == model.map.mapLevel);
			// When the table has no row for the current level, the lowest-level row's exp is the
			// gauge start.
			int minItem = (findFirst == null) ? exp.GetMinItem(item => item.level, null).exp : findFirst.exp;
			mapExpLabel.text = (expNext - model.map.mapExp).ToString();
			expGauge.transform.SetLocalScaleX(1 - ((float)(expNext - model.map.mapExp) / (expNext - (float)minItem)));
		}

		BundleSpriteSwitcher.AddComponentTo(iconSprite).SwitchForSingleSprite(ResourceHelper.GetQuestIconName(model.map.iconId));

		// A nonzero originalId marks a copied map and shows the copy marker.
		if (model.map.originalId != 0)
		{
			copyIconObj.SetActive(true);
		}
		else
		{
			copyIconObj.SetActive(false);
		}

		// The play count shows only for a copied map whose playerId is the current user; reaching
		// the settings' play count limit greys the button.
		if (model.map.originalId == 0 || model.map.playerId != SingletonMonoBehaviour<UserManager>.Instance.User.id)
		{
			playCountObject.SetActive(false);
		}
		else
		{
			playCountObject.SetActive(true);
			playCountLabel.text = model.map.playCount.ToString();
			if (model.map.playCount >= SingletonMonoBehaviour<SettingManager>.Instance.Settings.map_PlayCountLimit)
			{
				playCountButton.Grayout(true);
			}
		}

		//再誕していれば表示状態変更
		if (model.map.reincarnate <= 0)
		{
			reincarnateIcon.SetActive(false);
			mapNameLabel.gameObject.transform.SetLocalPositionX(MapNamePositionX[0]);
			backSprite.SetSprite(defaultSpriteName);
			iconFrame.SetActive(false);
		}
		else
		{
			reincarnateIcon.SetActive(true);
			mapNameLabel.gameObject.transform.SetLocalPositionX(MapNamePositionX[1]);
			backSprite.SetSprite(reincarnateSpriteName);
			iconFrame.SetActive(true);
		}

		//再誕ボタンの状態
		bool isReincarnate = SingletonMonoBehaviour<MasterManager>.Instance.GetMapPatternConstant(model.map.mapPattern).reincarnateType != 0;//種類0は再誕無し
		bool isLevelEnabled = model.map.mapLevel >= SingletonMonoBehaviour<SettingManager>.Instance.Settings.map_ReincarnateMinLevel;
		bool isCountMax = model.map.reincarnate < SingletonMonoBehaviour<SettingManager>.Instance.Settings.map_ReincarnateCountMax;
		// The ready icon needs all three: a pattern with nonzero reincarnateType, a level at least
		// the settings' minimum, and a reincarnation count still below the settings' maximum.
		if (isReincarnate && isLevelEnabled && isCountMax)
		{
			reincarnateOkIcon.SetActive(true);
		}
		else
		{
			reincarnateOkIcon.SetActive(false);
		}
	}

	/// <summary>
	/// Shows a map's before state and hides the copy, play count, gained-exp, level-up and
	/// ready-icon objects. It then animates exp from before to after, or calls whenFinish at once.
	/// The animation runs only when before is below its level cap and the two exp values differ.
	/// Stamina uses the floor version of after's map pattern with before's level.
	/// </summary>
	public void Setup(PlayerMapModel before, PlayerMapModel after, Action whenFinish)
	{
        mapNameLabel.text = before.map.mapName;

        creatorNameLabel.text = before.map.creator == SingletonMonoBehaviour<UserManager>.Instance.User.id ?
                                SingletonMonoBehaviour<UserManager>.Instance.UserName : before.param.creator;

		mapRankLabel.text = before.map.mapRank.ToString();

		int ver = SingletonMonoBehaviour<MasterManager>.Instance.GetMapPatternConstant(after.map.mapPattern).mapFloorVer;
		mapStaminaLabel.text = GetStamina(before.map.mapLevel,ver).ToString();

		mapLevelLabel.text = before.map.mapLevel.ToString();
		mapLevelMaxLabel.text = before.map.mapLevelMax.ToString();
		copyIconObj.SetActive(false);
		playCountObject.SetActive(false);
		if (before.map.mapLevelMax == before.map.mapLevel)
		{
			mapExpLabel.text = "0";
			expGauge.transform.SetLocalScaleX(1);
		}
		else
		{
			var exp = SingletonMonoBehaviour<MasterManager>.Instance.GetMapGrowthPattern(before.map.patternGrowth, before.map.reincarnate);
			int expNext = exp.FindFirst(growth => growth.level == before.map.mapLevel + 1).exp;
			// As in the other Setup, the gauge starts from the lowest level's exp when the table lacks the current level.
			MapGrowthMasterModel findLast = exp.FindFirst(growth => growth.level == before.map.mapLevel);
			int expLast = (findLast == null) ? exp.GetMinItem(item => item.level, null).exp : findLast.exp;
			mapExpLabel.text = (expNext - before.map.mapExp).ToString();
			expGauge.transform.SetLocalScaleX(1 - ((float)(expNext - before.map.mapExp) / (expNext - (float)expLast)));
		}

		BundleSpriteSwitcher.AddComponentTo(iconSprite).SwitchForSingleSprite(ResourceHelper.GetQuestIconName(before.map.iconId));

		getExp.gameObject.SetActive(false);
		mapLevelLabel.gameObject.SetActive(true);
		levelupParentObj.SetActive(false);

		//再誕していれば表示状態変更
		if (before.map.reincarnate <= 0)
		{
			reincarnateIcon.SetActive(false);
			mapNameLabel.gameObject.transform.SetLocalPositionX(MapNamePositionX[0]);
			backSprite.SetSprite(defaultSpriteName);
			iconFrame.SetActive(false);
		}
		else
		{
			reincarnateIcon.SetActive(true);
			mapNameLabel.gameObject.transform.SetLocalPositionX(MapNamePositionX[1]);
			backSprite.SetSprite(reincarnateSpriteName);
			iconFrame.SetActive(true);
		}

		//再誕アイコンは表示しない
		reincarnateOkIcon.SetActive(false);

		if (before.map.mapLevel != before.map.mapLevelMax && before.map.mapExp != after.map.mapExp)
		{
			StartCoroutine(Routine_UpdateResultExp(before.map.mapExp, after.map.mapExp, before.map.mapLevelMax,
				before.map.patternGrowth, ver, before.map.reincarnate, whenFinish));
		}
		else
		{
			whenFinish.Invoke();
		}
	}

	/// <summary>
	/// Refreshes the play count of the map from the single-map Setup. It only turns the button's
	/// grayout on when the limit is reached, never off.
	/// </summary>
	public void updatePlayCount()
	{
		playCountLabel.text = model.map.playCount.ToString();
		if (model.map.playCount >= SingletonMonoBehaviour<SettingManager>.Instance.Settings.map_PlayCountLimit)
		{
			playCountButton.Grayout(true);
		}
	}

	/// <summary>
	/// Maps a total exp to a level using growthMaster. It starts from the table's highest level,
	/// walks the rows in order, and at the first row whose exp exceeds the given exp takes that
	/// row's level minus one; the lambda returns false there. This relies on rows ordered by rising
	/// level and exp. A nonzero maxLv caps the result; 0 means no cap. Example: rows 1:0, 2:100,
	/// 3:250 give level 2 for exp 120, and level 3 for exp 300, or 2 with maxLv 2.
	/// </summary>
	public int expToLevel(int exp, int maxLv)
	{
		var lvmax = growthMaster.Max(grow => grow.level);
		growthMaster.Foreach(g =>
		{
			//該当Lvを越したらそのひとつ前が正しい
			if (g.exp > exp)
			{
				lvmax = g.level - 1;
				return false;
			}

			return true;
		});

		if (maxLv != 0)
		{
			return Mathf.Min(maxLv, lvmax);
		}
		return lvmax;
	}

	/// <summary>
	/// After 0.5 s, shows the gained exp as "+N" for 1.5 s. Over the next 2 s it moves exp linearly
	/// from beforeExp to afterExp and redraws level, stamina, remaining exp and gauge each frame,
	/// then calls whenFinish if given. With equal exp values it only calls whenFinish.
	/// </summary>
	IEnumerator Routine_UpdateResultExp(int beforeExp, int afterExp, int mapLevelMax,
		int patternGrowth, int mapFloorVersion, int reincarnateCount, Action whenFinish)
	{
		yield return new WaitForSeconds(0.5f);

		if (afterExp == beforeExp)
		{
			if (whenFinish != null)
			{
				whenFinish();
			}
			yield break;
		}

		getExp.gameObject.SetActive(true);
		getExp.text = "+" + (afterExp - beforeExp).ToString();
		yield return new WaitForSeconds(1.5f);

		//反映
		this.growthMaster = SingletonMonoBehaviour<MasterManager>.Instance.GetMapGrowthPattern(patternGrowth, reincarnateCount);
		float totalTime = 0;
		float maxTime = 2.0f;
		Color upColor = new Color(0.25490198f, 0.74509805f, 0.11764706f);
		// Starting level, so the loop can tell when the interpolated exp crosses into a higher
		// level.
		int mapLevelBefore = expToLevel(beforeExp, mapLevelMax);
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(SoundManager.SEID.INGAME_UI_UPGAUGE);//基本成長音
		while (totalTime < maxTime)
		{
			// Frame time adds up to 2 s; clamping per at 1 makes the last frame land exactly on
			// afterExp even when totalTime overshoots.
			totalTime += Time.deltaTime;
			// 割合取得
			var per = Mathf.Min(1.0f, totalTime / maxTime);
			// 実際の経験値
			var exp = (afterExp - beforeExp) * per + beforeExp;

			// サーバーから受け取った増加量のマスターデータ値でレベル計算
			var level = expToLevel((int)exp, mapLevelMax);
			// レベルから今の必要経験値取得
			int nowExp = growthMaster.FindFirst(growth => growth.level == level).exp;
		
			//表示更新
			mapStaminaLabel.text = GetStamina(level, mapFloorVersion).ToString();
			mapLevelLabel.text = level.ToString();

			//レベルアップ
			if (mapLevelBefore < level)
			{
				mapLevelBefore = level;

				//エクスプロージョンで煽る
				mapLevelLabel.gameObject.SetActive(false);
				// Switching the level-up object off and on again re-enables it for each level
				// gained, so its on-enable behaviour replays; the plain level label stays hidden
				// from the first level-up on.
				levelupParentObj.SetActive(false);
				levelupParentObj.SetActive(true);
				levelAfter.text = level.ToString();//レベルアップに文言が切り替わる
				SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(SoundManager.SEID.INGAME_UI_UP_LVUP); // レベルアップ音
				// A further gauge sound starts only while the animation still has time left.
				if (per < 1.0f)
				{
					SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(SoundManager.SEID.INGAME_UI_UPGAUGE);
				}
			}
			MapGrowthMasterModel nextGrowth = growthMaster.FindFirst(growth => growth.level == level + 1);
			// At the cap, or past the table's last row, the exp shows 0 and the gauge is full.
			if (mapLevelMax == level || nextGrowth == null)
			{
				mapExpLabel.text = "0";
				expGauge.transform.SetLocalScaleX(1);
			}
			else
			{
				// サーバーから受け取った増加量によって計算した今の値から、実際のマスターデータの上昇値を
				int nextExp = nextGrowth.exp;
				mapExpLabel.color = upColor;
				mapExpLabel.text = (nextExp - (int)exp).ToString();
				// The gauge fills from the computed level's row exp to the next row's, so the
				// table needs a row for every level reached.
				expGauge.transform.SetLocalScaleX(1 - ((float)(nextExp - exp) / (nextExp - nowExp)));
			}

			// 一フレーム待ち
			yield return null;
		}

		if (whenFinish != null)
		{
			whenFinish();
		}
	}

	/// <summary>
	/// Same timed interpolation as the result routine, but without the "+N" display or the level-up
	/// object. On a level-up it tints the level label and plays both the level-up and gauge sounds.
	/// SetCreateExp starts it with no callback.
	/// </summary>
	private IEnumerator Routine_UpdateExp(int beforeExp, int afterExp, int mapLevelMax,
		int patternGrowth, int mapFloorVersion, int reincarnateCount, Action whenFinish)
	{
		yield return new WaitForSeconds(0.5f);

		if (afterExp == beforeExp)
		{
			if (whenFinish != null)
			{
				whenFinish();
			}
			yield break;
		}

		//反映
		this.growthMaster = SingletonMonoBehaviour<MasterManager>.Instance.GetMapGrowthPattern(patternGrowth, reincarnateCount);
		float totalTime = 0;
		float maxTime = 2.0f;
		Color upColor = new Color(0.25490198f, 0.74509805f, 0.11764706f);
		int mapLevelBefore = expToLevel(beforeExp, mapLevelMax);
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(SoundManager.SEID.INGAME_UI_UPGAUGE);
		while (totalTime < maxTime)
		{
			totalTime += Time.deltaTime;
			// 割合取得
			var per = Mathf.Min(1.0f, totalTime / maxTime);
			// 実際の経験値
			var exp = (afterExp - beforeExp) * per + beforeExp;

			// サーバーから受け取った増加量のマスターデータ値でレベル計算
			var level = expToLevel((int)exp, mapLevelMax);
			// レベルから必要経験値取得
			MapGrowthMasterModel nextGrowth = growthMaster.FindFirst(growth => growth.level == level + 1);
			// nextExp stays 0 when no next row exists; that case takes the full-gauge branch
			// below.
			int nextExp = (nextGrowth == null) ? 0 : nextGrowth.exp;
			int nowExp = growthMaster.FindFirst(growth => growth.level == level).exp;

			//表示更新
			mapStaminaLabel.text = GetStamina(level, mapFloorVersion).ToString();
			mapLevelLabel.text = level.ToString();

			//レベルアップ
			if (mapLevelBefore < level)
			{
				mapLevelBefore = level;
				mapLevelLabel.color =Constants.Colors.UpParamColor;
				SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(SoundManager.SEID.INGAME_UI_UP_LVUP);
				SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(SoundManager.SEID.INGAME_UI_UPGAUGE);
			}
			if (mapLevelMax == level || nextGrowth == null)
			{
				mapExpLabel.text = "0";
				expGauge.transform.SetLocalScaleX(1);
			}
			else
			{
				mapExpLabel.color = upColor;
				mapExpLabel.text = (nextExp - (int)exp).ToString();
				expGauge.transform.SetLocalScaleX(1 - ((float)(nextExp - exp) / (nextExp - nowExp)));
			}

			// 一フレーム待ち
			yield return null;
		}

		if (whenFinish != null)
		{
			whenFinish();
		}
	}

	/// <summary>
	/// Puts the panel in its pre-animation state for a new map: empty names, rank 1, level 1, level
	/// cap 0, empty gauge, and remaining exp equal to the level-2 row of the reincarnate-0 growth
	/// table, which must have that row. The icon gets alpha 0 so Routine_MapIcon can fade it in.
	/// </summary>
	public void SetupCreatePlain(PlayerMapModel result)
	{
		resultMap = result;
		growthMaster = SingletonMonoBehaviour<MasterManager>.Instance.GetMapGrowthPattern(resultMap.map.patternGrowth, 0);

		mapNameLabel.text = string.Empty;
		creatorNameLabel.text = string.Empty;
		mapRankLabel.text = "1";

		mapStaminaLabel.text = "1";

		mapLevelLabel.text = "1";
		mapLevelMaxLabel.text = "0";
		mapExpLabel.text = growthMaster.FindFirst(growth => growth.level == 2).exp.ToString();
		copyIconObj.SetActive(false);
		playCountObject.SetActive(false);

        expGauge.transform.SetLocalScaleX(0);

		BundleSpriteSwitcher.AddComponentTo(iconSprite).SwitchForSingleSprite(ResourceHelper.GetQuestIconName(resultMap.map.iconId));
		iconSprite.color = new Color(1,1,1,0);

		//再誕アイコンは表示しない
		reincarnateIcon.SetActive(false);
		reincarnateOkIcon.SetActive(false);

		mapNameLabel.gameObject.transform.SetLocalPositionX( MapNamePositionX[0]);
		iconFrame.SetActive(false);
	}

	public void SetCreateExp(int beforeExp, int afterExp, int mapLevelMax, int patternGrowth, int mapFloorVersion, int reincarnateCount)
	{
		StartCoroutine(Routine_UpdateExp(beforeExp, afterExp, mapLevelMax, patternGrowth, mapFloorVersion, reincarnateCount, null));
	}

	/// <summary>
	/// The defaults match what SetupCreatePlain writes: rank 1 and level cap 0.
	/// </summary>
	public void SetCreateRank(int UpdateRank, int StartRank = 1)
	{
		StartCoroutine(Routine_Rankup(UpdateRank, StartRank));
	}

	public void SetCreateLevelMax(int UpdateMax, int StartMax = 0)
	{
		StartCoroutine(Routine_LevelMaxUp(UpdateMax, StartMax));
	}

	public void SetCreateMapIcon()
	{
		StartCoroutine(Routine_MapIcon());
	}

	public void SetCreateMapName()
	{
		StartCoroutine(Routine_MapName(resultMap.map.mapName));
	}

	public void SetCreatePlayerName()
	{
		StartCoroutine(Routine_CreatorName(resultMap.param.creator));
	}


	public void ActionShake()
	{
		// Plays the shake clip on this object's Animation component; the icon reveal ends with it.
		GetComponent<Animation>().Play("MapDetailCommonShake");
	}

	/// <summary>
	/// Counts the rank label up over 1 s by truncating a linear interpolation. Each frame where the
	/// integer rises plays a point sound and tints the label. Example: start 1, target 4, half time
	/// gives 1 + 3 × 0.5 = 2.5, shown as 2. The label is set to the target at the end.
	/// </summary>
	IEnumerator Routine_Rankup(int UpdateRank, int StartRank)
	{
		RandomWrapper rand = RandomWrapper.DefaultInstance;

		float totalTime = 0;
		float maxTime = 1.0f;
		int lastRank = StartRank;
		while (totalTime < maxTime)
		{
			totalTime += Time.deltaTime;
			var per = Mathf.Min(1.0f, totalTime / maxTime);
			int newRank = (int)(((UpdateRank - StartRank)* per) + StartRank);
			mapRankLabel.text = newRank.ToString();
			if (newRank > lastRank)
			{
				lastRank = newRank;
				SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(SoundManager.SEID.INGAME_UI_UP_POINT_1);
				mapRankLabel.color = Constants.Colors.UpParamColor;
			}

			yield return null;
		}

		mapRankLabel.text = UpdateRank.ToString();

		yield break;
	}

	/// <summary>
	/// Same count-up as Routine_Rankup, applied to the level cap label over 2 s.
	/// </summary>
	IEnumerator Routine_LevelMaxUp(int LevelMax, int StartMax)
	{
		RandomWrapper rand = RandomWrapper.DefaultInstance;

		float totalTime = 0;
		float maxTime = 2.0f;
		int lastLevel = StartMax;
		while (totalTime < maxTime)
		{
			totalTime += Time.deltaTime;
			var per = Mathf.Min(1.0f, totalTime / maxTime);
			int newLevel = (int)(((LevelMax - StartMax) * per) + StartMax);
			mapLevelMaxLabel.text = newLevel.ToString();
			if (newLevel > lastLevel)
			{
				lastLevel = newLevel;
				SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(SoundManager.SEID.INGAME_UI_UP_POINT_1);
				mapLevelMaxLabel.color = Constants.Colors.UpParamColor;
			}
			yield return null;
		}

		mapLevelMaxLabel.text = LevelMax.ToString();

		yield break;
	}

	/// <summary>
	/// Over 2 s raises the icon's alpha from 0 to 1 while its scale shrinks from 2 to 1, then plays
	/// a sound and shakes the panel.
	/// </summary>
	IEnumerator Routine_MapIcon()
	{
		float totalTime = 0;
		float maxTime = 2.0f;

		while (totalTime < maxTime)
		{
			totalTime += Time.deltaTime;
			var per = Mathf.Min(1.0f, totalTime / maxTime);
			var scale = 2.0f - per;
			iconSprite.color = new Color(1, 1, 1, per);
			iconSprite.scale = new Vector3(scale, scale, 1.0f);
			yield return null;
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(SoundManager.SEID.INGAME_UI_TERRAIN_OPEN);
		ActionShake();
		yield break;
	}

	/// <summary>
	/// Sets the name at once and fades the label's alpha from 0 to 1 over 2 s, keeping it white.
	/// </summary>
	IEnumerator Routine_MapName(string name)
	{
		float totalTime = 0;
		float maxTime = 2.0f;
		mapNameLabel.text = name;

		while (totalTime < maxTime)
		{
			totalTime += Time.deltaTime;
			var per = Mathf.Min(1.0f, totalTime / maxTime);
			mapNameLabel.color = new Color(1, 1, 1, per);
			yield return null;
		}
		yield break;
	}

	/// <summary>
	/// Same fade as Routine_MapName, applied to the creator label.
	/// </summary>
	IEnumerator Routine_CreatorName(string name)
	{
		float totalTime = 0;
		float maxTime = 2.0f;
		creatorNameLabel.text = name;

		while (totalTime < maxTime)
		{
			totalTime += Time.deltaTime;
			var per = Mathf.Min(1.0f, totalTime / maxTime);
			creatorNameLabel.color = new Color(1, 1, 1, per);
			yield return null;
		}
		yield break;
	}

	void TriggerCount()
	{
		whenSupply();
	}

    /// <summary>
    /// Passes this object, its current layer, the layer name and the requested layer to
    /// IngameHelper.SetLayerParams.
    /// </summary>
    public void SetLayer(int layer, string layerName = "Menu")
    {
		IngameHelper.SetLayerParams(this.gameObject, this.gameObject.layer, layerName, layer);
    }

	/// <summary>
	/// Shows the map as the first overload does, with no callback, then applies the layer.
	/// </summary>
	public void Setup(PlayerMapModel _model, int layer)
	{
		Setup(_model, null);
		SetLayer(layer);
	}
}
