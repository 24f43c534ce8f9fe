/// <summary>
/// The role of a unit within a party, numbered 0 to 3 in declaration order. Unlike
/// IngameUnitWorkType there is no None member, so the default value is Leader.
/// </summary>
public enum UnitGroupWorkType
{
    Leader,
    Normal,
    Friend,
    Guest,
}

/// <summary>
/// ユニットの出現トリガー種別
/// unit.csの列名に合わせている
/// </summary>
public enum UnitSpawnTriggerType
{
    /// <summary>
    /// 条件無し
    /// </summary>
    None = 0,

    /// <summary>
    /// 全員への「出現するぞ」というメッセージ
    /// </summary>
    Infroor = 1,

    /// <summary>
    /// 同室にいる誰かが出現したとき
    /// （自分や自分と同じ部屋からの出現を検知）
    /// </summary>
    Inroom = 2,

    /// <summary>
    /// 主人公との距離が0に出現による検知
    /// </summary>
    PlayerDistance0 = 10,

    /// <summary>
    /// 主人公との距離が1に出現による検知
    /// </summary>
    PlayerDistance1 = 11,

    /// <summary>
    /// 主人公との距離が2に出現による検知
    /// </summary>
    PlayerDistance2 = 12,

    /// <summary>
    /// 主人公との距離が3に出現による検知
    /// </summary>
    PlayerDistance3 = 13,

    /// <summary>
    /// 主人公との距離が4に出現による検知
    /// </summary>
    PlayerDistance4 = 14,

    /// <summary>
    /// 主人公との距離が5に出現による検知
    /// </summary>
    PlayerDistance5 = 15,

    /// <summary>
    /// ボスやイベント以外からは出現しないよ
    /// 敵ユニットが産むよ
    /// フレンドが産むよ
    /// </summary>
    Summon = 200,

    //以下はターン経過によるもの

    /// <summary>
    /// 0ターン経過したら出現
    /// </summary>
    TurnLag0 = 300,

    /// <summary>
    /// 1ターン経過したら出現
    /// </summary>
    TurnLag1 = 301,

    /// <summary>
    /// 2ターン経過したら出現
    /// </summary>
    TurnLag2 = 302,

    /// <summary>
    /// 3ターン経過したら出現
    /// </summary>
    TurnLag3 = 303,

    /// <summary>
    /// 4ターン経過したら出現
    /// </summary>
    TurnLag4 = 304
}
