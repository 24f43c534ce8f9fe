/*
 * Holds shared identifiers as public constants grouped into static classes. Most are plain int
 * ids, such as effect, item, speed and login bonus kinds; asset bundle tags are strings, and one
 * enum picks the step to take after an exception. Because they are const fields, their values are
 * built into the calling code at compile time. Callers compare plain ints or strings, so any int,
 * including one not listed here, still type-checks.
 */
using UnityEngine.Assertions;


namespace Defs
{
    /// <summary>
    /// Category ids are not contiguous: 1 and 2 are followed by 10, and nothing here defines 3 to
    /// 9, so code must not treat them as a dense 1..N range.
    /// </summary>
    public static class ActmissionCategoryId
    {
        public const int BEGINNER = 1;
        public const int NORMAL = 2;
        public const int DAILY = 10;
    }

    /// <summary>
    /// Two alternative move schemes, 1 and 2; the int default 0 matches neither.
    /// </summary>
    public static class IngameMoveControlType
    {
        public const int MoveToSwipeDirType = 1;
        public const int MoveToTapGridType = 2;
    }

    /// <summary>
    /// Two alternative rotate schemes, 1 and 2; as with the move types, 0 matches neither.
    /// </summary>
    public static class IngameRotateControlType
    {
        public const int SwipeRotateType = 1;
        public const int TapRotateType = 2;
    }

    /// <summary>
    /// Effect ids are sparse (1, 2, 3, 7, 8, 9, 15, ... 99), so they work as lookup keys rather
    /// than array indices, and a new effect needs a value not already used below.
    /// </summary>
    public static class EffectId
    {
        public const int Slash = 1;

        public const int Hit = 2;

        public const int EmotionEx = 3;

        public const int Cutin = 7;

        public const int Rescue = 8;

        public const int TreasureOpen = 9;

        public const int Lvup = 15;

        public const int Obstacle = 16;

        public const int ObstacleShow = 17;

        public const int Treasure = 18;

        public const int Grave = 19;

        public const int EmotionAngry = 20;

        public const int Miss = 21;

        public const int PoisonDamage = 26;

        public const int Heal = 29;

        public const int Smoke = 31;

        public const int SkillStockUp = 32;

        public const int Buff = 47;

        public const int Debuff = 48;

        /// <summary>
        /// 岩ユニットアタック。
        /// </summary>
        public const int ObstacleRock = 50;

        /// <summary>
        /// 足跡出現。
        /// </summary>
        public const int BulletFootmark = 51;

        /// <summary>
        /// コイン散布 流れる
        /// </summary>
        public const int Coin01 = 52;

        /// <summary>
        /// コイン散布 放射状
        /// </summary>
        public const int Coin02 = 53;

        /// <summary>
        /// コイン散布 丸めて消える
        /// </summary>
        public const int Coin03 = 54;

        /// <summary>
        /// EXP散布 流れる
        /// </summary>
        public const int Exp01 = 55;

        /// <summary>
        /// EXP散布 丸めて消える
        /// </summary>
        public const int Exp02 = 56;

        /// <summary>
        /// EXP散布 放射状
        /// </summary>
        public const int Exp03 = 57;

        /// <summary>
        /// 壁破壊
        /// </summary>
        public const int DestroyObstacle = 58;

        /// <summary>
        /// ユニット変化
        /// </summary>
        public const int UnitExchange = 69;

        /// <summary>
        /// 危険表示用
        /// ユニット足元
        /// </summary>
        public const int Warning = 70;

        /// <summary>
        /// ボス出現演出
        /// </summary>
        public const int BossAppear = 71;

        /// <summary>
        /// コアに吸い込まれる演出
        /// </summary>
        public const int UnitExchangeSoul = 72;

        /// <summary>
        /// メッセージアドベンチャー用
        /// ワープのように移動させる
        /// </summary>
        public const int BpBall = 73;

        /// <summary>
        /// アクション魔法 毒
        /// </summary>
        public const int EffectPoison = 74;

        /// <summary>
        /// アクション魔法 麻痺
        /// </summary>
        public const int EffectPalsy = 75;

