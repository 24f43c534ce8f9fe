/*
 * Gathers the game's fixed identifiers into static classes of const fields. The string groups hold
 * on-screen menu labels and sprite or sprite-collection names, and the number groups hold sound,
 * piece, ranking and state IDs. There are no methods and no mutable state, so there is no call
 * order to keep, and none of the classes can be instantiated. Every value is a compile-time
 * constant, so it is copied into each caller when that caller is compiled and can serve as a
 * switch case label; another assembly keeps the old value until it is rebuilt. The emblem states
 * are bytes 1 to 3 and the action-mission states are ints 1 to 5, so a zero-initialized field
 * matches none of them.
 */
namespace Defs
{
    // ==============================================================
    // ゲーム内で扱うIDや名前を、定数で一元管理するためのファイルです。
    // シート名や文字列を直接プログラムに書くと「1文字でも変えたときに動かなくなる」ため、
    // ここで定数化して、1つだけ修正すればプログラム全体に反映されるようにしています。
    // ==============================================================

    // ==============================================================
    // 1. メニューの項目名 (MenuItemName)
    // メニュー・バルーンに表示する項目名の定義
    // ==============================================================
    public static class MenuItemName
    {
        // --- ユニット関連 ---
        public const string UNIT_ROOT_DECK = "編成";
        /// <summary>
        /// Each value here is the visible label text itself, so editing a value changes the label
        /// everywhere the constant is referenced, and the name stays the same for callers.
        /// </summary>
        public const string UNIT_ROOT_COMPOUND = "強化";
        public const string UNIT_ROOT_FUSION = "融合";
        public const string UNIT_ROOT_EVOLVE = "進化";
        /// <summary>
        /// The ampersand is plain label text and needs no escaping inside a C# string literal.
        /// </summary>
        public const string UNIT_ROOT_BOX = "ユニットBOX&ストック";
        public const string UNIT_ROOT_SELL = "売却";
        public const string UNIT_ROOT_LIBRARY = "図鑑";
        public const string UNIT_ROOT_ACCESSORY = "アクセサリー";

        // --- フレンド関連 ---
        public const string FRIEND_ROOT_LIST = "フレンド一覧";
        /// <summary>
        /// Constant names carry a group prefix (UNIT_ROOT, FRIEND_ROOT, ETC_ROOT, SHOP_ROOT,
        /// SYSTEM_ROOT, SUB_ETC_ROOT, MAP_ROOT), and the values carry only the text shown to the
        /// player.
        /// </summary>
        public const string FRIEND_ROOT_SEARCH = "フレンド検索";
        public const string FRIEND_ROOT_CONSENT = "フレンド承認";
        public const string FRIEND_ROOT_RESCUE = "救助要請一覧";
        public const string FRIEND_ROOT_RESCUE_LOG = "救助確認";

        // --- その他（インゲーム外メニュー） ---
        public const string ETC_ROOT_SHOP_VIEW = "ショップ";
        public const string ETC_ROOT_HELP = "ヘルプ";
        public const string ETC_ROOT_CAPTURE = "攻略情報";

        public const string ETC_ROOT_USER_ITEM = "アイテム一覧";

        public const string ETC_ROOT_EVENT_INFO = "イベント";
        /// <summary>
        /// This value is the same string as MAP_ROOT_RANKING. Code that tells menu entries apart
        /// only by their label text would match both, so it needs another way to tell them apart.
        /// </summary>
        public const string ETC_ROOT_EVENT_RANKING = "ランキング";
        public const string ETC_ROOT_EMBLEM = "称号";
        public const string ETC_ROOT_MISSION = "チャレンジ";
        public const string ETC_ROOT_STORY = "シナリオモード";
        public const string ETC_ROOT_SYSTEM_VIEW = "システム";
        public const string ETC_ROOT_ETC_VIEW = "その他";
        public const string ETC_ROOT_CODE = "シリアルコード入力";
        public const string ETC_ROOT_REVIEW = "レビューを書く";
        public const string ETC_ROOT_INVITE = "招待";
        public const string ETC_ROOT_TO_TITLE = "タイトルへ戻る";

        // --- ショップ ---
        public const string SHOP_ROOT_CRYSTAL = "クリスタル購入";
        /// <summary>
        /// The shop group has three labels, and each is distinct from every other label in this
        /// class.
        /// </summary>
        public const string SHOP_ROOT_STAMINA = "スタミナ回復";
        public const string SHOP_ROOT_EXPAND_BOX = "ユニット枠拡張";

