/*
 * Holds one unit master row covering player and enemy use: name, element, type, rarity, cost and
 * order, experience and growth settings, sale value, level and experience caps, min and max values
 * for HP, AP, attack and defense, evasion and two caps, attack and defense element strings, two
 * nAct and four sAct actions each with name, note and function id, a block of enemy values
 * prefixed ene, and a star parameter id. ImportFromBase copies all fifty-nine fields in
 * declaration order.
 */
using Extensions;
using Types;

public class UnitMasterBaseModel
{
    /// <summary>固有ID5桁は元NCLの派生、6桁はTSによる新規,7桁は敵専用,9桁はデバッグによるこのサーバでしか使われないデバッグ用</summary>
    public int          id                                  = default(int);
    /// <summary>ユニット名</summary>
    public string       name                                = default(string);
    /// <summary>ユニットの属性types.CharaElemType
    /// </summary>
    public int          elemId                              = default(int);
    /// <summary>ユニットの種類</summary>
    public int          utype                               = default(int);
    /// <summary>レアリティ</summary>
    public int          rarity                              = default(int);
    /// <summary>生贄に捧げた時のポイント</summary>
    public int          cost                                = default(int);
    /// <summary>表示順番</summary>
    public int          seq                                 = default(int);
    /// <summary>ユニットを戦闘に参加させるかFalse=戦闘に参加しない　Trueは戦闘に参加する0,1</summary>
    public int          isCombatant                         = default(int);
    /// <summary>経験値タイプ</summary>
    public int          expType                             = default(int);
    /// <summary>成長タイプ</summary>
    public int          growType                            = default(int);
    /// <summary>基礎経験値</summary>
    public int          baseExp                             = default(int);
    /// <summary>売却時のコイン数</summary>
    public int          sellCoin                            = default(int);
    /// <summary>レベルの上限</summary>
    public int          lvMax                               = default(int);
    /// <summary>経験値MAX</summary>
    public int          expMax                              = default(int);
    /// <summary>HP最小値</summary>
    public int          hpMin                               = default(int);
    /// <summary>HP最大値</summary>
    public int          hpMax                               = default(int);
    /// <summary>AP最小値</summary>
    public int          apMin                               = default(int);
    /// <summary>AP最大値</summary>
    public int          apMax                               = default(int);
    /// <summary>攻撃最小値</summary>
    public int          atkMin                              = default(int);
    /// <summary>攻撃最大値</summary>
    public int          atkMax                              = default(int);
    /// <summary>防御最小値</summary>
    public int          dfsMin                              = default(int);
    /// <summary>防御最大値</summary>
    public int          dfsMax                              = default(int);
    /// <summary>回避率</summary>
    public int          avoidProb                           = default(int);
    /// <summary>発掘特性(最大ではない装着時の最大値)</summary>
    public int          dressCap                            = default(int);
    /// <summary>HP限界突破可能か</summary>
    public int          hpLimitOverCap                      = default(int);
    /// <summary>攻撃属性(艦種列)</summary>
    public string       atkElemLv                           = default(string);
    /// <summary>防御属性(艦種列)</summary>
    public string       dfsElemLv                           = default(string);
    /// <summary>行動１タイトル</summary>
    public string       nAct1Name                           = default(string);
    /// <summary>行動１説明文</summary>
    public string       nAct1Note                           = default(string);
    /// <summary>行動1USERMASTER参照機能ID</summary>
    public int          nAct1FuncId                         = default(int);
    /// <summary>行動２タイトル</summary>
    public string       nAct2Name                           = default(string);
    /// <summary>行動２説明文</summary>
    public string       nAct2Note                           = default(string);
    /// <summary>行動2USERMASTER参照機能ID</summary>
    public int          nAct2FuncId                         = default(int);
    /// <summary>行動3タイトル</summary>
    public string       sAct1Name                           = default(string);
    /// <summary>行動3説明文</summary>
    public string       sAct1Note                           = default(string);
    /// <summary>行動3USERMASTER参照機能ID</summary>
    public int          sAct1FuncId                         = default(int);
    /// <summary>行動4タイトル</summary>
    public string       sAct2Name                           = default(string);
    /// <summary>行動4説明文</summary>
    public string       sAct2Note                           = default(string);
    /// <summary>行動4USERMASTER参照機能ID</summary>
    public int          sAct2FuncId                         = default(int);
    /// <summary>行動5タイトル</summary>
    public string       sAct3Name                           = default(string);
    /// <summary>行動5説明文</summary>
    public string       sAct3Note                           = default(string);
    /// <summary>行動5USERMASTER参照機能ID</summary>
    public int          sAct3FuncId                         = default(int);
    /// <summary>行動6タイトル</summary>
    public string       sAct4Name                           = default(string);
    /// <summary>行動6説明文</summary>
    public string       sAct4Note                           = default(string);
    /// <summary>行動6USERMASTER参照機能ID</summary>
    public int          sAct4FuncId                         = default(int);
    /// <summary>行動AIを参照　UnitAiMasterのid</summary>
    public int          eneAiId                             = default(int);
    /// <summary>エネミーの索敵記憶時間(ターン)</summary>
    public int          eneRaidarSize                       = default(int);
    /// <summary>上限レベル(敵専用)</summary>
    public int          eneLvMax                            = default(int);
    /// <summary>体力Lv1(敵専用)</summary>
    public int          eneHpMin                            = default(int);
    /// <summary>体力LvMax(敵専用)</summary>
    public int          eneHpMax                            = default(int);
    /// <summary>攻撃Lv1(敵専用)</summary>
    public int          eneAtkMin                           = default(int);
    /// <summary>攻撃LvMax(敵専用)</summary>
    public int          eneAtkMax                           = default(int);
    /// <summary>防御Lv1(敵専用)</summary>
    public int          eneDfsMin                           = default(int);
    /// <summary>防御LvMax(敵専用)</summary>
    public int          eneDfsMax                           = default(int);
    /// <summary>回避率(敵専用)</summary>
    public int          eneAvoidProb                        = default(int);
    /// <summary>敵の攻撃属性</summary>
    public int          eneAtkElemLv                        = default(int);
    /// <summary>敵の防御属性</summary>
    public int          eneDfsElemLv                        = default(int);
    /// <summary>敵出現タイプ</summary>
    public int          eneSpawnTriggerType                 = default(int);
    /// <summary>スター水増し係数 UnitStarParamMasterのid</summary>
    public int          starParamId                         = default(int);

