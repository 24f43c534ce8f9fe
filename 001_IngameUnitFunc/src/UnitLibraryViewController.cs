/*
 * Shows a picture book of every unit master with a non-zero seq, in seq order. Units with no entry
 * in the user's stats appear as unknown icons showing only element and rarity. Tapping a known
 * unit opens the master detail view with the list of known units and the tapped unit's index in
 * that list.
 */
using UnityEngine;
using System;
using Types;
using System.Linq;

public class UnitLibraryViewController : MenuViewController
{
    private const int LIST_UNIT_SORTING_ORDER = 4; 

    [SerializeField]
    private GameObject itemListObj;
    private ItemListController itemList;

    void Awake()
    {
        itemList = GameObjectHelper.GetComponent<ItemListController>(itemListObj);
    }

    private GameObject CreateUnitIcon()
    {
        var unitIcon = UIFactory.CreateUnitIcon();
        unitIcon.SortingOrder = LIST_UNIT_SORTING_ORDER;
        return unitIcon.gameObject;
    }

    public override void OnActivated(Action whenFinished)
    {
        SetupBox();
        base.OnActivated(whenFinished);
    }

    public override void OnDeactivated(Action whenFinished)
    {
        base.OnDeactivated(whenFinished);
    }

    private void SetupBox()
    {
        var stats = UserManager.Instance.User.stats;

        // Masters with seq 0 are left out, and the rest are sorted ascending by seq through
        // subtraction.
        var unitList = UnitManager.Instance.UnitMasters.Values.ToList().FindAll(a => a.seq != 0);
        unitList.Sort((a, b) => a.seq - b.seq);

        // A unit counts as known when its stats entry is anything but UnitStats.None; a missing
        // entry falls back to None through getOr.
        var filteredUnitList = unitList.FindAll(a => stats.getOr(a.id, UnitStats.None) != UnitStats.None);

        // The grid covers every listed master, known or not, and only the tap handler uses
        // filteredUnitList.
        itemList.Setup(
            unitList.Count,
            CreateUnitIcon,
            (obj, index) =>
            {
                var unitIcon = GameObjectHelper.GetComponent<UnitIconController>(obj);
                var unit = unitList[index];
                var state = stats.getOr(unit.id, UnitStats.None);

                if (state == UnitStats.None)
                {
                    unitIcon.SetUnknown(unit.elemId, unit.rarity);
                    // Unknown units get no tap action.
                    unitIcon.OnTouch = null;
                }
                else
                {
                    unitIcon.SetUnit(unit);
                    unitIcon.OnTouch = () =>
                    {
                        SoundManager.Instance.PlayOK();
                        // The index is found by id in the known list. For example, if the known
                        // units have seq 1, 3 and 4, tapping seq 4 gives idx 2.
                        var idx = filteredUnitList.FindIndex(model => model.id == unit.id);
                        MenuUIManager.Instance.ShowUnitDetailMaster(filteredUnitList, idx);
                    };
                }

                // Labels always show the sequence number here, whatever the icon state.
                unitIcon.LabelType = UnitLabelType.SequenceNo;
            },
            null
        );
    }

    private void OnCreateHeader(GameObject menuHeaderObj)
    {
        var header = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
        header.Setup("picturebook_icon_01", TriggerBack);
    }
}