        // --- システム ---
        public const string SYSTEM_ROOT_OPTION = "オプション";
        public const string SYSTEM_ROOT_NAME_CHANGE = "名前の変更";
        public const string SYSTEM_ROOT_ID_CHECK = "ID確認";
        public const string SYSTEM_ROOT_ACTION_LOG = "ユーザーアクションログ";
        public const string SYSTEM_ROOT_INHERIT = "データ引き継ぎ";
        public const string SYSTEM_ROOT_DATA_DELETE = "データ削除";

        // --- その他サブメニュー ---
        public const string SUB_ETC_ROOT_TERMS = "利用規約";
        /// <summary>
        /// These four sub-menu labels live apart from the ETC_ROOT group, and their prefix
        /// SUB_ETC_ROOT keeps the names from clashing.
        /// </summary>
        public const string SUB_ETC_ROOT_PRIVACY = "プライバシーポリシー";
        public const string SUB_ETC_ROOT_BUSINESS = "特定商取引に基づく表記";
        public const string SUB_ETC_ROOT_CREDIT = "クレジット";

        // --- マップ ---
        public const string MAP_ROOT_CREATE_MAP = "迷宮の地図を生成";
        public const string MAP_ROOT_PLAY_MINE = "自分の地図を遊ぶ";
        public const string MAP_ROOT_PLAY_FRIEND = "フレンドの地図を遊ぶ";
        public const string MAP_ROOT_RANKING = "ランキング";
    }

    // ==============================================================
    // 2. 繰り返し設定 (MissionRepeatType)
    // ミッションなどがどの周期で内容を更新するかを管理します。
    // ==============================================================
    public static class MissionRepeatType
    {
        /// <summary>
        /// These are plain ints rather than an enum, so any int compiles where a repeat type is
        /// expected; only 0, 1 and 2 have names. Because None is 0, an int field left at its
        /// default reads as no repetition.
        /// </summary>
        public const int None = 0; // 繰り返し無し
        public const int Day = 1;  // 1日刻みで繰り返し
        /// <summary>
        /// Hour has the larger value (2) although it is the shorter cycle. The numbers are not
        /// ordered by period length, so code must not compare them with less-than or greater-than
        /// to rank cycles.
        /// </summary>
        public const int Hour = 2; // 1時間刻みで繰り返し
    }

    // ==============================================================
    // 3. ゲーム内のイベント音 (SoundId)
    // BGM、SE（効果音）、ジングル（1回だけ流す音）のIDを対応付けます。
    // ==============================================================
    public static class SoundId
    {
        // ---------------- BGM ----------------
        public const int BGM1 = 1002;
        /// <summary>
        /// Every ID in this class falls into a category by its thousands digit. Background tracks
        /// are 1002 to 1015, jingles are 2001 to 2002 and effects are 3007 to 3133.
        /// </summary>
        public const int BGM3 = 1006;
        public const int BGM4 = 1008;
        public const int BGM5 = 1010;
        /// <summary>
        /// BGM1 to BGM5 use even numbers from 1002 to 1010. The area themes then run consecutively
        /// from 1011 to 1015.
        /// </summary>
        public const int BGM_VOLCANO = 1011;
        public const int BGM_ICE = 1012;
        public const int BGM_RUIN = 1013;
        public const int BGM_FOREST = 1014;
        public const int BGM_PYRAMID = 1015;

        // ---------------- JGL (ジングル) ----------------
        public const int JGL1 = 2001;
        /// <summary>
        /// The two jingles take consecutive IDs.
        /// </summary>
        public const int JGL2 = 2002;

