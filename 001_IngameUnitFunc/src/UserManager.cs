/*
 * Keeps the logged-in player's data and derives stamina, experience and daily counter values from
 * it. SetUserData builds the model the other members read; apart from HasPayment they dereference
 * User unchecked, so it must be set first. Times come from DateTimeManager, limits from
 * SettingManager, and the payment flag is mirrored into the system save data.
 */
using System;
using UnityEngine;

/// <summary>
/// ユーザーデータを管理するクラス
/// </summary>
public class UserManager : SingletonMonoBehaviour<UserManager>
{
	private UserModel user;
	/// <summary>
	/// ログイン時に受け取ったユーザーデータ
	/// ログアウト時はnullが格納される
	/// </summary>
	public UserModel User {
		get {
			return this.user;
		}
	}

	/// <summary>
	/// ログイン時に受け取ったユーザーデータをセットする
	/// </summary>
	/// <param name="model"></param>
	public void SetUserData(UserLoadModel model)
	{
		user               = new UserModel(UserLoadModelHelper.ToUserBaseModel(model));
		user.ResetTutorialId();
		// Runs after ResetTutorialId, merging the saved theaterStories into the freshly built
		// model, so SaveManager's save data must already be loaded.
		user.MergeTheaterStory(SingletonMonoBehaviour<SaveManager>.Instance.SaveData.theaterStories);
	}

	/// <summary>
	/// スタミナが満タンかどうか
	/// </summary>
	/// <returns></returns>
	public bool IsStaminaFull()
	{
		// Uses >=, so a value above staminaMax also counts as full.
		return this.User.curStamina >= this.User.staminaMax;
	}

	/// <summary>
	/// スタミナが消費可能かどうか
	/// </summary>
	/// <returns></returns>
	public bool IsStaminaConsumable(int stamina)
	{
		return stamina <= this.User.curStamina;
	}

	/// <summary>
	/// スタミナを消費する
	/// </summary>
	/// <param name="stamina"></param>
	public void ConsumeStamina(int stamina)
	{
		// Folds the current stamina into the stored value and restarts the recovery clock:
		// curStamina 30 minus 10 stores 20 with staminaUpdateAt set to now. No lower bound is
		// applied here, so callers check IsStaminaConsumable first.
		this.User.stamina = this.User.curStamina - stamina;
		this.user.staminaUpdateAt = SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst;
	}

	/// <summary>
	/// スタミナを回復する
	/// </summary>
	public void RecoverStamina()
	{
		SingletonMonoBehaviour<UserManager>.Instance.User.stamina = SingletonMonoBehaviour<UserManager>.Instance.User.staminaMax;
		SingletonMonoBehaviour<UserManager>.Instance.User.staminaUpdateAt = SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst;
	}

	/// <summary>
	/// スタミナ回復にかかる残り時間を返す
	/// </summary>
	/// <param name="now">今の時間</param>
	/// <returns></returns>
	public TimeSpan GetStaminaRecoverTimeLeft(DateTime now)
	{
		int curStamina    = this.User.curStamina;
		int staminaMax    = User.staminaMax;

		if (curStamina == staminaMax) {
			return new TimeSpan (0);
		}

		// Counts from the stored stamina and its update time: staminaMax 100, stored 70 and
		// stamina_RecoverTime 5 put full recovery 150 minutes after staminaUpdateAt, and the
		// result is that moment minus NowJst.
		int restStamina   = staminaMax - this.User.stamina;
		DateTime recoverTime = this.User.staminaUpdateAt.AddMinutes (restStamina * SingletonMonoBehaviour<SettingManager>.Instance.Settings.stamina_RecoverTime);
		TimeSpan timeLeft = recoverTime - SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst;

		return timeLeft;
	}

	// EXP追加
	public void AddExp(int exp)
	{
		User.exp = Math.Min( User.exp + exp , LevelHelper.ExpMax );
	}

	// EXP返却
	public long GetExp()
	{
		return User.exp;
	}

	// レベル返却
	public int GetLevel()
	{
		return User.level;
	}

	// レベルアップまで必要なEXP返却
	public long GetExpRemains()
	{
		return LevelHelper.GetExpRemains( User.exp );
	}

