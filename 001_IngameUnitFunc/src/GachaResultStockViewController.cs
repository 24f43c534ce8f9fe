/*
 * Shows the gacha units flagged as stocked (isInstock equal to 1). SetParam keeps only those
 * models, activates one numbered stand per unit, shows the stock count, releases the global tab
 * lock and starts the icon pop after one second. StartPop creates the icons with staggered
 * scale-in delays, then marks newly obtained units as owned; unit details open only after every
 * icon has popped. Buttons return to the gacha view or open the unit box in stock mode.
 */
using UnityEngine;
using System.Linq;

using System.Collections.Generic;

using System;
using System.Collections;

using UnitySerializableDictionary = SerializableDictionary<System.Int32, PlayerUnitSkins>;
using UniRx;

public class GachaResultStockViewController : MenuViewController
{
    const int LineCount = 5;
    const int IconSize = 105;

    [SerializeField]
    GameObject Content;

	[SerializeField]
	TextMesh stockCount;

    Transform[] Stands;
    List<PlayerUnitModel> units;

    /// <summary>
    /// Number of icons created so far; WhenPush compares it with units.Count, and StartPopWait uses
    /// it as the start index.
    /// </summary>
    int totalPop;

	public override void OnDeactivated(System.Action whenFinished)
    {
        base.OnDeactivated(whenFinished);
    }

	public void SetParam(List<PlayerUnitModel> _units)
    {
        units = _units.FindAll(model=>{
            if (model.isInstock == 1)
            {
                return true;
            }
            return false;
        });

        Stands = new Transform[units.Count];
        for (int i = 0; i < units.Count; i++)
        {
            // Stand children must be named "1", "2", and so on in order, one for each kept unit;
            // the i-th unit uses child i + 1.
            Stands[i] = Content.transform.FindChild((i + 1).ToString());
            Stands[i].gameObject.SetActive(true);
        }
        StartCoroutine(StartPopWait(1f));

		stockCount.text = UserHelper.GetStockUnitCount().ToString();

		MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.GlobalTabLock = false;
	}

	void StartPop(int start = 0)
    {
        int popCount = 0;

		for (int i = start; i < units.Count; ++i)
		{
			var unit = units[i];
			var unitCopy = new PlayerUnitModel(unit);
			// Ownership is read before the second loop marks units owned, so every unit not owned
			// beforehand gets the New badge, including repeats of the same unitId in this list.
			bool isAlready = SingletonMonoBehaviour<UserManager>.Instance.User.GetUnitStats(unit.unitId) == Types.UnitStats.Owned;
			
			var anchor = Stands[i].localPosition;
			
			var icon = UIFactory.CreateCommonIcon();
			
			icon.Setup(unit,
			           Stands[i].transform,
			           Vector3.zero,
			           WhenPush);

			icon.ActiveOption(CommonIconController.CommonIconOption.Rarity, true);
			// Each icon's scale-in is delayed by 0.2 s per earlier icon in this run, so the third
			// icon starts at 0.4 s.
			icon.ScaleIn(popCount * 0.2f);
			icon.SetSeTypeIconTrigger(Types.SeType.None);
			popCount++;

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
			// Newly obtained units are marked Owned only after all icons exist.
			var unit = units[i];
			
			bool isAlready = SingletonMonoBehaviour<UserManager>.Instance.User.GetUnitStats(unit.unitId) == Types.UnitStats.Owned;
			
			if (!isAlready)
			{
				SingletonMonoBehaviour<UserManager>.Instance.User.SetUnitStats(unit.unitId, Types.UnitStats.Owned);
			}
		}
	}

	IEnumerator StartPopWait(float f)
    {
        yield return new UnityEngine.WaitForSeconds(f);
        StartPop(totalPop);
    }


    void WhenPush(PlayerUnitModel model)
    {
		// 演出途中でのpush抑止
		if (totalPop < units.Count)
		{
			// Pushes are ignored until every icon has been created.
			return;
		}
		
		// The pushed model's index lets the detail view page through all stocked units, starting
		// at that one.
		var target = units.FindIndex(m => m.id == model.id);
		
		SingletonMonoBehaviour<SoundManager>.Instance.PlayOpenWindow();

		MonoBehaviourSubInstanceOf<MenuSceneController, MenuUIManager>.Instance.ShowUnitDetail(units, target, false, () =>
		                                                                                                {
		});
    }

    void TriggerReturn(GameObject a)
    {
		// Replaces this view with the gacha view rather than stacking on top of it.
		navigation.SwapView(MenuFactory.CreateGachaView, res =>
		                    {
		});
    }
    void TriggerStock(GameObject a)
    {
        // Pushes the unit box and switches it into stock mode once it is created.
        navigation.PushView(MenuFactory.CreateUnitBoxView, res =>
                            {
			((UnitBoxViewController)res).SetupStock();
		});
    }


    void EmbodyUnit(long[] id)
    {
        // Declared before assignment so the lambda can call itself for retries.
        System.Action<bool> attempt = null;

        attempt = retry => {

            SingletonMonoBehaviour<OverlayManager>.Instance.ShowLoading();

            // The first call passes retry as false; choosing yes in the error dialog calls
            // attempt(true), while no clears the OperationManager.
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
