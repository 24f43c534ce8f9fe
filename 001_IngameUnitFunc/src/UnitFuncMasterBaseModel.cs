/*
 * Holds one unit function row: name, action type, AP cost and cooldown, effects shown before and
 * on hit, an optional chained function, function type and subtype, a gain with its relation type,
 * hit chance, two ignore flags, repeat and waiting turns, four generic parameters, dress duration
 * limits, element, attack range columns and two pairs of target selection conditions each for the
 * first pick and for repeats. Enum-like values are plain ints, and ImportFromBase copies every one
 * of the thirty-nine fields.
 */
using Extensions;
using Types;

public class UnitFuncMasterBaseModel
{
    /// <summary>固有ID</summary>
    public int          id                                  = default(int);
    /// <summary>表示用機能名</summary>
    public string       name                                = default(string);
    /// <summary>行動タイプId types.ActType
    /// </summary>
    public int          actTypeId                           = default(int);
    /// <summary>消費AP</summary>
    public int          needAp                              = default(int);
    /// <summary>再使用待機ターン</summary>
    public int          coolTime                            = default(int);
    /// <summary>実行前演出ID</summary>
    public int          startEffectId                       = default(int);
    /// <summary>命中時演出ID</summary>
    public int          hitEffectId                         = default(int);
    /// <summary>連鎖機能ID</summary>
    public int          chainFuncId                         = default(int);
    /// <summary>連鎖タイプ types.FuncChainType
    /// </summary>
    public int          chainType                           = default(int);
    /// <summary>機能タイプ types.FuncType
    /// </summary>
    public int          funcType                            = default(int);
    /// <summary>機能サブタイプ types.FuncSubType
    /// </summary>
    public int          funcSubType                         = default(int);
    /// <summary>相関タイプ</summary>
    public int          gainRelationType                    = default(int);
    /// <summary>数値・確率</summary>
    public int          gain                                = default(int);
    /// <summary>命中率</summary>
    public int          hitProb                             = default(int);
    /// <summary>回避無視フラグ</summary>
    public int          isIgnoreAvoid                       = default(int);
    /// <summary>防御無視フラグ</summary>
    public int          isIgnoreDfs                         = default(int);
    /// <summary>複数回効果</summary>
    public int          repeatTime                          = default(int);
    /// <summary>ターン待機回数</summary>
    public int          needTurn                            = default(int);
    /// <summary>パラメータ1</summary>
    public int          prm1                                = default(int);
    /// <summary>パラメータ2</summary>
    public int          prm2                                = default(int);
    /// <summary>パラメータ3</summary>
    public int          prm3                                = default(int);
    /// <summary>パラメータ4</summary>
    public int          prm4                                = default(int);
    /// <summary>待機特性　PD制限</summary>
    public int          dressDurationType                   = default(int);
    /// <summary>待機特性PD制限と数値</summary>
    public int          dressDurationValue                  = default(int);
    /// <summary>属性ID</summary>
    public int          elemId                              = default(int);
    /// <summary>攻撃範囲指定ID</summary>
    public int          damageShape                         = default(int);
    /// <summary>攻撃範囲表示用画像ID</summary>
    public int          atkRangeImageId                     = default(int);
    /// <summary>攻撃範囲位置情報</summary>
    public string       atkRangePos                         = default(string);
    /// <summary>攻撃範囲ターゲット指定情報</summary>
    public string       atkRangeFlag                        = default(string);
    /// <summary>4分木考慮タイプ</summary>
    public int          atkRangeSpreadType                  = default(int);
    /// <summary>複数回攻撃のマスク値 8bitで指定を想定</summary>
    public int          atkRangeMask                        = default(int);
    /// <summary>初回ターゲット選定条件1</summary>
    public int          firstFindCond1Type                  = default(int);
    /// <summary>初回ターゲット選定パラメータ1</summary>
    public int          firstFindCond1Value                 = default(int);
    /// <summary>初回ターゲット選定条件1</summary>
    public int          firstFindCond2Type                  = default(int);
    /// <summary>初回ターゲット選定パラメータ1</summary>
    public int          firstFindCond2Value                 = default(int);
    /// <summary>繰り返し時ターゲット選定条件1</summary>
    public int          repeatFindCond1Type                 = default(int);
    /// <summary>繰り返し選定条件1</summary>
    public int          repeatFindCond1Value                = default(int);
    /// <summary>繰り返し時ターゲット選定条件2</summary>
    public int          repeatFindCond2Type                 = default(int);
    /// <summary>繰り返し選定条件2</summary>
    public int          repeatFindCond2Value                = default(int);