	public string UserName{ get; set;}
	public string InviteCode{ get; set;}
	public string DisplayId{ get; set;}

	public void SetAchievements(PlayerAchievementTimeBaseModel[] achievements)
	{
		User.achievements.Clear();

		foreach(PlayerAchievementTimeBaseModel model in achievements)
		{
			User.achievements.Add(model.achievementId, new PlayerAchievementTimeModel(model));
		}
	}

	public int GetRescueRequestRemain()
	{
		// Entry 3 holds a count and a time; a record from before BorderTime gives the full
		// quest_RescueLimit, otherwise the limit minus the count floored at 0, so limit 5 and
		// count 2 give 3.
		if (User.achievements.Keys.Contains(3))
		{
			PlayerAchievementTimeModel model = User.achievements[3];
			if (model.achievementAt < SingletonMonoBehaviour<DateTimeManager>.Instance.BorderTime)
			{
				return SingletonMonoBehaviour<SettingManager>.Instance.Settings.quest_RescueLimit;
			}
			else
			{
				return Mathf.Max(0, SingletonMonoBehaviour<SettingManager>.Instance.Settings.quest_RescueLimit - model.achievementCount);
			}
		}

		return  SingletonMonoBehaviour<SettingManager>.Instance.Settings.quest_RescueLimit;
	}

	public int GetMapCreateCount()
	{
		if (User.achievements.Keys.Contains(4))
		{
			PlayerAchievementTimeModel model = User.achievements[4];
			// An older record decays by map_CreateGaugeHeal per day, counting the partial day:
			// count 5, heal 2 and achievementAt one day and some hours before BorderTime give Days
			// 1, days 2 and max(0, 5 - 4) = 1. A missing entry 4 counts as 0.
			if (model.achievementAt < SingletonMonoBehaviour<DateTimeManager>.Instance.BorderTime)
			{
				// アチーブメント記録日から本日までの日数 x マップ作成回数回復分を減算する
				int days = (SingletonMonoBehaviour<DateTimeManager>.Instance.BorderTime - model.achievementAt).Days + 1;
				return Math.Max(0, model.achievementCount - (SingletonMonoBehaviour<SettingManager>.Instance.Settings.map_CreateGaugeHeal * days));
			}
			else
			{
				return model.achievementCount;
			}
		}

		return 0;
	}

	public void AddMapCreateCount()
	{
		// Increments the stored count, capped at map_CreateGaugeLimit, and stamps it with NowJst;
		// a first use creates entry 4 with count 1.
		if (User.achievements.Keys.Contains(4))
		{
			PlayerAchievementTimeModel model = User.achievements[4];
			model.achievementAt   = SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst;
			model.achievementCount = Math.Min(model.achievementCount + 1, SingletonMonoBehaviour<SettingManager>.Instance.Settings.map_CreateGaugeLimit);
		}
		else
		{
			PlayerAchievementTimeModel model = new PlayerAchievementTimeModel();
			model.achievementAt    = SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst;
			model.achievementCount = 1;
			User.achievements.Add(4, model);
		}
	}

	/// <summary>
	/// 課金したかどうかを返す
	/// </summary>
	/// <value><c>true</c> if has payment; otherwise, <c>false</c>.</value>
	public bool HasPayment {
		get{
			// Falls back to the system save flag, so this still answers when User is null after
			// logout.
			if (User != null && user.hasPayment == true) {
				return true;
			}
			return SingletonMonoBehaviour<SaveManager>.Instance.SystemSaveData.hasPayment;
		}
	}

	/// <summary>
	/// SystemData に課金情報を保存する
	/// </summary>
	public void SetHasPayment() {
		User.hasPayment = true;
		// Only the first change writes and saves the system data; later calls just set the user
		// flag.
		if (SingletonMonoBehaviour<SaveManager>.Instance.SystemSaveData.hasPayment == false) {
			SingletonMonoBehaviour<SaveManager>.Instance.SystemSaveData.hasPayment = true;
			SingletonMonoBehaviour<SaveManager>.Instance.SaveSystem();
		}
	}
}
