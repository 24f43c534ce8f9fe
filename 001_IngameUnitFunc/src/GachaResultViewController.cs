/*
 * Shows the units from a gacha draw. SetParam wraps the base models as PlayerUnitModel and
 * activates one numbered stand per unit. Outside the tutorial it pops the icons after one second;
 * inside the tutorial it opens the first unit's detail directly and goes home when that closes. It
 * also writes the box and stock counts and records whether any unit went to stock. Returning leads
 * to the gacha view, or to the stock result view when a unit was stocked; unit details open only
 * after every icon has popped.
 */
using UnityEngine;
using System.Linq;

using System.Collections.Generic;

using System;
using System.Collections;

using UnitySerializableDictionary = SerializableDictionary<System.Int32, PlayerUnitSkins>;
using UniRx;

public class GachaResultViewController : MenuViewController
{
    const int LineCount = 5;
    const int IconSize = 105;

    [SerializeField]
    GameObject Content;

	[SerializeField]
	TextMesh unitCount;
	[SerializeField]
	TextMesh stockCount;

    Transform[] Stands;
    List<PlayerUnitModel> units;

    int totalPop;
	/// <summary>
	/// True when at least one drawn unit has isInstock equal to 1; decides where TriggerReturn goes
	/// and whether the tab lock is released here.
	/// </summary>
	bool inStock;

	public override void OnCreate()
	{
		// Starts music through SoundManager as soon as the view is created.
		SingletonMonoBehaviour<SoundManager>.Instance.PlayMusic(1002);
	}

	public override void OnDeactivated (Action whenFinished)
	{
		base.OnDeactivated (whenFinished);
	}
	
	public void SetParam(PlayerUnitBaseModel[] _units)
	{
        units = new List<PlayerUnitModel>();
        // Each base model is wrapped in a new PlayerUnitModel, keeping the draw order.
        _units.Foreach(model=>{
            units.Add(new PlayerUnitModel(model));
        });

        Stands = new Transform[_units.Length];
        for (int i = 0; i < _units.Length; i++)
        {
            // Stand children must be named "1", "2", and so on in order; the i-th unit uses child
            // i + 1.
            Stands[i] = Content.transform.FindChild((i + 1).ToString());
            Stands[i].gameObject.SetActive(true);
        }
		// Two specific tutorial IDs enter an empty tutorial step. For any tutorial ID the first
		// unit's detail opens, so at least one unit is required.
		if (SingletonMonoBehaviour<UserManager>.Instance.User.IsInTutorial)
		{
			if (SingletonMonoBehaviour<UserManager>.Instance.User.tutorialId == 2110)
			{
				SingletonMonoBehaviour<GameRuleManager>.Instance.tutorialStep = new Tutorial.TutorialStepEmpty(SingletonMonoBehaviour<UserManager>.Instance.User.tutorialId);
				SingletonMonoBehaviour<GameRuleManager>.Instance.tutorialStep.Enter().ToObservable().Subscribe();
			}
			else if (SingletonMonoBehaviour<UserManager>.Instance.User.tutorialId == 6150)
			{
				SingletonMonoBehaviour<GameRuleManager>.Instance.tutorialStep = new Tutorial.TutorialStepEmpty(SingletonMonoBehaviour<UserManager>.Instance.User.tutorialId);
				SingletonMonoBehaviour<GameRuleManager>.Instance.tutorialStep.Enter().ToObservable().Subscribe();
			}
			MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ShowUnitDetail(units[0], false, action: () =>
			                                                                                                {
				// When the detail closes, the tutorial step is exited and the view is replaced
				// with home. Icons are never popped on this path, so totalPop stays 0.
				SingletonMonoBehaviour<GameRuleManager>.Instance.ExitTutorialStep();
				navigation.SwapView(MenuFactory.CreateHomeView);
			});
		}
        else
        StartCoroutine(StartPopWait(1f));

		inStock = false;
		int inStockCount = 0;
		foreach (var model in units)
		{
			if (model.isInstock == 1)
			{
				inStock = true;
                inStockCount++;
            }
		}

		unitCount.text = UserHelper.GetUnitCount() + "/" + UserHelper.GetUnitBox();
		// Stocked units from this draw are subtracted: with 12 in stock, 3 of them from this draw,
		// 9 is shown. The stock view later shows the full count.
		stockCount.text = (UserHelper.GetStockUnitCount() - inStockCount).ToString();

		if (UserHelper.GetUnitCount () >= UserHelper.GetUnitBox()) {
			// A full box, with the unit count at or above capacity, shows the count in
			// DownParamColor.
			unitCount.color = Constants.Colors.DownParamColor;
		}

		if (!inStock)
		{
			// With stocked units the lock stays on here; GachaResultStockViewController.SetParam
			// releases it.
			MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.GlobalTabLock = false;
		}
	}

