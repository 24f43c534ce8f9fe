/// <summary>
/// Stored map data: a map record paired with display parameters such as the creator, master id
/// lists and top rankers.
/// </summary>
public class PlayerMapRankerModel
{
    public string name; // ユーザ名
    public int score = 0; // クリアタイム[s]
}

public class PlayerMapParamModel
{
    public string creator; // 制作者名
    public int[] treasures; // お宝のマスターIDリスト
    public int[] enemies; // 敵のマスターIDリスト
    public int[] traders; // 交易アイテムのマスターIDリスト
    public PlayerMapRankerModel[] rankers; // ランキング上位3位
}

public class PlayerMapModel
{
    /// <summary>
    /// Both parts start null until filled.
    /// </summary>
    public PlayerMapBaseModel map = null;
    public PlayerMapParamModel param = null;
}