        // ---------------- SE (効果音) ----------------
        public const int SE_SYS_UP_GAUGE = 3007; // GAUGE_UP
        public const int SE_FOOTSTEP_WALK = 3008; // FOOTSTEP_WALK
        public const int SE_COUNT_TURN = 3010; // COUNT_TURN
        public const int SE_ALERT = 3012; // ALERT
        public const int SE_OPEN_TREASURE = 3013; // OPEN_TREASURE
        public const int SE_GET_TREASURE = 3014; // GET_TREASURE
        public const int SE_DROP_ITEM = 3015; // DROP_ITEM
        public const int SE_GET_ITEM = 3016; // GET_ITEM
        public const int SE_OPEN_TRAP = 3017; // OPEN_TRAP
        public const int SE_APPEAR_ROCK = 3018; // APPEAR_ROCK
        public const int SE_DESTROY_ROCK = 3019; // DESTROY_ROCK
        public const int SE_FOOTSTEP_STAIRS = 3020; // FOOTSTEP_STAIRS
        public const int SE_APPEAR_ENEMY = 3021; // APPEAR_ENEMY
        public const int SE_DEATH_ENEMY = 3022; // DEATH_ENEMY
        public const int SE_APPEAR_BOSS = 3023; // APPEAR_BOSS
        public const int SE_DEATH_BOSS = 3024; // DEATH_BOSS
        public const int SE_RESCUE_FRIEND = 3025; // RESCUE_FRIEND
        public const int SE_ATTACK_LIGHTSWING = 3029; // ATTACK_LIGHTSWING
        public const int SE_ATTACK_HEAVYSWING = 3030; // ATTACK_HEAVYSWING
        public const int SE_ATTACK_SWORD = 3031; // ATTACK_SWORD
        public const int SE_ATTACK_MAGIC = 3033; // ATTACK_MAGIC
        public const int SE_ATTACK_GUN = 3034; // ATTACK_GUN
        public const int SE_ATTACK_BREATH = 3038; // ATTACK_BREATH
        public const int SE_DAMAGE_SLACH = 3040; // DAMAGE_SLACH
        public const int SE_DAMAGE_BLOW = 3041; // DAMAGE_BLOW
        public const int SE_DAMAGE_BREATH = 3042; // DAMAGE_BREATH
        public const int SE_DAMAGE_MAGIC = 3043; // DAMAGE_MAGIC
        public const int SE_DAMAGE_THROWING = 3044; // DAMAGE_THROWING
        public const int SE_DAMAGE_BOMB = 3045; // DAMAGE_BOMB
        public const int SE_DAMAGE_POISON = 3046; // DAMAGE_POISON
        public const int SE_ACTION_HEAL = 3047; // ACTION_HEAL
        public const int SE_ACTION_BUFF = 3048; // ACTION_BUFF
        public const int SE_ACTION_DEBUFF = 3049; // ACTION_DEBUFF
        public const int SE_ACTION_DEATH = 3052; // ACTION_DEATH
        public const int SE_ACTION_REVIVAL = 3053; // ACTION_REVIVAL
        public const int SE_ACTION_WARP = 3055; // ACTION_WARP
        public const int SE_OK_SKILL = 3056; // OK_SKILL
        public const int SE_CUTIN_SKILL = 3057; // CUTIN_SKILL
        /// <summary>
        /// The effect IDs rise down the list but skip numbers. For example, nothing between
        /// CUTIN_SKILL (3057) and START_SKILL (3062) has a name in this class.
        /// </summary>
        public const int SE_START_SKILL = 3062; // START_SKILL
        public const int SE_REINFORCE_A = 3082; // REINFORCE_A
        public const int SE_REINFORCE_B = 3083; // REINFORCE_B
        public const int SE_SUCCESS = 3084; // SUCCESS
        public const int SE_ULTRASUCCESS = 3085; // ULTRASUCCESS
        public const int SE_UNIT_LEVELUP = 3086; // UNIT_LEVELUP
        /// <summary>
        /// Lettered series take consecutive numbers in letter order. FUSION_A to FUSION_D are 3087
        /// to 3090, and the EVOLUTION series continues right after at 3092.
        /// </summary>
        public const int SE_FUSION_A = 3087; // FUSION_A
        public const int SE_FUSION_B = 3088; // FUSION_B
        public const int SE_FUSION_C = 3089; // FUSION_C
        public const int SE_FUSION_D = 3090; // FUSION_D
        public const int SE_COUNT_NUMBER = 3091; // COUNT_NUMBER
        public const int SE_EVOLUTION_A = 3092; // EVOLUTION_A
        public const int SE_EVOLUTION_B = 3093; // EVOLUTION_B
        public const int SE_EVOLUTION_C = 3094; // EVOLUTION_C
        public const int SE_EVOLUTION_D = 3095; // EVOLUTION_D
        /// <summary>
        /// The eight GACHA effects run A to H as 3096 to 3103, with no gaps.
        /// </summary>
        public const int SE_GACHA_A = 3096; // GACHA_A
        public const int SE_GACHA_B = 3097; // GACHA_B
        public const int SE_GACHA_C = 3098; // GACHA_C
        public const int SE_GACHA_D = 3099; // GACHA_D
        public const int SE_GACHA_E = 3100; // GACHA_E
        public const int SE_GACHA_F = 3101; // GACHA_F
        public const int SE_GACHA_G = 3102; // GACHA_G
        public const int SE_GACHA_H = 3103; // GACHA_H
        public const int SE_APPEARANCE_A = 3104; // APPEARANCE_A
        public const int SE_APPEARANCE_B = 3105; // APPEARANCE_B
        public const int SE_START_QUEST = 3106; // START_QUEST
        public const int SE_GO_UNDERGROUND = 3107; // GO_UNDERGROUND
        public const int SE_ACTION_AVOID = 3108; // ACTION_AVOID
        public const int SE_LANDING_BOSS = 3109; // LANDING_BOSS
        public const int SE_CLEAR_QUEST = 3110; // CLEAR_QUEST
        public const int SE_EXIT_A = 3111; // EXIT_A
        public const int SE_FAILURE_QUEST = 3112; // FAILURE_QUEST
        public const int SE_ACHIEVE = 3113; // ACHIEVE
        public const int SE_PLAYER_LEVELUP = 3114; // PLAYER_LEVELUP
        public const int SE_MAP_PARTICLE = 3115; // MAP_PARTICLE
        public const int SE_MAP_BONUS = 3116; // MAP_BONUS
        public const int SE_FONT_STAMP = 3117; // FONT_STAMP
        public const int SE_MAP_GENERATION = 3118; // MAP_GENERATION
        public const int SE_SHINE = 3119; // SHINE
        public const int SE_UNIT_CHANGE = 3120; // UNIT_CHANGE
        /// <summary>
        /// UNIT_LEVELUP2 is not next to UNIT_LEVELUP. Their values, 3121 and 3086, are 35 apart.
        /// </summary>
        public const int SE_UNIT_LEVELUP2 = 3121; // UNIT_LEVELUP2
        public const int SE_OVER_KILL = 3122; // OVER_KILL
        public const int SE_CHAIN = 3123; // CHAIN
        public const int SE_HIGH_SCORE = 3124; // HIGH_SCORE
        public const int SE_DRUMROLL_A = 3125; // DRUMROLL_A
        public const int SE_DRUMROLL_B = 3126; // DRUMROLL_B
        public const int SE_TURN_OVER = 3127; // TURN_OVER
        public const int SE_COMBO = 3128; // COMBO
        public const int SE_ACTION_CHANGE_RANGE = 3129; // ACTION_CHANGE_RANGE
        public const int SE_ACTMISSION_COMPLETE = 3130; // ACTMISSION_COMPLETE
        /// <summary>
        /// The three COUNT_DOWN effects are consecutive, 3131 to 3133, and 3133 is the highest
        /// effect ID in the class.
        /// </summary>
        public const int SE_STEP_COUNT_DOWN = 3131; // STEP_COUNT_DOWN
        public const int SE_ALERT_COUNT_DOWN = 3132; // ALERT_COUNT_DOWN
        public const int SE_COMPLETE_COUNT_DOWN = 3133; // COMPLETE_COUNT_DOWN
        public const int SE_COUNTER_ATTACK = 3056; // ACTION_COUNTER_ATTACK
    }