        /// <summary>
        /// アクション魔法 盲目
        /// </summary>
        public const int EffectBlind = 76;

        /// <summary>
        /// アクション魔法 Sアクション封印
        /// </summary>
        public const int EffectBanSAct = 77;

        public const int SkillEffectStart = 79;

        public const int appear_main = 91;

        public const int appear_sub = 92;

        public const int exit_main = 93;

        public const int exit_sub = 94;

        public const int EnemySpawn = 95;

        public const int ChangeElem = 99;
    }

    /// <summary>
    /// Speeds are numbered 1 to 3, following the order of their names from slow to fast; 0 is not a
    /// speed.
    /// </summary>
    public static class IngamePlaySpeedType
    {
        public const int SlowSpeed = 1;

        public const int NormalSpeed = 2;

        public const int FastSpeed = 3;
    }

    /// <summary>
    /// Values are not in declaration order: MapReincarnate is 6 while SystemItem is 5, and nothing
    /// here is 4, so refer to item types by name, not by position.
    /// </summary>
    public static class ItemType
    {
        public const int Evolve = 0;

        public const int Point = 1;

        public const int Instant = 2;

        public const int MapSupport = 3;

        public const int MapReincarnate = 6;

        public const int SystemItem = 5;
    }

    /// <summary>
    /// Ids run 0 to 4 with no gap, so 0 is a real id here and an unset int already equals
    /// EeafSdk_Csid.
    /// </summary>
    public static class EeafSdkId
    {
        public const int EeafSdk_Csid = 0;

        public const int EeafSdk_Cp_Purchase = 1;

        public const int EeafSdk_Cp_Quest1 = 2;

        public const int EeafSdk_Cp_Quest2 = 3;

        public const int EeafSdk_Cp_Quest3 = 4;
    }

    /// <summary>
    /// Tags are strings, so matching depends on their exact text, and most values equal their field
    /// names.
    /// </summary>
    public static class AssetBundleTag
    {
        public const string Common = "Common";

        public const string Menu = "Menu";

        public const string UnitDetail = "UnitDetail";

        public const string Gacha = "Gacha";

        public const string Bgm = "Bgm";

        public const string Se = "Se";

        /// <summary>
        /// The value is "Floor", not the field name, so code matching tags sees "Floor" and
        /// renaming the field leaves the tag unchanged.
        /// </summary>
        public const string IngameFloor = "Floor";

        public const string IngameTileMap = "IngameTileMap";

        public const string UnitThumbnail = "UnitThumbnail";

        public const string Home = "Home";

        public const string Cutin = "Cutin";
    }

    /// <summary>
    /// Talk types start at 0, so an unset int already reads as Proposal.
    /// </summary>
    public static class ItemTraderTalkType
    {
        public const int Proposal = 0;

        public const int Favor = 1;

        public const int Trade = 2;

        public const int Present = 3;
    }

    /// <summary>
    /// Function ids run 1 to 4; 0 matches none of them.
    /// </summary>
    public static class MapItemFunctionId
    {
        public const int mapItem_Rankup = 1;

        public const int mapItem_Expup = 2;

        public const int mapItem_MaxLvup = 3;

        public const int mapItem_CostDown = 4;
    }

    /// <summary>
    /// Bonus types run 1 to 3; 0 matches none of them.
    /// </summary>
    public static class LoginBonusType
    {
        public const int LoginBonusNormal = 1;
        public const int LoginBonusTotal = 2;
        public const int LoginBonusWelcome = 3;
    }

    /// <summary>
    /// 通信エラー発生後の処理
    /// </summary>
    public enum ExceptionAfterAction
    {
        /// <summary>
        /// なにもしない（エラーダイアログの処理の後、元の画面に戻します）
        /// </summary>
        None,

        /// <summary>
        /// タイトルに戻る
        /// </summary>
        Title,

        /// <summary>
        /// ホームへ戻る
        /// </summary>
        Home,

        /// <summary>
        /// 画面上のバックをした時の処理
        /// </summary>
        Back,
    }
}
