/*
 * Holds the player's client-side state on top of UserBaseModel and keeps derived views in step
 * with it. Set copies every field from a base model and routes units through SetUnits, which
 * diff-updates unitMap so existing PlayerUnitModel instances are reused. Afterwards, AddUnits and
 * RemoveUnits keep units and unitMap aligned. Lookups for missions, theater stories and quest
 * blocks fill in default records when nothing is stored. Several setters only let a value rise:
 * unit stats, quest sector state and story play counts. Story records carry an isNeedUpdate flag
 * that GetTheaterStoriesForUpdate collects and clears.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class UserModel : UserBaseModel
{
    /// <summary>
    /// Quest progress values in rising order, matching the 0, 1 and 2 states that
    /// SetQuestSectorState and GetQuestSectorState work with.
    /// </summary>
    public const int QUESTSTATE_NEW = 0;
    public const int QUESTSTATE_CHALLENGED = 1;
    public const int QUESTSTATE_CLEAR = 2;

    /// <summary>
    /// CountUnreadEmblems returns this count instead of counting when it is positive, and
    /// ReadEmblemAll sets it to zero.
    /// </summary>
    public int unreadEmblemCount;
    public int unreadActmissionCount;

    /// <summary>
    /// Units keyed by unit id and built from units. Only SetUnits, AddUnits and RemoveUnits change
    /// its keys, and UnitMap hands out this same dictionary.
    /// </summary>
    Dictionary<long, PlayerUnitModel> unitMap = new Dictionary<long, PlayerUnitModel>();

    public UserModel()
    {
    }

    public UserModel(UserBaseModel model)
    {
        // Builds unitMap from model.units through Set.
        Set(model);
    }

    public Dictionary<long, PlayerUnitModel> UnitMap
    {
        get { return unitMap; }
    }

    public void Set(UserBaseModel model)
    {
        // Collections such as unitDecks, items, stats and maps are assigned by reference, so this
        // model shares them with the source. Only units is turned into separate PlayerUnitModel
        // entries in unitMap. model.units must not be null, because SetUnits enumerates it.
        id = model.id;
        level = model.level;
        exp = model.exp;
        SetUnits(model.units); // SetUnits内でUnitMapを設定している
        activeDeckId = model.activeDeckId;
        unitDecks = model.unitDecks;
        coin = model.coin;
        gem = model.gem;
        items = model.items;
        stats = model.stats;
        missionMap = model.missionMap;
        theaterStoryMap = model.theaterStoryMap;
        maps = model.maps;
        reviewed = model.reviewed;
        normalSectors = model.normalSectors;
        tutorialId = model.tutorialId;
        tutorialIdWork = model.tutorialIdWork;
        unitBox = model.unitBox;
        inviteCnt = model.inviteCnt;
        questStates = model.questStates;
        achievements = model.achievements;
        techquestStates = model.techquestStates;
        questBlocks = model.questBlocks;
        hasPayment = model.hasPayment;
        stamina = model.stamina;
        staminaUpdateAt = model.staminaUpdateAt;
        emblemId = model.emblemId;
        isLockEmblem = model.isLockEmblem;
        emblems = model.emblems;
        offerWallUrl = model.offerWallUrl;
    }


    /// <summary>
    /// ゲームサーバのデータとローカルのデータを同期させる
    /// </summary>
    /// <param name="clPlStories">マスタデータ(クライアント)</param>
    public void MergeTheaterStory(PlayerTheaterStoryBaseModel[] clPlStories)
    {
        // For each incoming story, GetTheaterStory returns null only for ids with no master entry,
        // which are skipped. Otherwise it creates a flagged default record when none is stored.
        // The local playedCount is raised only when the incoming one is larger: local 3 with
        // incoming 5 becomes 5 and is flagged for sending, while incoming 2 leaves 3.
        for (int i = 0; i < clPlStories.Length; i++)
        {
            // マスタデータ
            PlayerTheaterStoryBaseModel clPlStory = clPlStories[i];

            //最新のplayCountを保持する
            int storyId = clPlStory.storyId;
            PlayerTheaterStoryModel plStory = GetTheaterStory(storyId);

            if (plStory == null)
            {
                continue;
            }

            //プレイ数の比較し最新かどうかを識別する。
            //最新以外はローカルのデータを保存
            if (plStory.playedCount < clPlStory.playedCount)
            {
                plStory.playedCount = clPlStory.playedCount;
                plStory.isNeedUpdate = true;
            }
        }
    }

    // サーバ送信用のデータを返す
    public PlayerTheaterStoryBaseModel[] ExportTheaterStories()
    {
        // Returns every stored story whatever its isNeedUpdate value, and leaves the flags
        // unchanged, unlike GetTheaterStoriesForUpdate.
        return theaterStoryMap.Values.ToArray();
    }

    /// <summary>
    /// セーブデータ改ざん対策用
    /// チュートリアルIDから逆算してクエストサーバに回していない状態のデータに戻す
    /// </summary>
    public void ResetTutorialId()
    {
        // チュートリアルは進行中でしょ
        if (!IsInTutorial) return;

        // Thresholds are checked from the highest down, so each id falls to the first bracket it
        // reaches. For example, 6500 becomes 7000, 6100 becomes 6000, 4500 becomes 4000, 3020
        // becomes 3000, 2111 becomes 2000 and 800 becomes 2, while ids below 500 stay as they are.
        // Afterwards, any id at or below 6000 zeroes gem, while an id reset to 7000 keeps it.
        if (Defs.TutorialStepId.Finish <= tutorialId)
        {
            // 全チュートリアル完了済み
        }
        else if (6140 <= tutorialId)
        {
            // 6150〜7001
            // 真ん中のデッキ編成とクリアまでは進んで、バナー引く所、収穫祭クエを始めた所で止まっている
            tutorialId = 7000;
        }
        else if (6000 <= tutorialId)
        {
            // 6130
            // タップしてガチャを引いてデッキ編成を開く所まで進んでTIPSメッセージが出てる状態
            tutorialId = 6000;
        }
        else if (4000 <= tutorialId)
        {
            // 4010〜5000
            // ユーザヘッダを開いた所から真ん中のデッキ編成中途までは進んでる
            tutorialId = 4000;
        }
        else if (3000 <= tutorialId)
        {
            // 3020〜3050
            // サガと言う男を見つめるまで進んでる
            tutorialId = 3000;
        }
        else if (2000 <= tutorialId)
        {
            // 2010, 2111
            // 勧誘神社に飛んで神社祓デッキ編成とムゲンの塔開始手前まで進んでいる状態、でもデッキ編成の所で止まっている
            tutorialId = 2000;
        }
        else if (500 <= tutorialId)
        {
            // はじめから
            tutorialId = 2;
        }

        // チュートリアル途中の場合は6000以下になったはず
        if (tutorialId <= 6000)
        {
            // 課金ガチャ引いて無い状態でジェム10000は...アウト
            gem = 0;
        }
    }

    /// <summary>
    /// ギャラリーで撮影するまでにレベルが上がるケースのために上書きはここ経由で
    /// レベルアップの演出をさせたいわけじゃないので save はしない
    /// </summary>
    public void SetLevel(int _level)
    {
        // Only level changes, but staminaMax is derived from level, so it and the cap on
        // curStamina follow at once.
        level = _level;
    }

    #region Unit

    void SetUnits(PlayerUnitBaseModel[] _units)
    {
        // units is replaced first. removeTarget starts as a copy of the current map, and each
        // incoming id is struck off it, so whatever is left afterwards belongs to units that are
        // no longer present.
        units = _units;

        Dictionary<long, PlayerUnitModel> removeTarget = new Dictionary<long, PlayerUnitModel>(unitMap);

        // 差分更新にする
        foreach (PlayerUnitBaseModel unitModel in units)
        {
            if (unitMap.ContainsKey(unitModel.id))
            {
                // Existing entries are updated in place, so code holding a PlayerUnitModel from
                // the map keeps seeing current data.
                unitMap[unitModel.id].ImportFromBase(unitModel);
            }
            else
            {
                PlayerUnitModel playerUnitModel = new PlayerUnitModel(unitModel);
                unitMap.Add(playerUnitModel.id, playerUnitModel);
            }

            // Removing an id that is no longer in removeTarget, such as a new unit or a repeated
            // id, does nothing.
            removeTarget.Remove(unitModel.id);
        }

        // 足りない所は削除
        foreach (long key in removeTarget.Keys)
        {
            // Removing from unitMap while enumerating removeTarget works because they are separate
            // dictionaries.
            unitMap.Remove(key);
        }
    }

    public void AddUnits(PlayerUnitBaseModel[] _units)
    {
        // 結合
        PlayerUnitBaseModel[] addedUnits = new PlayerUnitBaseModel[this.units.Length + _units.Length];
        // The new array is the old units followed by _units: 3 existing plus 2 new gives length 5,
        // with the new ones at indexes 3 and 4.
        this.units.CopyTo(addedUnits, 0);
        _units.CopyTo(addedUnits, this.units.Length);
        this.units = addedUnits;

        foreach (PlayerUnitBaseModel unitModel in _units)
        {
            PlayerUnitModel playerUnitModel = new PlayerUnitModel(unitModel);
            // Each id must be new, because Dictionary.Add throws on a key already in unitMap, and
            // by then units has already been extended.
            unitMap.Add(playerUnitModel.id, playerUnitModel);
        }
    }

    public void RemoveUnits(ICollection<long> uids)
    {
        List<PlayerUnitBaseModel> tmp = new List<PlayerUnitBaseModel>();
        foreach (PlayerUnitBaseModel unitModel in units)
        {
            // units is rebuilt without the given ids, keeping the order of the rest. Ids that are
            // not owned are ignored, both here and by unitMap.Remove.
            if (uids.Contains(unitModel.id) == false)
            {
                tmp.Add(unitModel);
            }
        }

        units = tmp.ToArray();

        foreach (long uid in uids)
        {
            unitMap.Remove(uid);
        }
    }

    public void RemoveUnit(long uid)
    {
        RemoveUnits(new long[] { uid });
    }

    public void EmbodyUnits(long[] uids)
    {
        foreach (long uid in uids)
        {
            // Unknown uids are skipped, and units already at isInstock 0 are left alone. Every
            // other listed unit gets isInstock 0.
            if (unitMap.ContainsKey(uid))
            {
                PlayerUnitModel unit = unitMap[uid];
                if (unit.isInstock == 0)
                {
                    continue; // すでに在庫から出ている
                }

                unit.isInstock = 0;
            }
        }
    }

    #endregion


    #region Deck

    public int ActiveDeckId
    {
        get { return activeDeckId; }
    }

    /// <summary>
    /// 念のため 0 - 4 の範囲を指定する
    /// </summary>
    public UnitDeckModel GetDeck(int deckId)
    {
        // Linear search over unitDecks by deckId that returns the first match or null, so
        // ActiveDeck is null when activeDeckId matches no deck.
        foreach (UnitDeckModel deckModel in unitDecks)
        {
            if (deckModel.deckId == deckId)
            {
                return deckModel;
            }
        }

        return null;
    }

    public UnitDeckModel ActiveDeck
    {
        get { return GetDeck(activeDeckId); }
    }

    public UnitDeckModel GetTutorialDeck(int _tutorialId)
    {
        // 通常時
        if (Defs.TutorialStepId.Finish <= _tutorialId) return ActiveDeck;

        // ユニットHIDへの導線完了前はミニキャラだけを編成している(コンパスを取る関係)
        if (4000 <= _tutorialId)
        {
            // アダダが居る
            UnitDeckModel dm = new UnitDeckModel();
            // From step 4000 up to Finish, a fresh deck holds the first two entries of units in
            // slots 0 and 1, so units needs at least two elements here. Below 4000, only slot 0 is
            // filled, from units[0].
            dm.SetUid(0, units[0].id);
            dm.SetUid(1, units[1].id);
            return dm;
        }

        // 2人目以降は規定デッキに入れられないから
        UnitDeckModel dm3 = new UnitDeckModel();
        // 左手だけが確実に埋まる扱い
        dm3.SetUid(0, units[0].id);
        return dm3;
    }

    /// <summary>
    /// デッキ編成の送信用
    /// </summary>
    public long[][] DeckUids
    {
        get
        {
            // Holds one inner array per deck, in unitDecks order, each taken from that deck's
            // Uids, so decks of different sizes give inner arrays of different lengths. This
            // long[][] shape is what DeckSaveAllOperation.Setup takes as decks.
            long[][] DeckUids = new long[unitDecks.Length][];
            for (int i = 0; i < unitDecks.Length; i++)
            {
                UnitDeckModel deckModel = unitDecks[i];
                // ErrCfg_UnitDeck_Entityはlist型。
                // config上"partial?: boolean;"で 'true' 指定があるため、減らした配列で送信する。
                long[] myDeckUids = deckModel.Uids.ToArray();
                DeckUids[i] = myDeckUids;
            }

            return DeckUids;
        }
    }

    public int GetDeckId(long uid)
    {
        return UnitHelper.GetDeckId(unitDecks, uid);
    }

    #endregion

    #region PlayerUnit

    public List<PlayerUnitModel> GetUnitListByDeck(UnitDeckModel deck)
    {
        List<PlayerUnitModel> list = new List<PlayerUnitModel>();

        // Walks the deck slots in order. uid 0 marks an empty slot and is skipped, as are uids for
        // which GetUnitWithAssert returns null, so the list can be shorter than deck.Length.
        for (int i = 0; i < deck.Length; ++i)
        {
            long uid = deck.Uids[i];

            if (uid == 0) continue;

            PlayerUnitModel unitModel = GetUnitWithAssert(uid);
            if (unitModel == null) continue;

            list.Add(unitModel);
        }

        return list;
    }

    public PlayerUnitModel GetUnitWithAssert(long uid)
    {
        return unitMap.GetOrNullWithAssert(uid, string.Empty);
    }

    public PlayerUnitModel GetUnit(long uid)
    {
        return unitMap.getOrNull(uid);
    }

    public List<PlayerUnitModel> GetUnitList()
    {
        // Returns the units not in stock. GetStockUnitList takes the complement, so together they
        // cover unitMap.
        return GetFilteredUnitList((unit) => { return unit.IsInStock == false; });
    }

    public List<PlayerUnitModel> GetStockUnitList()
    {
        return GetFilteredUnitList((unit) => { return unit.IsInStock == true; });
    }

    // 現在持てるユニット数
    [Obsolete("Use unitBox")]
    public int UnitListMax
    {
        get { return unitBox; }
    }

    /// <summary>
    /// フィルターをかけて取得する
    /// </summary>
    /// ループ回数が減るので、GetUnitList や GetStockUnitList で済むときはそっち使う
    public List<PlayerUnitModel> GetFilteredUnitList(Predicate<PlayerUnitModel> filter)
    {
        List<PlayerUnitModel> matchUnits = new List<PlayerUnitModel>();

        // Scans every entry of unitMap once, so the result follows the dictionary's enumeration
        // order, not the order of units.
        foreach (PlayerUnitModel unitModel in unitMap.Values)
        {
            if (filter(unitModel))
            {
                matchUnits.Add(unitModel);
            }
        }

        return matchUnits;
    }

    /// ゲームサーバの進化リストをみて判定
    public List<PlayerUnitModel> GetEvolveUnitList()
    {
        var evo_map = UnitManager.Instance.UnitEvolutionMap;
        // Keeps units that are not in stock and whose unitId is a key of UnitManager's evolution
        // map.
        return GetFilteredUnitList((unit) => { return unit.IsInStock == false && evo_map.ContainsKey(unit.unitId); });
    }

    #endregion


    #region Item

    public int GetXitemCount(int itemId)
    {
        switch (itemId)
        {
            // Item id 1 is read from gem rather than items. Every other id goes through
            // GetItemCount, which returns 0 for a missing item or a null items array.
            case 1:
                return this.gem;

            default:
                return GetItemCount(itemId);
        }
    }

    public int GetItemCount(int itemId)
    {
        if (items == null) return 0;

        foreach (UserItemModel item in items)
        {
            if (item.itemId == itemId)
            {
                return item.count;
            }
        }

        return 0;
    }

    public void SetItemCount(ItemOperation.ItemCount[] itemCounts)
    {
        if (itemCounts == null) return;

        // Ids 1 and 10 overwrite gem and coin directly, and any other id goes to the single-item
        // overload, which updates items. A null array changes nothing.
        itemCounts.Foreach((item) =>
        {
            switch (item.id)
            {
                case 1:
                    gem = item.count;
                    break;
                case 10:
                    coin = item.count;
                    break;

                default:
                    SetItemCount(item.id, item.count);
                    break;
            }
        });
    }

    public void SetItemCount(int itemId, int count)
    {
        // 初めはitemsがnullであるケースにも対応
        if (items == null)
        {
            // With no items yet, the array is created holding just this one item.
            items = new UserItemModel[] { new UserItemModel(itemId, count) };
            return;
        }

        // 所持アイテムの数を上書き
        foreach (UserItemModel item in items)
        {
            // For an item already held, count is overwritten, not added to.
            if (item.itemId == itemId)
            {
                item.count = count;
                return;
            }
        }

        // 所持していないアイテムだった場合

        // 配列長を1つ増やして
        var tmpList = new List<UserItemModel>(items);
        // An item not yet held is appended at the end through a temporary list, growing the array
        // by one.
        tmpList.Add(new UserItemModel(itemId, count));
        items = tmpList.ToArray();
        return;
    }

    public void AddItemCount(int itemId, int count)
    {
        // Reads the current count, 0 if absent, and writes the sum: 4 held plus 3 gives 7. Only
        // items is used, so ids 1 and 10 are not routed to gem or coin here.
        int count_ = GetItemCount(itemId);
        SetItemCount(itemId, count_ + count);
    }

    #endregion

    #region UnitStats

    public Types.UnitStats GetUnitStats(int unitId)
    {
        Types.UnitStats value = Types.UnitStats.None;

        stats.TryGetValue(unitId, out value);

        return value;
    }

    public void SetUnitStats(int unitId, Types.UnitStats unitStats)
    {
        // Stored stats only move upward in enum order: a lower or equal value is ignored, and a
        // unit with no entry is added as given.
        if (stats.ContainsKey(unitId))
        {
            // 値が更新されているときにのみ
            if (stats[unitId] < unitStats)
            {
                stats[unitId] = unitStats;
            }
        }
        else
        {
            stats.Add(unitId, unitStats);
        }
    }

    #endregion

    #region Story

    /// <summary>
    /// 見つからなかったらnullでなくデフォルトのものを返す
    /// </summary>
    public PlayerTheaterStoryModel GetTheaterStory(int storyId)
    {
        // そもそも不正なIdかを判定
        TheaterStoryMasterModel masterModel = MasterManager.Instance.GetTheaterStory(storyId);
        // An id without a master entry gives null, while any known id returns a record.
        // MergeTheaterStory skips ids that give null.
        if (masterModel == null)
        {
            return null;
        }

        PlayerTheaterStoryModel model = theaterStoryMap.getOrNull(storyId);

        if (model == null)
        {
            // When no record exists, a default one stamped with the current JST time is stored and
            // flagged. It is therefore included in the next GetTheaterStoriesForUpdate even if
            // nothing else changes it.
            model = new PlayerTheaterStoryModel();
            model.storyId = storyId;
            model.updatedAt = DateTimeManager.Instance.NowJst;
            model.isNeedUpdate = true;
            theaterStoryMap[model.storyId] = model;
        }

        return model;
    }

    /// <summary>
    /// サーバに送る情報
    /// </summary>
    public IList<PlayerTheaterStoryBaseModel> GetTheaterStoriesForUpdate()
    {
        List<PlayerTheaterStoryBaseModel> keys = new List<PlayerTheaterStoryBaseModel>();

        foreach (var model in theaterStoryMap.Values)
        {
            // Flags are cleared while collecting, so a second call returns only stories flagged
            // after the first.
            if (model.isNeedUpdate)
            {
                //更新フラグをリセット
                model.isNeedUpdate = false;
                keys.Add(model);
            }
        }
        return keys;
    }

    #endregion

    #region Mission

    public PlayerMissionModel GetMission(int missionId)
    {
        PlayerMissionModel model = missionMap.getOrNull(missionId);

        if (model == null)
        {
            // Never returns null. A missing mission gets a record with this player's id and
            // DateTimeHelper.DefaultDateTime as startAt, stored in missionMap so later calls
            // return the same object.
            PlayerMissionModel record = new PlayerMissionModel();
            record.playerId = id;
            record.missionId = missionId;
            record.startAt = DateTimeHelper.DefaultDateTime;

            model = record;
            missionMap[model.missionId] = model;
        }

        return model;
    }

    public IList<PlayerMissionModel> GetMissionsByQuestSectorId(XquestSectorId xsectorId)
    {
        IList<MissionMasterModel> masters = MissionMasterManager.Instance.GetMissionMastersByQuestSectord(xsectorId);
        List<PlayerMissionModel> result = new List<PlayerMissionModel>();
        foreach (MissionMasterModel master in masters)
        {
            // Adds one entry per master mission of the sector, in the masters' list order,
            // creating missing records through GetMission.
            result.Add(GetMission(master.id));
        }

        return result;
    }

    #endregion

    #region Quest

    /// <summary>
    /// サーバーからの再取得 ステート保存
    /// </summary>
    public void SetQuestSectorState(int sectorId, byte state)
    {
        // A new sector gets a record with server row id 0 and mapId 0. An existing one only rises:
        // a stored 2 stays 2 when 1 arrives, and a stored 0 becomes 1.
        if (normalSectors.ContainsKey(sectorId) == false)
        {
            PlayerQuestSectorBaseModel model = new PlayerQuestSectorBaseModel();
            model.id = 0; // サーバ側の行ID
            model.mapId = 0; // 0 default
            model.sectorId = sectorId;
            model.state = state; // 0: 未挑戦、1: 挑戦済み、2: クリア

            // データ詰めて返す
            normalSectors.Add(sectorId, model);
        }
        else
        {
            // サーバを正とて改竄防止
            if (normalSectors[sectorId].state < state)
            {
                normalSectors[sectorId].state = state;
            }
        }
    }

    /// <summary>
    /// 通常クエスト用 通過状態を返す
    /// </summary>
    // NOTE: サーバ側に 0 のデータを作ってデフォルト値を表現する必要が出てくるので
    public int GetQuestSectorState(int sectorId)
    {
        // A sector with no record counts as state 0.
        if (normalSectors.ContainsKey(sectorId) == true)
        {
            return normalSectors[sectorId].state;
        }

        return 0; // default
    }

    #endregion

    #region Tutorial

    /// <summary>
    /// チュートリアル中判定
    /// </summary>
    public bool IsInTutorial
    {
        // True for any tutorialId below Defs.TutorialStepId.Finish. ResetTutorialId does nothing
        // once this is false.
        get { return tutorialId < Defs.TutorialStepId.Finish; }
    }

    #endregion

    #region PlayerMap

    public PlayerMapModel GetPlayerMap(long mapId)
    {
        // Entries are matched on the nested map.id. FindIndex gives -1 when nothing matches, which
        // is returned as null.
        int index = maps.FindIndex(model => { return model.map.id == mapId; });
        if (index == -1) return null;
        return maps[index];
    }

    public void SetPlayerMap(PlayerMapModel playerMap)
    {
        // Replaces the entry with the same map.id in place, keeping its position, or appends one
        // when none exists, so this method adds no duplicate map id.
        int index = maps.FindIndex(model => { return model.map.id == playerMap.map.id; });
        if (index == -1)
        {
            maps.Add(playerMap);
        }
        else
        {
            maps[index] = playerMap;
        }
    }

    public void DeletePlayerMap(long mapId)
    {
        // The map id must be present: otherwise FindIndex returns -1 and RemoveAt(-1) throws.
        maps.RemoveAt(maps.FindIndex(model => { return model.map.id == mapId; }));
    }

    #endregion

    #region Clear 成功失敗で消す時

    public bool QuestState_IsPlaying(int deckId)
    {
        // A deck counts as playing whenever questStates has an entry for its deck id, whatever
        // that entry holds.
        return questStates.ContainsKey(deckId);
    }

    public PlayerQuestStateModel GetQuestState(int deckId)
    {
        return questStates.GetOrDefault(deckId);
    }

    public void QuestState_Clear(int deckId)
    {
        questStates.Remove(deckId);
    }

    public void QuestState_ClearByMapId(long mapId)
    {
        // Deck ids whose state has this mapId are picked out with Collect, then each is removed
        // from questStates.
        var deckIds = questStates.Values.Collect(state =>
        {
            if (state.mapId == mapId)
            {
                return (int?)state.deckId;
            }
            return null;
        });

        deckIds.ForEach(deckId =>
        {
            questStates.Remove((int)deckId);
        });
    }
    #endregion

    /// <summary>
    /// 二重指定ミスを回避
    /// </summary>
    /// <param name="model"></param>
    public void QuestState_AddWithAssert(PlayerQuestStateModel model)
    {
        // 古い形式で返ってくるケースがある？のでNULLチェックする
        if (model == null)
        {
            return;
        }

        // The first state wins: an existing state for the deck is kept and the new one is dropped.
        // Otherwise, a new PlayerQuestStateModel built from the argument is stored.
        if (GetQuestState(model.deckId) != null)
        {
            return;
        }

        questStates[model.deckId] = new PlayerQuestStateModel(model);
    }

    #region 復旧可能

    /// <summary>
    /// 復旧可能デッキがあるなら true
    /// </summary>
    public bool HasQuestRestartableDeck()
    {
        // True as soon as any deck reports IsQuestRestartable.
        for (int i = 0; i < unitDecks.Length; ++i)
        {
            UnitDeckModel dm = unitDecks[i];
            if (dm.IsQuestRestartable)
            {
                return true;
            }
        }

        return false;
    }

    public UnitDeckModel FindRestartableDeck()
    {
        // 復旧完了してJSON書き換え済みがあるならその編成
        for (int i = 0; i < unitDecks.Length; ++i)
        {
            // A deck with IsRescueDone takes priority over any IsQuestRestartable deck, even one
            // earlier in unitDecks. Returns null when neither exists.
            UnitDeckModel dm = unitDecks[i];
            if (dm.IsRescueDone)
            {
                return dm;
            }
        }

        // 無ければ復旧可能がある編成
        for (int i = 0; i < unitDecks.Length; ++i)
        {
            UnitDeckModel dm = unitDecks[i];
            if (dm.IsQuestRestartable)
            {
                return dm;
            }
        }

        return null;
    }

    #endregion

    /// <summary>
    /// 3要素がセットで手に入る
    /// </summary>
    /// <param name="techId"></param>
    public PlayerTechquestModel GetTechquestState(int techId)
    {
        return techquestStates.GetOrDefault(techId);
    }

    public PlayerTechquestModel UpdateTechquestState(PlayerTechquestModel after)
    {
        // A new techquest id stores the passed object itself. A known id copies the data into the
        // stored object through ImportFromBase, so the returned instance is always the one held in
        // techquestStates.
        PlayerTechquestModel state = GetTechquestState(after.techquestId);
        if (state == null)
        {
            state = after;
            techquestStates[after.techquestId] = state;
        }
        else
        {
            state.ImportFromBase(after);
        }
        return state;
    }


    /// <summary>
    /// フィルターに使う(playCountRemain)
    /// </summary>
    public int GetQuestBlockState_CountRemain(int blockId)
    {
        // A master playCount of 0 means the block has no play count, reported here as 0. A stored
        // record counts only when daily reset is off or it was played after BorderTime. Otherwise
        // the master playCount is returned: master 3 with yesterday's record at 1 remaining gives
        // 3.
        QuestBlockMasterModel qbMaster = MasterManager.Instance.GetQuestBlockMaster(blockId);
        // クエストブロックにプレイ回数の概念がないケース
        if (qbMaster.playCount == 0) return 0;


        // データに存在しない時は埋める必要あり
        PlayerQuestBlockModel model = questBlocks.GetOrDefault(blockId);
        if (model != null)
        {
            // 日付リセットが無効か、今日のデータならば
            if (qbMaster.resetDaily == 0 || model.playedAt > DateTimeManager.Instance.BorderTime)
            {
                return model.playCountRemain;
            }
        }

        // 日またぎしているか、有効データがなければマスタデータと辻褄を合わせるケース
        return qbMaster.playCount;
    }

    /// <summary>
    /// 挑戦回数を減らす(playCountRemain)
    /// </summary>
    /// <param name="blockId"></param>
    public void ReduceQuestBlockState_PlayCount(int blockId)
    {
        QuestBlockMasterModel qbMaster = MasterManager.Instance.GetQuestBlockMaster(blockId);
        // クエストブロックにプレイ回数の概念がないケース
        if (qbMaster.playCount == 0) return;


        // Starts from the effective remaining count, so a day change first restores the master
        // count: master 3 with yesterday's record at 1 gives a new record of 2. The record is
        // replaced, not edited, with playedAt set to now in JST and id set to this player's id.
        int cnt = GetQuestBlockState_CountRemain(blockId);

        PlayerQuestBlockBaseModel q = new PlayerQuestBlockBaseModel()
        {
            id = id,
            blockId = blockId,
            playCountRemain = cnt - 1,
            playedAt = DateTimeManager.Instance.NowJst,
        };

        questBlocks[blockId] = new PlayerQuestBlockModel(q);
    }


    #region スタミナ

    /// <summary>
    /// 最大スタミナ
    /// </summary>
    public int staminaMax { get { return LevelHelper.GetStaminaMax(level); } }

    /// <summary>
    /// 自然回復あり
    /// </summary>
    public int curStamina
    {
        get
        {
            // 自然回復分を加算し端数を丸める
            TimeSpan ts = DateTimeManager.Instance.NowJst - staminaUpdateAt;
            // Whole minutes since staminaUpdateAt are divided by the recover time with integer
            // division. For example, stamina 10, 47 minutes and a 5-minute interval give 10 + 9 =
            // 19, then capped at staminaMax. The stored stamina itself is not changed.
            int recoverVal = (int)ts.TotalMinutes / SettingManager.Instance.Settings.stamina_RecoverTime;

            return Math.Min(stamina + recoverVal, staminaMax);
        }
    }

    #endregion


    #region 千両箱

    /// <summary>
    /// エンブレム情報を取り込む
    /// </summary>
    public void LoadEmblems(PlayerEmblemBaseModel[] otherEmblems)
    {
        // 存在しないデータでもadd or replaceする
        foreach (PlayerEmblemBaseModel baseModel in otherEmblems)
        {
            // Each incoming emblem replaces or adds the entry under its emblemId, and emblems not
            // in the array are kept.
            emblems[baseModel.emblemId] = new PlayerEmblemModel(baseModel);
        }
    }

    public int CountUnreadEmblems()
    {
        // A positive unreadEmblemCount is returned without counting. Otherwise every emblem with
        // stateId below 3 counts as unread, so states 1, 2, 3 and 3 give 2.
        if (0 < unreadEmblemCount)
        {
            return unreadEmblemCount;
        }

        int cnt = 0;
        foreach (PlayerEmblemModel emblem in emblems.Values)
        {
            if (emblem.stateId < 3)
            {
                cnt++;
            }
        }
        return cnt;
    }
    
    /// <summary>
    /// 全てを読んだ状態になる
    /// </summary>
    public void ReadEmblemAll()
    {
        foreach (PlayerEmblemModel emblem in emblems.Values)
        {
            // State 3 is the value CountUnreadEmblems treats as read. Resetting unreadEmblemCount
            // as well makes the next count come from the emblems.
            emblem.stateId = 3;
        }
        unreadEmblemCount = 0;
    }

    #endregion
}
