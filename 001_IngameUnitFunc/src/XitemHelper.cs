/*
 * Builds display names for reward ids, choosing the source from MasterDataId.GetMasterDataType.
 * Type 1 (case 10000) reads the unit master through a PlayerUnitModel, type 0 reads the item
 * master, and any other type yields "-". The RewardItemModel overloads forward itemId, cnt and lv.
 */
using UnityEngine;

public static class XitemHelper
{
    public static string GetNameWithCount(RewardItemModel rewardItem)
    {
        return GetNameWithCount(rewardItem.itemId, rewardItem.cnt, rewardItem.lv);
    }

    public static string GetName(RewardItemModel rewardItem)
    {
        return GetName(rewardItem.itemId, rewardItem.cnt, rewardItem.lv);
    }

    public static string GetNameWithCount(int itemId, int itemCount, int itemLv = 0)
    {
        switch (MasterDataId.GetMasterDataType(itemId) * 10000)
        {
            case 10000:
                {
                    // Units get the count appended, e.g. count 3 gives the unit name followed by "
                    // x3".
                    return string.Format("{0} x{1}", GetName(itemId, itemCount, itemLv), itemCount);
                }

            case 0:
                {
                    var itemMaster = SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(itemId);
                    // Items leave the count formatting to the item master's own GetNameWithCount.
                    return itemMaster.GetNameWithCount(itemCount, true);
                }

            default:
                {
                    return "-";
                }
        }
    }

    public static string GetName(int itemId, int itemCount, int itemLv = 0)
    {
        switch (MasterDataId.GetMasterDataType(itemId) * 10000)
        {
            case 10000:
                {
                    var unit = new PlayerUnitModel(0, itemId, itemCount, itemLv);
                    return unit.Master.name;
                }

            case 0:
                {
                    var itemMaster = SingletonMonoBehaviour<MasterManager>.Instance.GetItemMaster(itemId);
                    return itemMaster.name;
                }

            default:
                {
                    return "-";
                }
        }

    }
}