    public UnitMasterBaseModel()
    {
    }

    /// <summary>
    /// Copying through a virtual method means a subclass override also runs during this
    /// constructor, before the subclass's constructor body.
    /// </summary>
    public UnitMasterBaseModel(UnitMasterBaseModel model)
    {
        ImportFromBase(model);
    }

    /// <summary>
    /// A null model throws NullReferenceException on the first read; no field of this instance is
    /// changed before that.
    /// </summary>
    public virtual void ImportFromBase(UnitMasterBaseModel model)
    {
        id                              = model.id;
        name                            = model.name;
        elemId                          = model.elemId;
        // utype, rarity, cost and seq are plain ints with no range checks here.
        utype                           = model.utype;
        rarity                          = model.rarity;
        cost                            = model.cost;
        seq                             = model.seq;
        // isCombatant is an int flag; values other than 0 and 1 are copied unchanged.
        isCombatant                     = model.isCombatant;
        expType                         = model.expType;
        // growType is the same kind of value BunitMasterModel's wrapper passes to
        // UnitGrowMasterManager.CalcParam, and matches the growType column of the growth master.
        growType                        = model.growType;
        // baseExp and sellCoin are amounts copied as is; zero and negative values pass through.
        baseExp                         = model.baseExp;
        sellCoin                        = model.sellCoin;
        // lvMax and expMax are caps copied unchecked; nothing here ties them to the level or
        // experience tables.
        lvMax                           = model.lvMax;
        expMax                          = model.expMax;
        // Stats come as Min and Max pairs, hpMin with hpMax and so on; only the two ends are
        // stored, and nothing checks that min is not above max.
        hpMin                           = model.hpMin;
        hpMax                           = model.hpMax;
        apMin                           = model.apMin;
        apMax                           = model.apMax;
        atkMin                          = model.atkMin;
        atkMax                          = model.atkMax;
        dfsMin                          = model.dfsMin;
        dfsMax                          = model.dfsMax;
        // avoidProb has a single value rather than a pair.
        avoidProb                       = model.avoidProb;
        dressCap                        = model.dressCap;
        hpLimitOverCap                  = model.hpLimitOverCap;
        // atkElemLv and dfsElemLv are strings here, while the enemy versions further down are
        // ints; BunitMasterModel reads strings of the same names with
        // UnitElemDamageRevMap.FromCsv.
        atkElemLv                       = model.atkElemLv;
        dfsElemLv                       = model.dfsElemLv;
        // Each action is a name, note and function id triple: two prefixed nAct and four prefixed
        // sAct.
        nAct1Name                       = model.nAct1Name;
        nAct1Note                       = model.nAct1Note;
        // The function ids are ids only; nothing here resolves them or checks that the target
        // exists.
        nAct1FuncId                     = model.nAct1FuncId;
        nAct2Name                       = model.nAct2Name;
        nAct2Note                       = model.nAct2Note;
        nAct2FuncId                     = model.nAct2FuncId;
        sAct1Name                       = model.sAct1Name;
        sAct1Note                       = model.sAct1Note;
        sAct1FuncId                     = model.sAct1FuncId;
        sAct2Name                       = model.sAct2Name;
        sAct2Note                       = model.sAct2Note;
        sAct2FuncId                     = model.sAct2FuncId;
        sAct3Name                       = model.sAct3Name;
        sAct3Note                       = model.sAct3Note;
        sAct3FuncId                     = model.sAct3FuncId;
        sAct4Name                       = model.sAct4Name;
        sAct4Note                       = model.sAct4Note;
        sAct4FuncId                     = model.sAct4FuncId;
        // From here on the ene fields hold the enemy-only values named in their summaries, with
        // their own AI, level cap and stat pairs.
        eneAiId                         = model.eneAiId;
        eneRaidarSize                   = model.eneRaidarSize;
        eneLvMax                        = model.eneLvMax;
        // Enemy stats are Lv1 and LvMax pairs, eneHpMin with eneHpMax and so on, tied to eneLvMax
        // rather than lvMax.
        eneHpMin                        = model.eneHpMin;
        eneHpMax                        = model.eneHpMax;
        eneAtkMin                       = model.eneAtkMin;
        eneAtkMax                       = model.eneAtkMax;
        eneDfsMin                       = model.eneDfsMin;
        eneDfsMax                       = model.eneDfsMax;
        eneAvoidProb                    = model.eneAvoidProb;
        // Enemy element values are ints, unlike the player atkElemLv and dfsElemLv strings, so the
        // two cannot be read the same way.
        eneAtkElemLv                    = model.eneAtkElemLv;
        eneDfsElemLv                    = model.eneDfsElemLv;
        // eneSpawnTriggerType is stored raw; BunitMasterModel's wrapper casts a value of this kind
        // to UnitSpawnTriggerType without a range check.
        eneSpawnTriggerType             = model.eneSpawnTriggerType;
        // starParamId selects rows shaped like UnitStarParamMasterBaseModel, which hold
        // coefficients for HP, AP, attack, defense and skill count per star count.
        starParamId                     = model.starParamId;
    }
}
