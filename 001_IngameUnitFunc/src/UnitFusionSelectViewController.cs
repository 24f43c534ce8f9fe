/*
 * Lists the player's units that can serve as material for the selected fusion slot, and writes the
 * chosen unit's uid back to MenuSceneController before going back. UpdateUnitList looks up the
 * slot's required unit master and expands it along its evolution chain in GetFusionUnits. It then
 * keeps owned units of those masters that are IsUnrelated and are not the base itself. The item
 * list is built once in Init; later activations and sort changes only refresh or rebuild it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Types;

public class UnitFusionSelectViewController : MenuViewController
{
    [SerializeField]
    private GameObject itemListObj;
    private ItemListController itemList;
    private bool isInitialized;

    private MenuTitleCotroller headerTitle;
    private SortButtonController sortButton;
    private int sortIndex;
    /// <summary>
    /// Sort options in dialog order. sortIndex indexes into this array and starts at Uid.
    /// </summary>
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
        unitIcon.SetCheckCursor();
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
            // The base unit gets the cursor and the mask, and decked units get their deck mark and
            // the mask.
            if (unit.id == MenuSceneController.Instance.SelectedFusionBaseUid)
            {
                unit_icon.Cursor = true;
                unit_icon.Mask = true;
            }
            else if (deckIndex != Constants.InvalidDeckId)
            {
                unit_icon.SetDeckedMark(deckIndex, user.GetDeck(deckIndex).Rescue);
                unit_icon.Mask = true;
            }

            // Only unmasked icons react to touch, while holding any icon opens its detail.
            if (!unit_icon.Mask)
            {
                unit_icon.OnTouch = () => OnUnitSelected(unit_icon);
            }

            unit_icon.OnHold = () => ShowUnitDetail(unit);
            unit_icon.SetLabelTypeBySortType(sortTypes[sortIndex]);
        },
        null
        );
        isInitialized = true;
    }

    public override void OnActivated(Action whenFinished)
    {
        // The list is rebuilt on every activation because the slot may have changed. Init runs
        // only the first time; later passes resize with Refresh and redraw with RebuildItems.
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

        base.OnActivated(whenFinished);
    }

    public override void OnDeactivated(Action whenFinished)
    {
        base.OnDeactivated(whenFinished);
    }

    private void OnUnitSelected(UnitIconController unitIcon)
    {
        // Repeats the mask guard, so a masked icon cannot set the material even if this is
        // reached.
        if (unitIcon.Mask) return;

        MenuSceneController.Instance.SelectedFusionMaterialUid = unitIcon.UnitModel.id;
        SoundManager.Instance.PlayOK();
        // Going back returns to the confirm view, whose OnActivated then sees the new uid and
        // shows the preview.
        TriggerBack();
    }

    private void ShowUnitDetail(PlayerUnitModel unitModel)
    {
        MenuUIManager.Instance.ShowUnitDetail(unitModel);
    }

    /// <summary>
    /// Walks forward from unitId through GetEvolvedUnit until it reaches baseId or the chain ends,
    /// and adds the last master reached after the loop. When fusion_RankUnlimited is 1, each master
    /// passed on the way is added too. For example, with chain A to B to C, base C and unitId A,
    /// the result is [A, B, C] when unlimited and [C] otherwise. If unitId equals baseId, only
    /// baseId is added.
    /// </summary>
    private void GetFusionUnits(int baseId, int unitId, ref List<int> ids)
    {
        ids.Clear();

        UnitMasterModel baseEvolvedUnit = UnitManager.Instance.GetMaster(unitId);
        UnitMasterModel tmp;
        while (baseEvolvedUnit.id != baseId)
        {
            if (SettingManager.Instance.Settings.fusion_RankUnlimited == 1)
            {
                ids.Add(baseEvolvedUnit.id);
            }

            tmp = UnitManager.Instance.GetEvolvedUnit(baseEvolvedUnit.id);
            if (tmp == null) break;
            baseEvolvedUnit = tmp;
        }
        ids.Add(baseEvolvedUnit.id);
    }

    private void UpdateUnitList()
    {
        var baseUnit = UnitHelper.GetUnit(MenuSceneController.Instance.SelectedFusionBaseUid);
        // The required master for the slot comes from the base's star fusion master, so
        // SelectedFusionMaterialSlot must already be set by the confirm view.
        var fusionMaster = UnitHelper.GetStarFusionMaster(baseUnit.unitId);
        var fusionUnitMasterId = fusionMaster.GetFusionUnit(MenuSceneController.Instance.SelectedFusionMaterialSlot);

        var ids = new List<int>();
        GetFusionUnits(baseUnit.Master.id, fusionUnitMasterId, ref ids);

        // A unit qualifies if its master id is in ids, it is IsUnrelated, and its uid differs from
        // the base uid.
        unitList = UnitHelper.GetUnitList(v => ids.IndexOf(v.unitId) != -1 && v.IsUnrelated && v.id != MenuSceneController.Instance.SelectedFusionBaseUid);
        unitList.Sort(UnitSortHelper.GetPlayerUnitModelSorter(sortTypes[sortIndex]));
    }

    private void TriggerSort()
    {
        DialogManager.Instance.ShowSortDialog(sortTypes, sortIndex, (index) =>
        {
            // A new choice updates the sort button, queries and sorts the list again, and redraws
            // the items.
            sortIndex = index;
            sortButton.SortType = sortTypes[sortIndex];
            UpdateUnitList();
            itemList.RebuildItems();
        });
    }

    private void OnCreateHeader(GameObject menuHeaderObj)
    {
        headerTitle = GameObjectHelper.GetComponent<MenuTitleCotroller>(menuHeaderObj);
        headerTitle.Setup("fusion_title_02", TriggerBack);
    }

    private void OnCreateSortButton(GameObject sortButtonObj)
    {
        sortButton = GameObjectHelper.GetComponent<SortButtonController>(sortButtonObj);
        sortButton.Setup(sortTypes[sortIndex], TriggerSort, false);
    }
}
