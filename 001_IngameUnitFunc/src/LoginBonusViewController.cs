using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The login bonus screen home opens when the home result carries bonuses: one page a bonus, with
/// the bonus's days (the reward of each day, stamped up to today's count) and today's reward. A tap
/// turns to the next bonus; after the last one the screen goes back to home.
/// </summary>
public class LoginBonusViewController : MenuViewController
{
	/// <summary>
	/// One a day of the bonus, in day order: each holds a CommonIcon placed through a PrefabInPrefab
	/// and a child named "Stamp".
	/// </summary>
	[SerializeField]
	private GameObject[] dayObjs;
	[SerializeField]
	private GameObject messageObj;
	[SerializeField]
	private GameObject touchScreenObj;

	private HomeOperation.LoginBonusModel[] bonuses = new HomeOperation.LoginBonusModel[0];
	private int bonusIndex;

	public override void OnCreate()
	{
		base.OnCreate();
		var touch = GameObjectHelper.GetComponent<UITouchController>(touchScreenObj);
		touch.onClick += ShowNext;
	}

	public override void OnActivated(Action whenFinished)
	{
		var homeResult = SubInstanceOf<MenuSceneController, MenuManager>.Instance.HomeResult;
		bonuses = homeResult != null && homeResult.bonus != null ? homeResult.bonus : new HomeOperation.LoginBonusModel[0];
		bonusIndex = 0;
		base.OnActivated(() =>
		{
			Util.Invoke(whenFinished);
			if (bonuses.Length == 0)
			{
				TriggerBack();
				return;
			}
			ShowBonus(bonuses[0]);
		});
	}

	private void ShowNext()
	{
		bonusIndex++;
		if (bonusIndex < bonuses.Length)
		{
			ShowBonus(bonuses[bonusIndex]);
		}
		else
		{
			TriggerBack();
		}
	}

	private void ShowBonus(HomeOperation.LoginBonusModel bonus)
	{
		IList<LoginBonusMasterBaseModel> days;
		if (!SingletonMonoBehaviour<MasterManager>.Instance.LoginBonusMasters.TryGetValue(bonus.loginType, out days))
		{
			days = new List<LoginBonusMasterBaseModel>();
		}

		LoginBonusMasterBaseModel today = null;
		for (int i = 0; i < dayObjs.Length; i++)
		{
			bool hasDay = i < days.Count;
			dayObjs[i].SetActive(hasDay);
			if (!hasDay)
			{
				continue;
			}
			var day = days[i];
			var iconPrefab = dayObjs[i].GetComponentInChildren<PrefabInPrefab>(true);
			if (iconPrefab != null)
			{
				iconPrefab.GetComponentFromChild<CommonIconController>().Setup(day.itemId, day.itemCount);
			}
			var stamp = dayObjs[i].transform.Find("Stamp");
			if (stamp != null)
			{
				stamp.gameObject.SetActive(day.count <= bonus.count);
			}
			if (day.count == bonus.count)
			{
				today = day;
			}
		}

		var message = today != null ? XitemHelper.GetNameWithCount(today.itemId, today.itemCount) : string.Empty;
		AnyTextMeshController.GetOrAddComponent(messageObj).Text = message;
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOK();
	}
}