    public UnitFuncMasterBaseModel()
    {
    }

    public UnitFuncMasterBaseModel(UnitFuncMasterBaseModel model)
    {
        ImportFromBase(model);
    }

    /// <summary>
    /// A null model throws NullReferenceException on the first read, leaving this object unchanged.
    /// </summary>
    public virtual void ImportFromBase(UnitFuncMasterBaseModel model)
    {
        id                              = model.id;
        name                            = model.name;
        actTypeId                       = model.actTypeId;
        // needAp is copied as stored; cost adjustments such as the CalcNeedAp method on unit
        // models take a base cost as input and are not applied here.
        needAp                          = model.needAp;
        coolTime                        = model.coolTime;
        startEffectId                   = model.startEffectId;
        hitEffectId                     = model.hitEffectId;
        // chainFuncId is just another function id; the chain is not followed or checked for cycles
        // here.
        chainFuncId                     = model.chainFuncId;
        chainType                       = model.chainType;
        // funcType and funcSubType stay raw ints for types.FuncType and types.FuncSubType; no cast
        // happens here.
        funcType                        = model.funcType;
        funcSubType                     = model.funcSubType;
        gainRelationType                = model.gainRelationType;
        // gain holds an amount or a probability per its summary; its scale is not fixed by this
        // class.
        gain                            = model.gain;
        hitProb                         = model.hitProb;
        // The two ignore flags are ints rather than bools and are copied without normalizing.
        isIgnoreAvoid                   = model.isIgnoreAvoid;
        isIgnoreDfs                     = model.isIgnoreDfs;
        // repeatTime, needTurn and the four parameters are copied unchecked, so zero and negative
        // values pass through.
        repeatTime                      = model.repeatTime;
        needTurn                        = model.needTurn;
        prm1                            = model.prm1;
        prm2                            = model.prm2;
        prm3                            = model.prm3;
        prm4                            = model.prm4;
        // dressDurationType and dressDurationValue form one pair, the kind of limit and its
        // amount, and are copied together.
        dressDurationType               = model.dressDurationType;
        dressDurationValue              = model.dressDurationValue;
        elemId                          = model.elemId;
        damageShape                     = model.damageShape;
        // atkRangeImageId, atkRangePos, atkRangeFlag and atkRangeSpreadType repeat the columns of
        // UnitAtkRangeMasterBaseModel, so a function row holds its range data itself alongside
        // damageShape.
        atkRangeImageId                 = model.atkRangeImageId;
        atkRangePos                     = model.atkRangePos;
        atkRangeFlag                    = model.atkRangeFlag;
        atkRangeSpreadType              = model.atkRangeSpreadType;
        // atkRangeMask is copied as a whole int; its summary expects 8 bits, so only values 0 to
        // 255 fit that layout.
        atkRangeMask                    = model.atkRangeMask;
        // Target selection comes as two fixed type and value pairs for the first pick and two more
        // for repeats; a third condition would need new fields and lines here.
        firstFindCond1Type              = model.firstFindCond1Type;
        firstFindCond1Value             = model.firstFindCond1Value;
        firstFindCond2Type              = model.firstFindCond2Type;
        firstFindCond2Value             = model.firstFindCond2Value;
        repeatFindCond1Type             = model.repeatFindCond1Type;
        repeatFindCond1Value            = model.repeatFindCond1Value;
        repeatFindCond2Type             = model.repeatFindCond2Type;
        // Last of the thirty-nine copies; a field added to the class but not here silently keeps
        // its default in every copy.
        repeatFindCond2Value            = model.repeatFindCond2Value;
    }
}