    // ==============================================================
    // 4. スプライトコレクション名一覧 (SpriteCollectionName)
    // ==============================================================
    public static class SpriteCollectionName
    {
        /// <summary>
        /// All four collection names share the suffix "_SpriteCollection" and differ only in their
        /// prefix.
        /// </summary>
        public const string COMMON = "common_SpriteCollection";
        public const string INGAME = "ingame_SpriteCollection";
        public const string ITEM = "item_SpriteCollection";
        public const string UNIT_THUMBNAIL = "unit_thumbnail_SpriteCollection";
    }

    // ==============================================================
    // 5. スプライト名一覧 (SpriteName)
    // 本ファイルで使用されているスプライト（画像）の名前を整理しました。
    // ==============================================================
    public static class SpriteName
    {
        /// <summary>
        /// Most sprite values are the constant name in lowercase; for example, PIECE_GRAVE is
        /// "piece_grave". The exceptions are the SP_RANK_, EMBLEM_VIEW_ and QUEST_RESULT_ICON_
        /// names, whose values use other words.
        /// </summary>
        public const string ITEM_0010 = "item_0010";
        public const string PIECE_INVINCIBLE_ROCK = "piece_invincible_rock";
        public const string PIECE_GRAVE = "piece_grave";
        /// <summary>
        /// The treasure sprites run 01 to 05 and the soul sprites run 01 to 03, all with two-digit
        /// suffixes.
        /// </summary>
        public const string PIECE_TREASURE_01 = "piece_treasure_01";
        public const string PIECE_TREASURE_02 = "piece_treasure_02";
        public const string PIECE_TREASURE_03 = "piece_treasure_03";
        public const string PIECE_TREASURE_04 = "piece_treasure_04";
        public const string PIECE_TREASURE_05 = "piece_treasure_05";
        public const string PIECE_SOUL_01 = "piece_soul_01";
        public const string PIECE_SOUL_02 = "piece_soul_02";
        public const string PIECE_SOUL_03 = "piece_soul_03";

