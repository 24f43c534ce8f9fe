/*
 * Keeps the game's persistent data in PlayerPrefs as JSON strings, in five stores: system
 * settings, asset bundle checksums, general player data, the pending request id and mini game
 * data. Each store's Load method reads its key through the shared generic Load<T>. Load<T> turns
 * every read, parse or callback failure into a SaveDataException for the caller's error handler,
 * and each store then falls back to a default or fresh model. Save methods serialise the current
 * model back under the same key. The models stay null until their Load runs, and LoadAll runs all
 * the loads in a fixed order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SaveManager : SingletonMonoBehaviour<SaveManager>
{
  /// <summary>
  /// Key used by the older save format. Load moves any data found here to GeneralSaveDataName and
  /// then deletes this key.
  /// </summary>
  const string OldGeneralSaveDataName = "savedata";
  SystemSaveDataModel systemSaveData;
  SaveDataModel saveData;
  AssetBundleSaveDataModel assetBundleSaveData;
  RequestSaveDataModel reqSaveData;
  MiniGameSaveDataModel miniGameSaveData;
  /// <summary>
  /// Only the general and request stores take the host-key prefix, so those two are kept apart per
  /// host key while the other stores are shared.
  /// </summary>
  string SystemSaveDataName { get { return CreateSaveDataName("system", false); } }
  string GeneralSaveDataName { get { return CreateSaveDataName("general", true); } }
  string AssetBundleSaveDataName { get { return CreateSaveDataName("ab", false); } }
  string RequestSaveDataName { get { return CreateSaveDataName("req", true); } }
  string MiniGameSaveDataName { get { return CreateSaveDataName("minigame", false); } }   // v1.1でのみ使用する。v1.2以降は廃止予定。
  /// <summary>
  /// With isUseHostKey set, "general" becomes "prd_general" in non-debug builds, or the debug host
  /// key plus "_general" when BuildFlags.DEBUG is set. Without it, baseName is returned unchanged.
  /// </summary>
  string CreateSaveDataName(string baseName, bool isUseHostKey)
  {
    var hostKey = "prd";
    if (BuildFlags.DEBUG)
    {
      hostKey = DebugManager.Instance.HostKey;
    }
    string saveName = string.Empty;
    if (isUseHostKey)
    {
      saveName = string.Format("{0}_{1}", hostKey, baseName);
    }
    else
    {
      saveName = baseName;
    }
    return saveName;
  }
  // ========================
  // サーバから取得・展開され
  // アプリが値を変更する
  public SaveDataModel SaveData { get { return saveData; } }
  /// <summary>
  /// Callers set this after changing SaveData. SaveIfDirty writes only while it is true, and Save
  /// clears it.
  /// </summary>
  public bool IsDirtySaveData { get; set; }
  /// <summary>
  /// Same scheme for the asset bundle store, cleared by SaveAssetBundle after the write.
  /// </summary>
  public bool IsDirtyAbSaveData { get; set; }
  public AssetBundleSaveDataModel AsssetBundleSaveData { get { return assetBundleSaveData; } }
  public RequestSaveDataModel RequestSaveData { get { return reqSaveData; } }
  public SystemSaveDataModel SystemSaveData { get { return systemSaveData; } }
  public MiniGameSaveDataModel MiniGameSaveData { get { return miniGameSaveData; } }   // v1.1でのみ使用する。v1.2以降は廃止予定。

  public void SaveIfDirty()
  {
    if (!IsDirtySaveData) return;
    Save();
  }

  public void Save()
  {
    IsDirtySaveData = false;
    SaveByJson(GeneralSaveDataName, saveData);
  }

  public void Load()
  {
    // PlayerPrefs.GetString returns an empty string for a missing key, so an absent or empty old
    // key skips migration.
    var hasKey = !string.IsNullOrEmpty(PlayerPrefs.GetString(OldGeneralSaveDataName));
    if (hasKey)
    {
      Load<SaveDataModel>(OldGeneralSaveDataName, sd =>
      {
        if (sd.version != Constants.SAVEDATA_VERSION)
        {
          // Load<T> catches a throw from this callback and routes it to the error handler, so a
          // version mismatch on the old key resets the data to defaults.
          throw new Exception("version not eq. version:" + sd.version);
        }
        // セーブデータのロードのあとAcceptを呼んでもよいのはここだけ
        saveData = sd;
      },
      ex =>
      {
        ClearSaveData();
      });
      // セーブデータのロードのあとAcceptを呼んでもよいのはここだけ
      Save();
      PlayerPrefs.DeleteKey(OldGeneralSaveDataName);
    }
    Load<SaveDataModel>(GeneralSaveDataName, sd =>
    {
      if (sd.version != Constants.SAVEDATA_VERSION)
      {
        // A mismatch reaches the error handler with the JSON text attached, so the older model
        // shapes below are tried instead of a reset.
        throw new Exception("version not eq. version:" + sd.version);
      }
      // Older saves may lack these arrays; empty arrays replace null.
      if (sd.theaterStories == null)
      {
        sd.theaterStories = new PlayerTheaterStoryBaseModel[0];
      }
      if (sd.homeEventBannerViewTime == null)
      {
        sd.homeEventBannerViewTime = new EventBannerSaveModel[0];
      }
      if (!ListHelper.IsNullOrEmpty(sd.ingameProgresses))
      {
        foreach (var progress in sd.ingameProgresses)
        {
          progress.OnLoad();
        }
      }
      // セーブデータのロードのあとAcceptを呼んでもよいのはここだけ
      saveData = sd;
    },
    ex =>
    {
      // An empty jsonStr means the key was missing or blank, so defaults are saved. Non-empty text
      // means it failed to parse or failed the checks above.
      if (string.IsNullOrEmpty(ex.jsonStr))
      {
        ClearSaveData();
      }
      else
      {
        // Fallback chain: the same text is parsed as SaveDataBase2Model, then as
        // SaveDataBase1Model, and converted by the matching CreateSaveDataFrom method.
        Load<SaveDataBase2Model>(GeneralSaveDataName, sdBase2 =>
        {
          // セーブデータのロードのあとAcceptを呼んでもよいのはここだけ
          saveData = SaveDataModel.CreateSaveDataFromBase2(sdBase2);
        },
        ex2 =>
        {
          Load<SaveDataBase1Model>(GeneralSaveDataName, sdBase1 =>
          {
            // セーブデータのロードのあとAcceptを呼んでもよいのはここだけ
            saveData = SaveDataModel.CreateSaveDataFromBase1(sdBase1);
          },
          ex3 =>
          {
            // セーブデータのロードのあとAcceptを呼んでもよいのはここだけ
            saveData = SaveHelper.SaveDataDefault;
            // When every shape fails, the default model is set but not saved. The rethrown
            // exception leaves Load, so OnLoadGeneralSaveData below is not reached.
            throw ex3;
          });
        });
      }
    });
    // ロード後にSaveData関連へ共通の書き込み処理を入れる必要がある場合、ここに記録する
    GameRuleManager.Instance.OnLoadGeneralSaveData(saveData);
  }

  /// <summary>
  /// A missing or empty key gives an exception with empty JSON and no inner exception. A parse or
  /// onComplete failure carries the JSON text and the cause, and any other exception is wrapped
  /// with empty JSON. onComplete runs inside the try, so its exceptions count as load errors.
  /// </summary>
  void Load<T>(
      string name,
      Action<T> onComplete,
      Action<Exceptions.SaveDataException> onError)
  {
    try
    {
      var jsonStr = PlayerPrefs.GetString(name);
      if (string.IsNullOrEmpty(jsonStr))
      {
        throw new Exceptions.SaveDataException(name, string.Empty, null);
      }
      try
      {
        var saveDataGet = LitJson.JsonMapper.ToObject<T>(jsonStr);
        onComplete(saveDataGet);
      }
      catch (Exception e)
      {
        throw new Exceptions.SaveDataException(name, jsonStr, e);
      }
    }
    catch (Exception e)
    {
      // A SaveDataException thrown above is passed on as is, not wrapped again.
      var saveDataException = e as Exceptions.SaveDataException;
      if (saveDataException == null)
      {
        saveDataException = new Exceptions.SaveDataException(name, string.Empty, e);
      }
      onError(saveDataException);
    }
  }

  public void RemoveSaveData()
  {
    PlayerPrefs.DeleteKey(GeneralSaveDataName);
  }

  // デバッグ用
  public void RemoveSystemSaveDataForDebug()
  {
    PlayerPrefs.DeleteKey(SystemSaveDataName);
  }

  /// <summary>
  /// Persists the defaults at once so the next load reads a valid record.
  /// </summary>
  void ClearSaveData()
  {
    // セーブデータのロードのあとAcceptを呼んでもよいのはここだけ
    saveData = SaveHelper.SaveDataDefault;
    Save();
  }

  /// <summary>
  /// Valid only after Load has set saveData.
  /// </summary>
  public string GetUuid()
  {
    return saveData.uuid;
  }

  // ========================
  // AssetBundle

  public void SaveAssetBundleIfDirty()
  {
    if (!IsDirtyAbSaveData) return;
    SaveAssetBundle();
  }

  public void SaveAssetBundle()
  {
    var jsonStr = JsonHelper.ToJson(assetBundleSaveData);
    PlayerPrefs.SetString(AssetBundleSaveDataName, jsonStr);
    IsDirtyAbSaveData = false;
  }

  public void RemoveAssetBundleSaveData()
  {
    PlayerPrefs.DeleteKey(AssetBundleSaveDataName);
  }

  // セーブデータのロードのあとAcceptを呼んでもよいのはここだけ
  public void LoadAssetBundle()
  {
    Load<AssetBundleSaveDataModel>(AssetBundleSaveDataName, sd =>
    {
      // セーブデータのロードのあとAcceptを呼んでもよいのはここだけ
      assetBundleSaveData = sd;
    },
    ex =>
    {
      // セーブデータのロードのあとAcceptを呼んでもよいのはここだけ
      assetBundleSaveData = new AssetBundleSaveDataModel();
      // Keeps crc32Values non-null after a failed load.
      assetBundleSaveData.crc32Values = new Dictionary<string, uint>();
    });
  }

  // ========================
  // Request Termination
  public void FinishRequest()
  {
    // In debug builds with isSkipFinishRequest set, the pending request id stays saved.
    if (BuildFlags.DEBUG && SubInstanceOf<GameRuleManager, ConfigModel>.Instance.isSkipFinishRequest)
    {
      return; // 通信をスキップするフラグが立っている場合はリクエストの記録を消さない
    }
    // Zero means no pending request, which HasIncompletedRequest checks. The cleared state is
    // written at once.
    reqSaveData.requestId = 0;
    SaveRequest();
  }

  public bool HasIncompletedRequest()
  {
    return reqSaveData.requestId != 0;
  }

  /// <summary>
  /// Written immediately, so a request not yet finished is still found by the next LoadRequest.
  /// </summary>
  public void SaveRequest(int requestId)
  {
    reqSaveData.requestId = requestId;
    SaveRequest();
  }

  public void SaveRequest()
  {
    var jsonStr = JsonHelper.ToJson(reqSaveData);
    PlayerPrefs.SetString(RequestSaveDataName, jsonStr);
  }

  // セーブデータのロードのあとAcceptを呼んでもよいのはここだけ
  public void LoadRequest()
  {
    Load<RequestSaveDataModel>(RequestSaveDataName, sd =>
    {
      // セーブデータのロードのあとAcceptを呼んでもよいのはここだけ
      reqSaveData = sd;
    },
    ex =>
    {
      // セーブデータのロードのあとAcceptを呼んでもよいのはここだけ
      reqSaveData = new RequestSaveDataModel();
    });
  }

  void SaveByJson<T>(string saveDataName, T saveData)
  {
    var jsonStr = JsonHelper.ToJson(saveData);
    PlayerPrefs.SetString(saveDataName, jsonStr);
  }

  // ========================
  // SystemSave
  public void LoadSystem()
  {
    Load<SystemSaveDataModel>(SystemSaveDataName, sd =>
    {
      // セーブデータのロードのあとAcceptを呼んでもよいのはここだけ
      systemSaveData = sd;
    },
    ex =>
    {
      // セーブデータのロードのあとAcceptを呼んでもよいのはここだけ
      systemSaveData = SaveHelper.SystemSaveDataDefault;
    });
  }

  public void SaveSystem()
  {
    SaveByJson(SystemSaveDataName, systemSaveData);
  }

  // ========================
  // MiniGameSaveData

  // v1.1でのみ使用する。v1.2以降は廃止予定。
  public void SaveMiniGame()
  {
    var jsonStr = JsonHelper.ToJson(miniGameSaveData);
    PlayerPrefs.SetString(MiniGameSaveDataName, jsonStr);
  }

  // v1.1でのみ使用する。v1.2以降は廃止予定。
  // セーブデータのロードのあとAcceptを呼んでもよいのはここだけ
  public void LoadMiniGame()
  {
    Load<MiniGameSaveDataModel>(MiniGameSaveDataName, sd =>
    {
      // セーブデータのロードのあとAcceptを呼んでもよいのはここだけ
      miniGameSaveData = sd;
    },
    ex =>
    {
      miniGameSaveData = new MiniGameSaveDataModel();
    });
  }

  /// <summary>
  /// Order: system, asset bundle, general (which also notifies GameRuleManager), request, then mini
  /// game.
  /// </summary>
  public void LoadAll()
  {
    LoadSystem();
    LoadAssetBundle();
    Load();
    LoadRequest();
    // MiniGameSaveData の LoadAll は v1.1でのみ使用する。v1.2以降は廃止予定。
    LoadMiniGame();
  }

}
