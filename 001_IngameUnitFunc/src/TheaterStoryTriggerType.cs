using UnityEngine;

/// <summary>
/// Story trigger ids grouped by hundreds: 1xx home, 2xx quest sector entry, 3xx in-game events, 4xx
/// quest sector exit, 5xx map menu and map play. They are plain ints with no enum check, so a new
/// trigger needs an unused number inside its group.
/// </summary>
public static class TheaterStoryTriggerType
{
    /// <summary>
    /// ホームでセクター出現直後
    /// </summary>
    public const int HomeOpenSector = 101;
    /// <summary>
    /// ホームで全クリアしたあとセクター出現直後
    /// </summary>
    public const int HomeClearedSector = 102;

    /// <summary>
    /// クエストセクター入場直後
    /// </summary>
    public const int QuestSectorPre = 201;

    /// <summary>
    /// イングラムシーンが始まった直後
    /// </summary>
    public const int IngameClusterStart = 301;

    /// <summary>
    /// アイテム画面でオープン直後
    /// </summary>
    public const int IngameItemGet = 302;

    /// <summary>
    /// ボス撃破直後
    /// </summary>
    public const int IngameBossDead = 303;

    /// <summary>
    /// ゲートが閉まる直後
    /// </summary>
    public const int IngameRoomClose = 304;

    /// <summary>
    /// ゲートが開いた直後
    /// </summary>
    public const int IngameRoomOpen = 305;
    /// <summary>
    /// 踏んだ罠が発動した直後 (triggerPrm1 is the trap id)
    /// </summary>
    public const int IngameTrapFire = 306;
    public const int Step_304 = IngameRoomClose;
    public const int Step_305 = IngameRoomOpen;
    /// <summary>
    /// Played by the code itself, not by a trigger (0, no trigger set).
    /// </summary>
    public const int Force = 0;

    /// <summary>
    /// クエストセクター退場直前（おそらく表示されない）
    /// </summary>
    public const int QuestSectorResult = 401;

    /// <summary>
    /// マップ選択メニューに入ったとき
    /// </summary>
    public const int MapMenuEnter = 500;

    /// <summary>
    /// マップを作成したとき
    /// </summary>
    public const int MapCreate = 501;

    /// <summary>
    /// 自分が作ったマップを遊んだとき
    /// </summary>
    public const int MapPlayMine = 502;

    /// <summary>
    /// フレンドのマップを遊んだとき
    /// </summary>
    public const int MapPlayFriend = 503;

    /// <summary>
    /// マップにアイテムを置いてマップを作成したとき
    /// </summary>
    public const int MapCreateWithItem = 504;
}
