using System.Text.RegularExpressions;

/// <summary>
/// TilesetAltTileMasterのモデルクラス
/// </summary>
/// <inheritdoc />
public class TilesetAltTileMasterModel : TilesetAltTileMasterBaseModel
{
    /// <summary>
    /// AltId stays 0 and BaseTileName stays null here; only the base-model constructor fills them.
    /// </summary>
    public TilesetAltTileMasterModel() : base()
    {
    }

    public TilesetAltTileMasterModel(TilesetAltTileMasterBaseModel baseModel) : base(baseModel)
    {
        // Derived once from altTileName; later changes to it are not reflected.
        BaseTileName = AltToBaseTileName(altTileName);
        AltId = GetAltId(altTileName);
    }

    /// <summary>
    /// alt_id 名前の解析に使う正規表現
    /// examples
    ///  e_easterntown_alt_1 は OK
    /// </summary>
    /// <code>
    ///  var result = AltReg.Match(src);
    ///  if (result.Success) {
    ///     Console.Write(result.Groups["alt_id"]);
    ///   }
    /// </code>
    private static readonly Regex AltReg = new Regex(@"_alt_(?<alt_id>\d+)");

    /// <summary>
    /// バリアントベースのタイル名を解析する
    /// e_easterntown_alt_1 から alt_id の 1 を取り出す
    /// </summary>
    /// <param name="altTileName">バリアントタイル名</param>
    /// <returns>alt_id の値</returns>
    private static int GetAltId(string altTileName)
    {
        // The pattern is not anchored, so "_alt_N" matches anywhere in the name and only the first
        // match gives the id.
        var result = AltReg.Match(altTileName);
        if (result.Success)
        {
            // Returns 0 when the name has no "_alt_" part.
            return StringHelper.GetIntOr(result.Groups["alt_id"].Value, 0);
        }
        return 0;
    }

    /// <summary>
    /// バリアントタイル名から複製用ベースタイル名を生成する
    /// </summary>
    /// <param name="altTileName">バリアントタイル名</param>
    /// <returns>ベースタイル名</returns>
    private static string AltToBaseTileName(string altTileName)
    {
        // Removes every "_alt_N" occurrence, so "e_easterntown_alt_1" becomes "e_easterntown".
        return AltReg.Replace(altTileName, "");
    }

    public int AltId { get; private set; }

    public string BaseTileName { get; private set; }

    /// <summary>
    /// ReplaceTypeId
    /// </summary>
    public static class ReplaceTypeId
    {
        /// <summary>
        /// Values for the replace type column of this master.
        /// </summary>
        public const int Random = 1;  //ランダム
        public const int Checks = 2;  //チェック
    }
}