        /// <summary>
        /// Only the infiltrate icons numbered 02, 03, 05 to 08, 013 and 017 are named here.
        /// </summary>
        public const string INFILTRATE_ICON_02 = "infiltrate_icon_02";
        public const string INFILTRATE_ICON_03 = "infiltrate_icon_03";
        public const string INFILTRATE_ICON_05 = "infiltrate_icon_05";
        public const string INFILTRATE_ICON_06 = "infiltrate_icon_06";
        public const string INFILTRATE_ICON_07 = "infiltrate_icon_07";
        public const string INFILTRATE_ICON_08 = "infiltrate_icon_08";
        /// <summary>
        /// This suffix has three digits. A name built by formatting 13 with two digits gives
        /// "infiltrate_icon_13", which does not equal this value.
        /// </summary>
        public const string INFILTRATE_ICON_013 = "infiltrate_icon_013";
        public const string INFILTRATE_ICON_017 = "infiltrate_icon_017";

        // テクニカルクエストのランキング表示用
        public const string SP_RANK_NUMBER_01 = "tech_quest_number_01";
        /// <summary>
        /// The rank numbers and rank icons each come as 01 to 03 with matching suffixes, but the
        /// constant names say SP_RANK while the values say tech_quest.
        /// </summary>
        public const string SP_RANK_NUMBER_02 = "tech_quest_number_02";
        public const string SP_RANK_NUMBER_03 = "tech_quest_number_03";

        public const string SP_RANK_ICON_01 = "tech_quest_icon_01";
        public const string SP_RANK_ICON_02 = "tech_quest_icon_02";
        public const string SP_RANK_ICON_03 = "tech_quest_icon_03";

        public const string MAP_TITLE_05 = "map_title_05";

        // 称号用
        public const string EMBLEM_VIEW_SUB_TITLE = "menu_sub_title_emblem_01";

        // アクションミッション用
        public const string MENU_SUB_TITLE_ACTMISSION_01 = "menu_sub_title_actmission_01";

        public const string MENU_SUB_TITLE_ETC_01 = "menu_sub_title_etc_01";

        public const string MENU_SUB_TITLE_ETC_02 = "menu_sub_title_etc_02";

        /// <summary>
        /// The three result icons are consecutive, 28 to 30.
        /// </summary>
        public const string QUEST_RESULT_ICON_28 = "result_icon_28";
        public const string QUEST_RESULT_ICON_29 = "result_icon_29";
        public const string QUEST_RESULT_ICON_30 = "result_icon_30";

        // 称号屋とアクションミッション屋に利用
        public const string EMBLEM_VIEW_SORT_BUTTON_01 = "menu_emblem_font_01";
        /// <summary>
        /// The sort and lock buttons share one menu_emblem_font_ series, 01 to 04. Only the
        /// constant name tells a sort button from a lock button.
        /// </summary>
        public const string EMBLEM_VIEW_SORT_BUTTON_02 = "menu_emblem_font_02";
        public const string EMBLEM_VIEW_LOCK_BUTTON_01 = "menu_emblem_font_03";
        public const string EMBLEM_VIEW_LOCK_BUTTON_02 = "menu_emblem_font_04";
        public const string EMBLEM_VIEW_LOCK_ICON_01 = "menu_emblem_icon_padlock_01";  //ロック
        public const string EMBLEM_VIEW_LOCK_ICON_02 = "menu_emblem_icon_padlock_02";  //アンロック
        public const string ACTMISSION_FILTER_BTN_01 = "actmission_filter_btn_01";  //オフ
        public const string ACTMISSION_FILTER_BTN_02 = "actmission_filter_btn_02";  //オン

    }

    // ==============================================================
    // 6. プレイヤーの獲得称号ステータス (PlayerEmblemStateId)
    // プレイヤーの該当称号が現在何の状態か、ステータスIDです。
    // ==============================================================
    public static class PlayerEmblemStateId
    {
        // 取得（1）
        public const byte Acquisition = 1;
        // ホーム受取（2）
        public const byte HomeReceved = 2;
        // 一覧受取（3）
        public const byte AlreadyRead = 3;
    }

