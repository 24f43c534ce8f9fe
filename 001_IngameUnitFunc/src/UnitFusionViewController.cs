/*
 * Lists the units that can be fusion bases. Tapping one stores its uid as SelectedFusionBaseUid
 * and pushes the fusion confirm view. UpdateUnitList takes the fusionable list from UnitHelper and
 * sorts it by the current sort type. Init builds the item list once; later activations only
 * refresh and rebuild it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Types;
using System.Linq;

public class UnitFusionViewController : MenuViewController
{
    /// <summary>
    /// Sorting order given to every list icon in CreateUnitIcon.
    /// </summary>
    private const int LIST_UNIT_SORTING_ORDER = 4; 

    [SerializeField]
    private GameObject itemListObj;
    private ItemListController itemList;
    private bool isInitialized;

    private MenuTitleCotroller headerTitle;
    private UIMenuCountController ownedCount;
    private SortButtonController sortButton;
    private int sortIndex;
    private static readonly SortType[] sortTypes = new SortType[]
    {
        SortType.Uid, SortType.Seq, SortType.Level, SortType.Elem, SortType.Rank, SortType.Star,
        SortType.Hp, SortType.Ap, SortType.Atk, SortType.Def
    };

    // UI要素以外
    private List<PlayerUnitModel> unitList;
    private int selectedDeckIndex = -1;
    private long selectedUid = Constants.INVALID_UNIT_UID;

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

    private void Init()
    {
        var user = UserManager.Instance.User;

        itemList.Setup(
            unitList.Count,
        CreateUnitIcon,
        (obj, index) =>
        {
            var unit_icon = GameObjectHelper.GetComponent<UnitIconController>(obj);
            PlayerUnitModel unit = unitList[index];

            unit_icon.SetUnit(unit);
            // 配置済み
            var deckIndex = user.GetDeckId(unit.id);
            // Decked units are always marked, but they are masked, and so unselectable, only while
            // their deck IsPlaying.
            if (deckIndex != Constants.InvalidDeckId)
            {
                unit_icon.SetDeckedMark(deckIndex, user.GetDeck(deckIndex).Rescue);
                if (user.GetDeck(deckIndex).IsPlaying)
                {
                    unit_icon.Mask = true;
                }
            }

            // Touch is bound on every icon, and OnUnitSelected itself rejects masked ones.
            unit_icon.OnTouch = () => OnUnitSelected(unit_icon);
            unit_icon.OnHold = () => ShowUnitDetail(unit);
            unit_icon.SetLabelTypeBySortType(sortTypes[sortIndex]);
        },
        null
        );
        isInitialized = true;
    }

    public override void OnActivated(Action whenFinished)
    {
        // The list is queried again on each activation, so units changed by a fusion show up when
        // returning from the confirm view.
        UpdateUnitList();

        if (!isInitialized)
        {
            Init();
        }
        else
        {
            itemList.Refresh(unitList.Count);
            itemList.RebuildItems();
        }

        var user = UserManager.Instance.User;
        // Shows the listed count over unitBox, for example 12/50. The count is of the fusionable
        // list only.
        ownedCount.SetCount(string.Format("{0}/{1}", unitList.Count, user.unitBox));

        base.OnActivated(whenFinished);
    }

    public override void OnDeactivated(Action whenFinished)
    {
        base.OnDeactivated(whenFinished);
    }

    private void OnUnitSelected(UnitIconController unitIcon)
    {
        if (unitIcon.Mask) return;

        // Writes the base uid that the confirm view reads in OnCreate.
        MenuSceneController.Instance.SelectedFusionBaseUid = unitIcon.UnitModel.id;

        SoundManager.Instance.PlayOK();
        Navigation.PushView(MenuFactory.CreateUnitFusionConfirmView);
    }

    private void ShowUnitDetail(PlayerUnitModel unitModel)
    {
        MenuUIManager.Instance.ShowUnitDetail(unitModel, true);
    }

    private void UpdateUnitList()
    {
        unitList = UnitHelper.GetFusionableUnitList();
        unitList.Sort(UnitSortHelper.GetPlayerUnitModelSorter(sortTypes[sortIndex]));
    }

    private void TriggerSort()
    {
        DialogManager.Instance.ShowSortDialog(sortTypes, sortIndex, (index) =>
        {
            // Stores the choice, updates the button label, re-sorts and redraws. The icon labels
            // follow the new sort type through SetLabelTypeBySortType.
            sortIndex = index;
            sortButton.SortType = sortTypes[sortIndex];
            UpdateUnitList();
            itemList.RebuildItems();
        });
    }

    private void OnCreateHeader(GameObject menuHeaderObj)
    {
        headerTitle = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
        headerTitle.Setup("fusion_title_01", TriggerBack);
    }

    private void OnCreateSortButton(GameObject sortButtonObj)
    {
        sortButton = GameObjectHelper.GetComponent<SortButtonController>(sortButtonObj);
        sortButton.Setup(sortTypes[sortIndex], TriggerSort, false);
    }

    private void OnCreateOwnedCount(GameObject obj)
    {
        ownedCount = GameObjectHelper.GetComponent<UIMenuCountController>(obj);
    }
}
