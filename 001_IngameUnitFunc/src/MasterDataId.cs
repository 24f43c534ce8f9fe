/// <summary>
/// Packs a table type and a row id into one int. The type is the id divided by 10000 and the row is
/// the remainder, so unit 25 becomes 10025 and decodes back to type 1, row 25. Helpers build ids,
/// split them and test which type range an id falls in. A second set of constants names system item
/// rows below 101.
/// </summary>
public static class MasterDataId
{
    // DB上のマスタ番号付与が下桁が連番でないのに対し、楽なのでランタイムに付与しちゃう
    public const int MasterDataTypeStart = 10000;
    /// <summary>
    /// Item is 0, so a plain item id under 10000 is already a valid packed id.
    /// </summary>
    public const int Item          = 0 * MasterDataTypeStart;
    public const int Unit          = 1 * MasterDataTypeStart;
    public const int Bunit         = 2 * MasterDataTypeStart;
    public const int MapBunit      = 3 * MasterDataTypeStart;
    public const int Trap          = 5 * MasterDataTypeStart;

    public const int SystemItem    = 1;
    public const int ItemGemFree    = 1;
    public const int ItemGemIos   = 2;
    public const int ItemGemAndroid   = 3;
    public const int ItemCoin   = 10;
    public const int ItemSupportTicket = 11;
    public const int ItemGachaTicket = 12;
    public const int ItemStaminaHeal = 14;
    public const int GameItem = 101; // これより上はゲームアイテム

    public static int CreateByUnitId(int unitId)
    {
        return Unit + unitId;
    }

    public static int CreateByItemId(int itemId)
    {
        return Item + itemId;
    }

    public static int GetMasterDataType(int masterDataId)
    {
        return masterDataId / MasterDataTypeStart;
    }

    public static int GetSubId(int masterDataId)
    {
        return masterDataId - GetMasterDataType(masterDataId) * MasterDataTypeStart;
    }

    public static bool TypeEq(int masterDataId1, int masterDataId2)
    {
        return GetMasterDataType(masterDataId1) == GetMasterDataType(masterDataId2);
    }

    public static bool IsUnitNormal(int masterDataId)
    {
        return TypeEq(masterDataId, Unit);
    }

    /// <summary>
    /// Both the Bunit range (2xxxx) and the MapBunit range (3xxxx) count as bosses; for example,
    /// 30007 is type 3.
    /// </summary>
    public static bool IsUnitBoss(int masterDataId)
    {
        return TypeEq(masterDataId, Bunit) || TypeEq(masterDataId, MapBunit);
    }

    public static bool IsTrap(int masterDataId)
    {
        return TypeEq(masterDataId, Trap);
    }

    public static bool IsAnyUnit(int masterDataId)
    {
        return TypeEq(masterDataId, Unit) || TypeEq(masterDataId, Bunit) || TypeEq(masterDataId, MapBunit);
    }

    public static bool IsAnyItem(int masterDataId)
    {
        return TypeEq(masterDataId, Item);
    }

    /// <summary>
    /// Checks only the row part, so an id of any type whose row is below 101 passes, e.g. 10025 as
    /// well as 10.
    /// </summary>
    public static bool IsAnySystemItem(int masterDataId)
    {
        var sid = GetSubId(masterDataId);
        return sid < GameItem;
    }

    public static bool IsAnyGameItem(int masterDataId)
    {
        var sid = GetSubId(masterDataId);
        return GameItem <= sid;
    }
}
