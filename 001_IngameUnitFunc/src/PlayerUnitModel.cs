/*
 * A player-owned unit whose stats come from a cached, level-resolved master entry. UnitWithLv
 * picks the Bunit or Unit master by the id's type range and rebuilds the cache when the unit id,
 * level or star count changes; the stat, view and size properties read through it. Star count is
 * the sum of the eight fusion slots, each written here as 0 or 1. EnemyUnitModel overrides the
 * lookup for enemies.
 */
using System;
using UnityEngine;
using ElemTable = AttributeTable<Types.ElementType>;
using Types;

public class PlayerUnitModel :
    PlayerUnitBaseModel
{
    /// <summary>
    /// Excluded from serialization; shared with EnemyUnitModel, which fills it from the Bunit
    /// table.
    /// </summary>
    [NonSerialized] protected IUnitWithLvModel unitWithLvCache;
    public PlayerUnitModel()
    {
    }

    public PlayerUnitModel(PlayerUnitBaseModel model)
        : base(model)
    {
    }

    // 独自コンストラクタ

    public PlayerUnitModel(int _playerId, int _unitId, int _level, int _fusion)
    {
        playerId = _playerId;
        unitId = _unitId;
        level = _level;
        // The setter marks slots 1 to _fusion, so 3 sets slots 1, 2 and 3.
        StarCnt = _fusion;
    }

    public static PlayerUnitModel CreateFromFriend(QuestList.FriendModel friend)
    {
        var m = new PlayerUnitBaseModel();

        // 最低限デバッグ表示できるように必要な情報だけ宛がうことにする
        m.playerId = friend.id;
        m.level = friend.leaderLevel;
        m.unitId = friend.leaderId;

        var result = new PlayerUnitModel(m);

        // 簡略化コンストラクタを使用してしまったので上記変数打ち抜けない
        result.StarCnt = friend.leaderFusion;

        return result;
    }

    public UnitMasterModel Master
    {
        get { return UnitManager.Instance.GetMaster(unitId); }
    }

    public virtual IUnitWithLvModel UnitWithLv
    {
        get 
        {
            // Raising level from 10 to 11, for example, fails the Lv check and rebuilds the entry;
            // if nothing has changed, the cached entry is reused.
            if (unitWithLvCache == null || unitWithLvCache.UnitId != unitId || unitWithLvCache.Lv != level || unitWithLvCache.StarCnt != StarCnt)
            {
                // Only the Bunit and Unit ranges resolve here; MapBunit or item ids return null
                // without caching.
                if (MasterDataId.TypeEq(MasterDataId.Bunit, unitId))
                {
                    var bM = UnitManager.Instance.BunitMasters.GetOrNullWithAssert(unitId);
                    unitWithLvCache = bM.GetWithLv(level);
                }
                else if (MasterDataId.TypeEq(MasterDataId.Unit, unitId))
                {
                    unitWithLvCache = Master.GetWithLv(level, StarCnt);
                }
                else
                {
                    return null;
                }
            }
            
            return unitWithLvCache;
        }
    }
    
    public int LvInView
    {
        // Reads UnitWithLv without a null check, so like HpMax, Atk, Dfs and IsLevelMax it needs a
        // Unit or Bunit id.
        get { return this.UnitWithLv.Lv; }
    }
    
    public Vector2I GridSize
    {
        get
        {
            var unitWithLv = this.UnitWithLv;
            // Falls back to a 1x1 footprint when no master entry resolves.
            if (unitWithLv != null) return unitWithLv.GridSize;
            return Vector2I.one;
        }
    }

    public int HpMax
    {
        get { return this.UnitWithLv.HpMax; }
    }

    public int Atk
    {
        get { return this.UnitWithLv.Atk; }
    }

    public int Dfs
    {
        get { return this.UnitWithLv.Dfs; }
    }

    public bool IsLevelMax
    {
        get { return this.UnitWithLv.IsLvMax(); }
    }

    public bool IsInStock
    {
        get { return this.isInstock != 0; }
    }
    
    public bool IsFavorite
    {
        get { return this.isFavorite != 0; }
    }

    /// <summary>
    /// お気に入りでなく、デッキにも編成されていない
    /// </summary>
    public bool IsUnrelated
    {
        // True only when the unit is not a favorite and the user's deck lookup returns the invalid
        // deck id for it.
        get { return this.isFavorite == 0 && UserManager.Instance.User.GetDeckId(this.id) == Constants.InvalidDeckId; }
    }

    public string FrameName
    {
        get { return this.Master.FrameName; }
    }

    public string ElementName
    {
        get { return this.Master.ElementName; }
    }

    public string RarityName
    {
        get { return ResourceHelper.GetUnitRarityName(Master.rarity); }
    }

    /// <summary>
    /// Static twin of StarCnt for base models that lack the property.
    /// </summary>
    public static int CalcStarCnt(PlayerUnitBaseModel self)
    {
        return self.fusionSlot1 + self.fusionSlot2 + self.fusionSlot3 + self.fusionSlot4 +
               self.fusionSlot5 + self.fusionSlot6 + self.fusionSlot7 + self.fusionSlot8;
    }
    
    /// <summary>
    /// Uncached and Unit-table only; returns null when no unit master exists.
    /// </summary>
    public static IUnitWithLvModel GetUnitWithLv(PlayerUnitBaseModel self)
    {
        var uM = UnitManager.Instance.GetMaster(self.unitId);
        if(uM == null) return null;
        
        return uM.GetWithLv(self.level, PlayerUnitModel.CalcStarCnt(self));
    }
    
    public int StarCnt
    {
        get
        {
            // Sums the slots, so slots 1, 2 and 5 set give 3 even with the gaps.
            return this.fusionSlot1 + this.fusionSlot2 + this.fusionSlot3 + this.fusionSlot4 +
                   this.fusionSlot5 + this.fusionSlot6 + this.fusionSlot7 + this.fusionSlot8; 
        }
        set
        {
            // Only marks slots as fused: slots above value keep their state, 0 or less changes
            // nothing, and numbers past 8 fall to the ignored default case.
            for(var slot = 1; slot <= value; ++slot)
            {
                this.SetFusionSlot(slot, true);
            }
        }
    }

    public string StarCntText
    {
        get { return this.StarCnt.ToString(); }
    }

    public UnitStarParamMasterModel StarParam
    {
        // Picks the star parameter row from the master's starParamId and the current star count.
        get { return UnitManager.Instance.GetUnitStarParam(this.Master.starParamId, this.StarCnt); }
    }

    private int GetFusionSlot(int slot)
    {
        switch(slot)
        {
        case 1: return fusionSlot1;
        case 2: return fusionSlot2;
        case 3: return fusionSlot3;
        case 4: return fusionSlot4;
        case 5: return fusionSlot5;
        case 6: return fusionSlot6;
        case 7: return fusionSlot7;
        case 8: return fusionSlot8;
        default: return Constants.INVALID_UNIT_ID;
        }
    }
    
    private void SetFusionSlot(int slot, bool fused)
    {
        var f = !fused ? 0 : 1;
        switch(slot)
        {
        case 1: fusionSlot1 = f; break;
        case 2: fusionSlot2 = f; break;
        case 3: fusionSlot3 = f; break;
        case 4: fusionSlot4 = f; break;
        case 5: fusionSlot5 = f; break;
        case 6: fusionSlot6 = f; break;
        case 7: fusionSlot7 = f; break;
        case 8: fusionSlot8 = f; break;
        default: break;
        }
    }
    
    public bool HasBeenFused(int slot)
    {
        // Any nonzero stored value counts as fused.
        return this.GetFusionSlot(slot) != 0;
    }
    
    public void SetFused(int slot)
    {
        this.SetFusionSlot(slot, true);
    }
    
    public PlayerUnitBaseModel ToBaseModel()
    {
        return new PlayerUnitBaseModel(this);
    }

    public bool isCombatant
    {
        get
        {
            return Master.isCombatant != 0;
        }
    }
}