	void StartPop(int start = 0)
	{
		int popCount = 0;
		
		for (int i = start; i < units.Count; ++i)
		{
			var unit = units[i];
			// Ownership is read before the second loop marks units owned, so every unit not owned
			// beforehand gets the New badge, duplicates of one unitId included.
			bool isAlready = SingletonMonoBehaviour<UserManager>.Instance.User.GetUnitStats(unit.unitId) == Types.UnitStats.Owned;
			
			var anchor = Stands[i].localPosition;
			
			var icon = UIFactory.CreateCommonIcon();

			icon.Setup(unit,
			           Stands[i].transform,
                       Vector3.zero,
			           WhenPush);

			icon.ActiveOption (CommonIconController.CommonIconOption.Rarity, true);
			// Each icon's scale-in is delayed by 0.2 s per earlier icon, so the second icon starts
			// at 0.2 s.
			icon.ScaleIn (popCount * 0.2f);
			icon.SetSeTypeIconTrigger(Types.SeType.None);

			popCount++;
			// Counts across calls; WhenPush compares it with units.Count.
			totalPop++;
			
			if (!isAlready)
			{
				icon.ActiveOption (CommonIconController.CommonIconOption.New, true);
				
				icon.SetLayer(5, "Menu");
			}
			else
			{
				icon.SetLayer (5, "Menu");
			}
		}
		
		// 獲得になったもののリストをEndUpで作る必要はないと判断したので直接作る(獲得者は倉庫にはいない)
		for (int i = start; i < units.Count; ++i)
		{
			var unit = units[i];
			
			bool isAlready = SingletonMonoBehaviour<UserManager>.Instance.User.GetUnitStats(unit.unitId) == Types.UnitStats.Owned;
			
			if (!isAlready)
			{
				// Newly obtained units are marked Owned only after all icons have been created.
				SingletonMonoBehaviour<UserManager>.Instance.User.SetUnitStats(unit.unitId, Types.UnitStats.Owned);
			}
		}
	}

	IEnumerator StartPopWait(float f)
	{
		yield return new UnityEngine.WaitForSeconds(f);
		// StartPop starts at totalPop, which is 0 on this first call.
		StartPop (totalPop);
	}

	void WhenPush(PlayerUnitModel model)
	{
		// 演出途中でのpush抑止
		if (totalPop < units.Count)
		{
			// Pushes are ignored until all icons have been created.
			return;
		}

		// The index lets the detail view page through every drawn unit, starting at the pushed
		// one.
		var target = units.FindIndex(m => m.id == model.id);

		SingletonMonoBehaviour<SoundManager>.Instance.PlayOpenWindow();

		MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ShowUnitDetail(units, target, false, () =>
		                                                                                                {
		});
	}
	
	void TriggerReturn(GameObject a)
	{
		if (!inStock)
		{
			navigation.SwapView(MenuFactory.CreateGachaView, res =>
			                    {
			});
		}
		else
		{
			// The full list is passed; the stock view's SetParam keeps only the stocked units
			// itself.
			navigation.SwapView(MenuFactory.CreateGachaResultStockView, res =>
								{
				((GachaResultStockViewController)res).SetParam(units);
			});
		}
	}

    void EmbodyUnit(long[] id)
    {
        // Declared before assignment so the lambda can call itself on retry.
        System.Action<bool> attempt = null;

        attempt = retry => {

            SingletonMonoBehaviour<OverlayManager>.Instance.ShowLoading();

            // The first call passes retry as false; yes in the error dialog calls attempt(true),
            // and no clears the OperationManager.
            WWWHelper.RequestEmbody(id,
                    () => {
                        SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();
                    },
                    (errorCode) => {
                        SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();
                        SingletonMonoBehaviour<DialogManager>.Instance.ShowYesNoDialog("retry", "retry",
                        () => { attempt(true); },
                        () => {
                            SingletonMonoBehaviour<OperationManager>.Instance.Clear();
                        }, dismissCallback: true);
                    }, retry);
        };

        attempt(false);
    }

}