    // ==============================================================
    // 7. ランキングID (RankingId)
    // ランキング表の「ランキングID」用の整数です
    // ==============================================================
    public static class RankingId
    {
        /** 迷宮プレイ数ランキングランキングID(7日間集計) */
        public const int MAP_PLAY_COUNT_WEEK = 1;

        /** 迷宮プレイ数ランキングランキングID(累計) */
        public const int MAP_PLAY_COUNT_TOTAL = 2;

        /** 迷宮スコアランキングランキングID(累計) */
        public const int MAP_SCORE_TOTAL = 200;

        /** 迷宮スコアランキングランキングID(7日間集計) */
        public const int MAP_SCORE_WEEK = 202;

        /** テクニカルクエストスコアランキングランキングID(当日集計) */
        public const int TECHQUEST_SCORE_DAY = 301;

        /** テクニカルクエストスコアランキングランキングID(7日間集計) */
        public const int TECHQUEST_SCORE_WEEK = 302;

        /** テクニカルクエスト到達フロアランキングランキングID(当日集計) */
        public const int TECHQUEST_FLOOR_DAY = 401;

        /** テクニカルクエスト到達フロアランキングランキングID(7日間集計) */
        public const int TECHQUEST_FLOOR_WEEK = 402;
    }

    // ==============================================================
    // 8. ランキングのデータタイプ (RankingDataType)
    // ==============================================================
    public static class RankingDataType
    {
        /** 迷宮プレイ数ランキング */
        public const int MAP_PLAY_COUNT = 1;

        /** 迷宮スコアランキング */
        public const int MAP_SCORE = 2;

        /** テクニカルクエストスコアランキング */
        public const int TECHQUEST_SCORE = 3;

        /** テクニカルクエスト到達フロアランキング */
        public const int TECHQUEST_FLOOR = 4;

        /** イベントプレイヤーアイテム蔵数ランキング */
        public const int EVENT_PLAYER_ITEM_COUNT = 5;

        /** イベントアイテム総蔵数ランキング */
        public const int EVENT_TOTAL_ITEM_COUNT = 6;
    }

    // ==============================================================
    // 9. 駒ID (PieceId)
    // マップ上の駒（ユニットやギミック）のIDです。
    // ==============================================================
    public static class PieceId
    {
        // --- ユニット駒ID ---
        public const int Unit_10102 = 10102;
        /// <summary>
        /// The unit pieces are listed in three runs that each step by 3: 10102 to 10114, then 10103
        /// to 10115, then 10104 to 10116. Together the runs cover every number from 10102 to 10116
        /// exactly once, fifteen IDs in all.
        /// </summary>
        public const int Unit_10105 = 10105;
        public const int Unit_10108 = 10108;
        public const int Unit_10111 = 10111;
        public const int Unit_10114 = 10114;

        public const int Unit_10103 = 10103;
        public const int Unit_10106 = 10106;
        public const int Unit_10109 = 10109;
        public const int Unit_10112 = 10112;
        public const int Unit_10115 = 10115;

        public const int Unit_10104 = 10104;
        public const int Unit_10107 = 10107;
        public const int Unit_10110 = 10110;
        public const int Unit_10113 = 10113;
        public const int Unit_10116 = 10116;

        // --- ギミック系の駒ID ---
        public const int Trap_1001 = 1001;
        /// <summary>
        /// Like SoundId, these are plain ints, so the compiler accepts Trap_1002 where a sound ID
        /// is expected. Its value also equals BGM1 (1002).
        /// </summary>
        public const int Trap_1002 = 1002;
        public const int Trap_1003 = 1003;
        /// <summary>
        /// Each piece kind has its own number range here: traps are 1001 to 1003, units are 10102
        /// to 10116 and rocks are 60001 to 60002.
        /// </summary>
        public const int Rock_60001 = 60001;
        public const int Rock_60002 = 60002;
    }

    // ==============================================================
    // 10. アクションミッション状態ID (PlayerActmissionStateId)
    // アクションミッションの状態IDです。
    // ==============================================================
    public static class PlayerActmissionStateId
    {
        // アクティブ
        public const int ACTIVE = 1;
        // HOME受け取り
        public const int HOME_READED = 2;
        // 一覧受け取り
        public const int LIST_READED = 3;
        // 達成
        public const int COMPLETE = 4;
        // 報酬受け取り済み
        public const int REWARD_RECEIVED = 5;
    }
}
