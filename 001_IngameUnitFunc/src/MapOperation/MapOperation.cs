/*
 * Request and response shapes for the map features: creating a map, hiring from friends, copying a
 * map, starting a map run and fetching a stored map. Result types extend WWWModel, so each carries
 * the common response header. The nested map layout goes sector, then floors, then rooms and enemy
 * lists. The classes hold data only and have no behaviour.
 */
using UnityEngine;
using QuestIngameConcepts;

namespace MapOperation
{
    // マップ作成系（CreateMap系）
    public class MapCreateRequest
    {
        public long mid;     // マップ番号
        public int[] items;  // 購入予定のアイテム
        /// <summary>
        /// A byte rather than a bool, so the flag goes over the wire as a number.
        /// </summary>
        public byte isCoin;  // コインで払うか
    }

    public class MapCreateResultModel
    {
        public PlayerMapModel create;  // 作成したマップ
        public int[] ranks;              // 作成者の認定ランク
        public int[] growths;            // 交易アイテムごとの成長判定
    }
    
    /// <summary>
    /// Outer result: the created map plus the gem and coin amounts the server reports for the
    /// creation.
    /// </summary>
    public class MapCreateResult : WWWModel
    {
        public MapCreateResultModel result;
        public int gem;  // 消費ジェム
        public int coin; // 消費コイン
    }

    // マップ雇用関係
    
    public class MapFriendModel : FriendOperation.FriendModel
    {
        public int countRemain; // 本日残り雇用可能回数
    }

    public class MapFriendListResult : WWWModel
    {
        public MapFriendModel[] friends; // フレンド一覧（表示順）
    }
    
    /// <summary>
    /// Recommended maps also carry the remaining hire count, so one response covers both the list
    /// and the daily limit.
    /// </summary>
    public class MapFriendMapResult : WWWModel
    {
        public PlayerMapModel[] maps; // おすすめマップ一覧
        public int countRemain;         // 本日残り雇用可能回数
    }
    
    public class MapCopyResult : WWWModel
    {
        public PlayerMapModel result;  // コピーしたマップ
    }

    /// <summary>
    /// One enemy entry; the room, floor and concept enemy lists all reuse this shape.
    /// </summary>
    public class MapEnemyModel
    {
        public int uid; // 種族ID
        public int[] ds; // ドロップ
        public int pop; // 出現確率[%]
        public int fc; // 出現条件：フロアコンセプト
        public int lb; // 敵対象：ロイヤリティボーナスが設定されたアイテムを落とそう
    }

    public class MapTreasureModel
    {
        public int iid;  // 該当ユーザの持つアイテムID
        public int c; // 配置数
    }
    
    public class MapTrapModel
    {
        public int tid; // ユーザの持つトラップID
        public int w; // 配置数
    }

    public class MapRoomModel
    {
        public int cid;         // ユーザの持つ部屋ID
        public MapEnemyModel[] es; // 敵
    }

    /// <summary>
    /// One floor: it holds its rooms, enemy lists, treasures and boss-floor parts along with two
    /// seed values.
    /// </summary>
    public class MapFloorModel
    {
        public int f; // 深さ
        public int lv;     // level
        // マップの成長による値の差。getUnitLv等で再計算可能
        public MapRoomModel[] rs; // 部屋
        public MapEnemyModel[] es; // 出現敵
        public MapEnemyModel[] ces; // コンセプトで出現する敵
        public MapTreasureModel[] its; // お宝

        public BossFloorPartModel[] parts;   // ボスフロア可変パーツ

        public int fseed; // シード
        public int pseed;

        public int floorId;      // フロアID 20150622

        public MapTreasureModel[] specialItems;
    }

    /// <summary>
    /// Sector payload inside MapStartResult, holding the time limit, floors and trap settings.
    /// </summary>
    public class MapSectorModel
    {
        public int lim; // 制限時間（初挑戦用の値を設定）このままだとクエリパラメータの値が適用されるので少しだけ延長する運営設定用値を用意している
        public MapFloorModel[] fs; // フロア用のデータ（ボスの判定は各フロアの性能と指定したお宝、ルートは手番から受け取る）
        public MapTrapModel[] ts; // トラップ数
        public int tc; // 配置総数
        public int tr; // 最低保証配置数
    }
    
    /// <summary>
    /// Returned when a map run starts; it carries the quest state, where the run is, the sector
    /// data and several mode flags.
    /// </summary>
    public class MapStartResult : WWWModel
    {
        public PlayerQuestStateModel playerQuestState;
        public int blockId;          // ブロックID
        public int sectorId;         // セクタ（ステージ）ID
        public MapSectorModel sector; // エリア用のデータ
        public string mapName;    // マップ名
        public int tilesetId;     // タイルセットID
        public bool isRescue;     // レスキュー状態か
        public bool isContinue;   // コンテニュー状態か
        public bool isTechquest;  // appParamTechquestIdの代わり
        public int floorVersion;  // フロアバージョン 20150622
        public string textViewMessage;  // おすすめ遊び方
    }

    // 全てのマップデータをDBから取得する
    public class MapGetResult : WWWModel
    {
        public PlayerMapModel playerMap;
    }
}
