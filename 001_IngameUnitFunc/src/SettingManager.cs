/*
 * Holds the setting master records keyed by their key string and builds a typed SettingsModel from
 * them. Import replaces the records. ImportSettings then fills each public field of
 * SettingsBaseModel by reflection, reading the record whose key equals the field name and
 * converting its string with the getter for the field's type. The typed getters read the raw
 * string through Get, which stores a placeholder record for unknown keys, and most fall back to 0,
 * false or an empty array. The loose properties at the end are not part of this fill.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using UnityEngine;

public class SettingManager : SingletonMonoBehaviour<SettingManager>
{
  /// <summary>
  /// Each field name here doubles as a setting key: ImportSettings reads the record with exactly
  /// that name, so renaming a field changes which key it reads. A field of a type the loop does not
  /// handle keeps its default.
  /// </summary>
  public class SettingsBaseModel
  {
    public int root_DefaultFreeGem;
    public int root_DefaultCoin;
    public int root_BorderHour;
    public int root_FriendLimit;
    public int root_DBVersion;
    public int root_QuestMapOpenTrigger;
    public int root_UnitBoxMax;
    public string root_TutorialSupporterName;
    public int root_TutorialSupporterUnitId;
    public int root_TutorialGachaId;
    public int root_HomeOperationWaitTime;
    public int root_ConnectTimeoutSec;
    public int root_ConnectRetryCnt;
    public int root_EeafSdk_QuestID1;
    public int root_EeafSdk_QuestID2;
    public int root_EeafSdk_QuestID3;
    public int root_AgreementVersion;
    public int root_Inherit_Limit;
    public string root_Inherit_Help;
    public bool root_IsEnableQuestSkip;
    public bool root_IsEnableQuestSkipItem;
    public int root_QuestSkipItemId;
    public int root_QuestSkipNeedItemCount;
    public float root_EventBannerCoolTimeSec;
    public bool root_IsEnableActmission;
    public bool root_EtcEventPageActive;
    public bool root_EtcRankingPageActive;
    public float compound_ElementMatchBonus;
    public int compound_ElementMatchYellow;
    public int ingameDamageEffectMsec;
    public int ingameUnitMove1Threshold;
    public int ingameUnitMove2Threshold;
    public int ingameUnitMove3Threshold;
    public int ingameUnitMove4Threshold;
    public float ingameUnitMove1Speed;
    public float ingameUnitMove2Speed;
    public float ingameUnitMove3Speed;
    public float ingameUnitMove4Speed;
    public float ingameUnitMoveResetSec;
    public float ingameUnitActionDelaySec;
    public float ingameUnitFindDelaySec;
    public bool ingameIsUnitActionWait;
    public bool ingameIsSkillStockFull;
    public bool ingameIsEnableElemRev;
    public bool ingameIsEnableDamageShapeRev;
    public bool ingameIsEnable8DirUnitView;
    public bool ingameIsEnable8DirMove;
    public bool ingameIsEnable8DirAttack;
    public float ingameUnitAttackForwardSec;
    public float ingameUnitAttackBackwardSec;
    public bool ingame_IsEnablePlayerSideHpGauge;
    public bool ingame_IsEnableUnitChangeOnce;
    public float ingame_FlickEndTime;
    public float ingame_FlickStartDistance;
    public int ingame_SpeedType;
    public float ingame_SlowSpeedSec;
    public float ingame_NormalSpeedSec;
    public float ingame_FastSpeedSec;
    public int ingame_ApZeroAtkDownPercent;
    public int ingame_ApAssistCycle;
    public int ingame_ApAssistValue;
    public int ingame_ContinueGem;
    public int ingame_DropExpPercent;
    public int ingame_DropCoinPercent;
    /// <summary>
    /// int[] fields are filled through GetIntArray, with an empty array as the fallback.
    /// </summary>
    public int[] ingame_ElemLvToPercent;
    public int ingame_DamageRoundThreshold;
    public int ingame_ExZeroDamageShakeDfsThreshold;
    public int[] ingame_ExZeroDamageShakeWeights;
    public int ingame_SmallDropExpValue;
    public int ingame_MiddleDropExpValue;
    public int ingame_SmallDropCoinValue;
    public int ingame_MiddleDropCoinValue;
    public int ingame_DamageNumberDefaultSize;
    public int[] ingame_DamageNumberLvSize;
    public int[] ingame_DamageNumberLvPlayerThresholds;
    public int[] ingame_DamageNumberLvEnemyThresholds;
    public bool ingame_IsSwipeOneMoveLock;
    public int ingame_SwipeWeekLevel;
    public int[] ingame_SwipeDistanceTable;
    public int ingame_DropableRange;
    public int[] ingame_DamageShapeToUnsleepFlags;
    public int ingame_ScoreMax;
    public int ingame_TechquestDropExpPercent;
    public int[] ingame_ScoreChainRates;
    public int ingame_ScoreOverkillRate;
    public float ingame_ScoreEffectIntervalSec;
    public float ingame_ScoreEffectLiveSec;
    public int ingame_ScoreComboRate;
    public float ingame_ScoreComboMaxRate;
    public int ingame_BrakeObstacleScore;
    public bool ingame_IsRotateUnitByButton;
    public int[] ingame_ScoreComboLevels;
    /// <summary>
    /// float[] fields are filled through GetFloatArray, with an empty float array as the fallback.
    /// </summary>
    public float[] ingame_ScoreComboRates;
    public string webview_InfoPath;
    public string webview_HelpPath;
    public string webview_TokushoUrl;
    public int stamina_RecoverTime;
    public int compound_RankE;
    public int compound_RankD;
    public int compound_RankC;
    public int compound_RankB;
    public int compound_RankA;
    public int compound_RankS;
    public int compound_RankSS;
    public int sell_RankE;
    public int sell_RankD;
    public int sell_RankC;
    public int sell_RankB;
    public int sell_RankA;
    public int sell_RankS;
    public int sell_RankSS;
    public int evolve_CoinE;
    public int evolve_CoinD;
    public int evolve_CoinC;
    public int evolve_CoinB;
    public int evolve_CoinA;
    public int evolve_CoinS;
    public int evolve_CoinSS;
    public int stamina_RecoverGem;
    public int box_ExpandGem;
    public int box_ExpandCount;
    public int compound_CoinBaseE;
    public int compound_CoinBaseD;
    public int compound_CoinBaseC;
    public int compound_CoinBaseB;
    public int compound_CoinBaseA;
    public int compound_CoinBaseS;
    public int compound_CoinBaseSS;
    public int fusion_CoinBaseE;
    public int fusion_CoinBaseD;
    public int fusion_CoinBaseC;
    public int fusion_CoinBaseB;
    public int fusion_CoinBaseA;
    public int fusion_CoinBaseS;
    public int fusion_CoinBaseSS;
    public int evolve_ReleaseLevel;
    public int fusion_ReleaseLevel;
    public int fusion_RankUnlimited;
    public int ticket_SupportUser;
    public int quest_RescueLimit;
    public int map_CreateCost;
    public int map_CopyCost;
    public int map_SupplyCost;
    public int map_SupplyPlayCount;
    public int map_GrowCost;
    public int map_PlayCountLimit;
    public int map_CreateLimit;
    public int map_FriendMapPlayLimit;
    public int map_FriendMapPlayCost;
    public int map_CreateCoinBase;
    public int map_CreateGaugeLimit;
    public int map_CreateGaugeHeal;
    public int map_GrowMag;
    public int map_PlayerMag;
    public int map_ExpMag;
    public int map_CoinMag;
    public int map_EndFloorToRecommendLvPercent;
    public bool map_IsEnableScore;
    public bool map_IsEnableScoreRanking;
    public int map_ReincarnateMinLevel;
    public bool map_ReincarnateCopy;
    public int map_ReincarnateCost;
    public int map_ReincarnateCoinBase;
    public int map_ReincarnateCountMax;
    public bool map_ReincarnateCoinGaugeLink;
    public bool map_ReincarnateCoinEnable;
    public bool techquest_IsEnable;
    public int techquest_StairsHpHealPer;
    public int techquest_StairsApHealPer;
    public bool techquest_IsEnableExpGap;
    public int techquest_ExpGapLeaderPermil;
    public int techquest_ExpGapSubMemberPermil;
    public int techquest_ExpGapOneLvPermill;
    public int[] techquest_ExpGapLvDiffPermilMinMax;
  }
  /// <summary>
  /// The type actually built and exposed as Settings. It adds no members, so every value comes from
  /// the base class fields.
  /// </summary>
  public class SettingsModel : SettingsBaseModel { }


  /// <summary>
  /// Kept sorted by key. Clear replaces it, so records from an earlier import do not remain.
  /// </summary>
  IDictionary<string, SettingMasterModel> SettingMasters { get; set; }
  /// <summary>
  /// Null until ImportSettings has run at least once.
  /// </summary>
  public SettingsModel Settings { get; private set; }

  protected override void Awake()
  {
    base.Awake();
    // Starts with an empty dictionary so Get works before any import.
    Clear();
  }

  void Clear()
  {
    SettingMasters = new SortedDictionary<string, SettingMasterModel>();
  }

  public void Import(MasterAllResult masters)
  {
    // Clearing first makes Import a full replacement.
    Clear();
    ImportSettings(masters.settings);
  }

  /// <summary>
  /// Adds to the current dictionary without clearing it, so calling this directly merges with
  /// earlier records, while Import clears first. The typed model is then rebuilt from the whole
  /// dictionary.
  /// </summary>
  public void ImportSettings(SettingMasterBaseModel[] models)
  {
    foreach (var model in models)
    {
      SettingMasters.AddWithAssertUnique(model.keyStr, new SettingMasterModel(model));
    }

    {
      // 持ち方に自信がなく、網羅性もあるため、リフレクションで実装する。
      //
      // 1. レコードを持つクラスを作る
      // 2. リフレクションでフィールド情報を得る
      // 3. フィールド情報に基づき、型情報と、フィールド名に基づきsetting_tableの値を取得し、設定し、レコードを構築する。
      var model = new SettingsModel();
      {
        // GetFields() returns public fields, and every field of SettingsBaseModel is a public
        // instance field.
        var fields = typeof(SettingsBaseModel).GetFields();
        {
          var sb = new StringBuilder();
          foreach (var field in fields)
          {
            // Supported types are string, bool, int, long, float, int[], float[] and DateTime. A
            // field of any other type is skipped and keeps its default.
            var type = field.FieldType;
            if (type == typeof(string))
            {
              var value = GetString(field.Name);
              field.SetValue(model, value);
            }
            else if (type == typeof(bool))
            {
              var value = GetBool(field.Name);
              field.SetValue(model, value);
            }
            else if (type == typeof(int))
            {
              // For example, root_UnitBoxMax is an int, so GetInt("root_UnitBoxMax") parses that
              // record's string with 0 as the fallback.
              var value = GetInt(field.Name);
              field.SetValue(model, value);
            }
            else if (type == typeof(long))
            {
              var value = GetLong(field.Name);
              field.SetValue(model, value);
            }
            else if (type == typeof(float))
            {
              var value = GetFloat(field.Name);
              field.SetValue(model, value);
            }
            else if (type == typeof(int[]))
            {
              var value = GetIntArray(field.Name);
              field.SetValue(model, value);
            }
            else if (type == typeof(float[]))
            {
              var value = GetFloatArray(field.Name);
              field.SetValue(model, value);
            }
            else if (type == typeof(DateTime))
            {
              // ParseExact throws for a null or wrongly formatted string, so unlike the other
              // types this one has no fallback value.
              var value = GetDateTime(field.Name);
              field.SetValue(model, value);
            }
            sb.AppendLine("" + field.Name + " = " + field.GetValue(model) + "");
          }

          // Assigned only after every field is filled, so readers never see a half-built model. A
          // throw inside the loop leaves the previous Settings in place.
          Settings = model;
        }
      }
    }
  }


  /// <summary>
  /// For an absent key, a new record carrying only the key is stored, so later lookups of that key
  /// return the same placeholder and the typed getters see its default prmStr.
  /// </summary>
  public SettingMasterModel Get(string key)
  {
    var model = SettingMasters.GetOrNullWithAssert(key, "m_settings.key_str");
    if (model == null)
    {
      model = new SettingMasterModel();
      model.keyStr = key;
      SettingMasters[key] = model;
    }
    return model;
  }

  /// <summary>
  /// Expects exactly: four-digit year, month, day joined by hyphens, a space, then 24-hour hours,
  /// minutes and seconds joined by colons.
  /// </summary>
  public DateTime GetDateTime(string key)
  {
    // datetime:datetime-closeDate:2016-10-05 18:00:10
    // datetimeをDateTimeにするには、yyyy-MM-dd HH:mm:ssにすればうまくくみとれる
    var str = GetString(key);
    // The invariant culture keeps parsing independent of the device's locale.
    var ret = DateTime.ParseExact(str, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); // カルチャに依存しないものを使う
    return ret;
  }

  /// <summary>
  /// Every typed getter reads through here, so each can add a placeholder record via Get.
  /// </summary>
  public string GetString(string key)
  {
    return Get(key).prmStr;
  }

  /// <summary>
  /// 0 is the fallback handed to StringHelper when the string cannot be read as an int.
  /// </summary>
  public int GetInt(string key)
  {
    return StringHelper.GetIntOr(GetString(key), 0);
  }

  /// <summary>
  /// 0 is the fallback for long values.
  /// </summary>
  public long GetLong(string key)
  {
    return StringHelper.GetLongOr(GetString(key), 0);
  }

  /// <summary>
  /// 0.0f is the fallback for float values.
  /// </summary>
  public float GetFloat(string key)
  {
    return StringHelper.GetFloatOr(GetString(key), 0.0f);
  }

  public int[] GetIntArray(string key)
  {
    return StringHelper.GetIntArrayOr(GetString(key), EmptyCollections<int>.Array);
  }

  public float[] GetFloatArray(string key)
  {
    return StringHelper.GetFloatArrayOr(GetString(key), EmptyCollections<float>.Array);
  }

  /// <summary>
  /// false is the fallback for bool values.
  /// </summary>
  public bool GetBool(string key)
  {
    return StringHelper.GetBoolOr(GetString(key), false);
  }

  /// <summary>
  /// These properties sit outside SettingsBaseModel, so ImportSettings never fills them. They hold
  /// whatever is assigned through their setters.
  /// </summary>
  public string appDlUrl { get; set; }
  public string appReviewUrl { get; set; }
  public string abVersion { get; set; }
  public string supportMailAddress { get; set; }
  public string supportMailSubject { get; set; }
  public string supportMailBody { get; set; }
  public bool isEnableApiCacheAvoidQuery { get; set; }
  public string closeTitle { get; set; }      // 呼び出し側で$CLOSE_DATEを置換して使用する
  public string closeBody { get; set; }
  public bool closeFlag { get; set; }

}
