using LitJson;
using Extensions;
using UnityEngine;
using System;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UniRx;
using System.Text.RegularExpressions;


// WWW関連の処理
public static class WWWHelper
{
    public const string SET_COOKIE = "SET-COOKIE";
    public const string COOKIE = "COOKIE";

    public static readonly int ParallelDownloadNum = 2;

    /// <summary>
    /// ユーザーIDの取得
    /// </summary>
    public static int GetUid()
    {
        var gameRuleManager = SingletonMonoBehaviour<GameRuleManager>.Instance;
        return gameRuleManager.Uid;
    }


    /// <summary>
    /// サーバーURLの生成
    /// </summary>
    public static string UrlGenerator(string api)
    {
        var manager = SingletonMonoBehaviour<WWWManager>.Instance;
        return manager.MakeUrl(api);
    }

    /// <summary>
    /// wwwError 文字列からHttpエラーコードを取得する
    /// </summary>
    /// <returns>取得できなかった場合は、defaultValueを返却する</returns>
    public static int GetHttpStatusCodeFromWWWError(string wwwError, int defaultValue = -1)
    {
        // ^(?<code>\d\d\d) 

        var match = wwwErrorRegix.Match(wwwError);
        if (!match.Success)
        {
            return defaultValue;
        }
        var strCode = match.Groups["code"].ToString();
        return strCode.GetIntOr(defaultValue);
    }
    static Regex wwwErrorRegix = new Regex(@"^(?<code>\d\d\d).*");

    /// <summary>
    /// AssetBundleのURL生成
    /// </summary>
    public static string AssetBundleUrlGenerator(AssetBundleModel assetBundleModel)
    {
        if (assetBundleModel.IsLocalData)
        {
            StringBuilder path = new StringBuilder();
            path.Append(AssetBundleHelper.StreamingAssetsPath);
            path.Append(PlatformHelper.PlatformRuntimeShortName);
            path.Append("00_");
            path.Append(assetBundleModel.id);
            path.Append(".unity3d");
            return path.ToString();
        }

        var manager = SingletonMonoBehaviour<WWWManager>.Instance;
        return manager.MakeAssetBundleUrl(assetBundleModel.id, assetBundleModel.ver);
    }

    /// <summary>
    /// リクエストヘッダの取得
    /// </summary>
    public static Dictionary<string, string> GetRequestHeaders()
    {
        return SingletonMonoBehaviour<WWWManager>.Instance.RequestHeaders;
    }

    /// <summary>
    /// Headersの解析と処理
    /// </summary>
    public static void ParseHeaders(Dictionary<string, string> headers)
    {
        if (headers == null)
        {
            return;
        }

        if (headers.ContainsKey(SET_COOKIE))
        {
            string cookies = string.Empty;

            string delim = string.Empty;

            string[] strs = headers[SET_COOKIE].ToString().Split(new string[] { "; " }, StringSplitOptions.None);

            for (int i = 0, n = strs.Length; i < n; ++i)
            {
                // 先頭部分の一致は無視
                if (strs[i].ToLower().StartsWith("path="))
                {
                    continue;
                }

                // "="が存在しない場合は処理しない
                string[] params_sp = strs[i].Split(new string[] { "=" }, StringSplitOptions.None);
                if (params_sp.Length <= 1)
                {
                    continue;
                }

                // value部分が空の場合は処理しない
                //   何らかのmiddlewareがサーバーで"";の様な他の方法を取っていると、expireが過去日時の設定で無効な値を差し替えてくれるため
                //   その他、httpd.confへの設定で表示を抑制されているかもしれない。
                if (string.IsNullOrEmpty(params_sp[1]))
                {
                    continue;
                }

                cookies = cookies + delim + strs[i];
                delim = "; ";
            }
            if (0 < cookies.Length)
            {
                SingletonMonoBehaviour<WWWManager>.Instance.RequestHeaders[COOKIE] = cookies;
            }
            else
            {
                SingletonMonoBehaviour<WWWManager>.Instance.RequestHeaders.Remove(COOKIE);
            }
        }
    }

    /// <summary>
    /// iniファイルのリクエスト
    /// </summary>
    /// <returns>The INI file request.</returns>
    public static IObservable<IniFileModel> RequestIniFile()
    {
        return CommonRequestWithRetryAndCancelStream<IniFileOperation, IniFileModel>(ope =>
        {
            ope.Setup();
        });
    }

    /// <summary>
    /// ログイン
    /// </summary>
    public static IObservable<LoginOperationResult> RequestLogin(string uuid)
    {
        return CommonRequestWithRetryAndCancelStream<LoginOperation, LoginOperationResult>(ope =>
        {
            ope.Setup(uuid);
        });
    }

    public static IObservable<MasterAllResult> RequestMaster(int masterDataType)
    {
        return CommonRequestWithRetryStream<MasterOperation, MasterAllResult>(op =>
        {
            op.Setup(masterDataType);
        }).Do(result =>
        {
        });
    }

    /// <summary>
    /// マスター指定取得
    /// </summary>
    public static IObservable<MasterAllResult> RequestMasterAll()
    {
        return CommonRequestWithRetryStream<MasterAllOperation, MasterAllResult>(op =>
        {
            op.Setup();
        }).Do(result =>
        {
        });
    }

    /// <summary>
    /// ユーザーデータの取得
    /// </summary>
    /// <returns></returns>
    public static IObservable<UserLoadModel> RequestUserData()
    {
        return CommonRequestWithRetryStream<PlayerOperation, PlayerOperationResult>(ope =>
        {
            ope.Setup();
        }).Select(r => r.player);
    }

    public static IObservable<Unit> RequestDeckSaveAll(int deckId, long[][] decks)
    {
        return CommonRequestWithRetryAndCancelStream<DeckSaveAllOperation, WWWModel>(ope =>
        {
            ope.Setup(deckId, decks);
        }).Select(_ => Unit.Default);
    }


    /// <summary>
    /// ユニット合成
    /// </summary>
    public static IObservable<UnitCompoundResultModel> RequestCompound(long baseUid, long[] materialUids)
    {
        return CommonRequestWithRetryAndCancelStream<CompoundOperation, UnitCompoundResultModel>(ope =>
        {
            ope.Setup(baseUid, materialUids);
        }).Do(ret =>
        {
            SingletonMonoBehaviour<UserManager>.Instance.User.coin = ret.coin;
            var unit = SingletonMonoBehaviour<UserManager>.Instance.User.GetUnit(baseUid);
            unit.level = ret.lv;
            unit.exp = ret.exp;
            SingletonMonoBehaviour<UserManager>.Instance.User.RemoveUnits(materialUids);
        });
    }

    /// <summary>
    /// お気に入りフラグ更新
    /// </summary>
    public static IEnumerator RequestSetFavorite(long id, int isFavorite, Action<WWWModel> whenSuccess)
    {
        return CommonRequestWithRetry<SetFavoriteOperation, WWWModel>(ope =>
        {
            ope.Setup(id, isFavorite);
        }, whenSuccess);
    }

    /// <summary>
    /// 融合
    /// </summary>
    public static IObservable<UnitFusionResultModel> RequestFusion(long baseUid, long materialUid, int slot)
    {
        return CommonRequestWithRetryAndCancelStream<FusionOperation, UnitFusionResultModel>(ope =>
        {
            ope.Setup(baseUid, materialUid, slot);
        }).Do(res =>
        {
            SingletonMonoBehaviour<UserManager>.Instance.User.coin = res.coin;
            UnitHelper.RemoveUnit(materialUid);
            var base_unit = UnitHelper.GetUnit(baseUid);
            base_unit.SetFused(slot);
        });
    }

    /// <summary>
    /// 進化
    /// </summary>
    public static IObservable<Unit> RequestEvolve(long baseUid, int recipeId)
    {
        return CommonRequestWithRetryAndCancelStream<EvolveOperation, UnitEvolveResultModel>(ope =>
        {
            ope.Setup(baseUid, recipeId);
        }).Select(res =>
        {
            var stat = SingletonMonoBehaviour<UserManager>.Instance.User.GetUnit(baseUid);
            stat.unitId = res.unit.unitId;
            stat.level = res.unit.level;
            stat.exp = res.unit.exp;
            SingletonMonoBehaviour<UserManager>.Instance.User.coin = res.coin;
            foreach (var item in res.items)
            {
                SingletonMonoBehaviour<UserManager>.Instance.User.SetItemCount(item.itemId, item.count);
            }

            SingletonMonoBehaviour<UserManager>.Instance.User.SetUnitStats(stat.unitId, Types.UnitStats.Owned);

            return Unit.Default;
        });
    }

    /// <summary>
    /// 売却
    /// </summary>
    public static IObservable<Unit> RequestSell(long[] uids)
    {
        return CommonRequestWithRetryAndCancelStream<SellOperation, UnitSellResultModel>(ope =>
        {
            ope.Setup(uids);
        }).Do(ret =>
        {
            SingletonMonoBehaviour<UserManager>.Instance.User.coin = ret.coin;
            SingletonMonoBehaviour<UserManager>.Instance.User.RemoveUnits(uids);
        }).Select(_ => Unit.Default);
    }

    /// <summary>
    /// イズン変換
    /// </summary>
    public static void RequestEmbody(long[] uids, Action whenSuccess, Action<Types.ResponseCode> whenFailed, bool retry)
    {
        if (retry)
        {
            SingletonMonoBehaviour<OperationManager>.Instance.ResumeOperation();
            return;
        }

        var op = WWWManager.GetOperation<EmbodyOperation>();
        op.Setup(uids);
        Action when_complete = null;
        SingletonMonoBehaviour<WWWManager>.Instance.AddOperation(op, op2 =>
        {
            var result = (WWWModel)op2.GetResult();
            SingletonMonoBehaviour<UserManager>.Instance.User.EmbodyUnits(uids);
            when_complete = () =>
            {
                if (whenSuccess != null)
                {
                    whenSuccess();
                }
            };
        });

        SingletonMonoBehaviour<OperationManager>.Instance.StartOperation(() =>
        {
            Util.Invoke(when_complete);
        }, (errorCode, op2) =>
        {
            if (whenFailed != null)
            {
                whenFailed(errorCode);
            }
        });
    }

    public static void RequestEmbody(long uid, Action whenSuccess, Action<Types.ResponseCode> whenFailed, bool retry)
    {
        RequestEmbody(new long[] { uid }, whenSuccess, whenFailed, retry);
    }

    /// <summary>
    /// スタミナ回復
    /// </summary>
    public static void RequestRecoverStamina(bool isGem, Action whenSuccess)
    {
        RequestWithRetry<RecoverStaminaOperation, ItemOperation.ItemResultModel>(ope =>
        {
            ope.Setup(isGem);
        }, res =>
        {
            SingletonMonoBehaviour<UserManager>.Instance.RecoverStamina();
            SingletonMonoBehaviour<UserManager>.Instance.User.SetItemCount(res.items);
            Util.Invoke(whenSuccess);
        });
    }

    /// <summary>
    /// ガチャ一覧
    /// </summary>
    public static IEnumerator RequestGachaLineup(int gid, Action<GachaLineupOperationResult> whenSuccess)
    {
        return CommonRequestWithRetry<GachaLineupOperation, GachaLineupOperationResult>(ope =>
        {
            ope.Setup(gid);
        }, res =>
        {
            whenSuccess(res);
        });
    }

    /// <summary>
    /// ガチャ実施
    /// </summary>
    public static IObservable<GachaDrawOperationResult> RequestGachaDraw(int gid, int gnum)
    {
        return CommonRequestWithRetryAndCancelStream<GachaDrawOperation, GachaDrawOperationResult>(ope =>
        {
            ope.Setup(gid, gnum);
        });
    }

    /// <summary>
    /// クエストリスト
    /// </summary>
    public static IObservable<QuestList.ListOperationResult> RequestQuestList()
    {
        return CommonRequestWithRetryAndCancelStream<QuestListOperation, QuestList.ListOperationResult>(ope =>
        {
            ope.Setup();
        });
    }

    /// <summary>
    /// クエスト開始
    /// </summary>
    /// <returns></returns>
    public static IObservable<QuestIngameConcepts.StartOperationResult> RequestQuestStart(int questId, int friendId, int deckId, int rescueId, int rescueDeck, byte debug)
    {
        return CommonRequestWithRetryStream<QuestStartOperation, QuestIngameConcepts.StartOperationResult>(ope =>
        {
            ope.Setup(questId, friendId, deckId, rescueId, rescueDeck, debug);
        });
    }

    // クエストスキップ
    /// <summary>
    /// クエストスキップ
    /// </summary>
    /// <returns></returns>
    public static IObservable<QuestResult.ResultOperationResult> RequestQuestSkip(int questId, int friendId, int deckId, int rescueId, int rescueDeck, QuestList.FriendModel supporter, int skipItemId, Byte debug)
    {
        return CommonRequestWithRetryStream<QuestSkipOperation, QuestResult.ResultOperationResult>(ope =>
        {
            ope.Setup(questId, friendId, deckId, rescueId, rescueDeck, supporter, skipItemId, debug);
        });
    }

    /// <summary>
    /// クエストリスタート
    /// </summary>
    public static IObservable<QuestIngameConcepts.StartOperationResult> RequestQuestRestart(int deckId, bool isNeedData)
    {
        return CommonRequestWithRetryStream<QuestRestartOperation, QuestIngameConcepts.StartOperationResult>(ope =>
        {
            ope.Setup(deckId, isNeedData);
        });
    }

    /// <summary>
    /// クエスト結果
    /// </summary>
    public static IObservable<QuestResult.ResultOperationResult> RequestQuestResult(QuestResult.ResultOperationRequest block, QuestResult.SectorResultOperationRequest sector, int deckId)
    {
        return CommonRequestWithRetryAndCancelStream<QuestResult.ResultOperation, QuestResult.ResultOperationResult>(ope =>
        {
            ope.Setup(block, sector, deckId);
        });
    }

    /// <summary>
    /// クエスト失敗結果
    /// </summary>
    public static IObservable<QuestResult.ResultOperationResult> RequestQuestFailResult(QuestResult.SectorResultOperationRequest req, int deckId)
    {
        return CommonRequestWithRetryStream<QuestResult.FailResultOperation, QuestResult.ResultOperationResult>(ope =>
        {
            ope.Setup(req, deckId);
        });
    }

    // クエスト結果 - 継続
    /// <summary>
    /// クエスト結果 - 継続
    /// </summary>
    public static IObservable<QuestContinueOperationResult> RequestQuestContinue(int deckId, int beforeGem)
    {
        return CommonRequestWithRetryStream<QuestContinueOperation, QuestContinueOperationResult>(ope =>
        {
            ope.Setup(deckId, beforeGem);
        });
    }

    /// <summary>
    /// クエスト結果 - 救援
    /// </summary>
    public static IObservable<QuestRescueOperationResult> RequestQuestRescue(int deckId)
    {
        return CommonRequestWithRetryStream<QuestRescueOperation, QuestRescueOperationResult>(ope =>
        {
            ope.Setup(deckId);
        });
    }

    /// <summary>
    /// クエスト中断
    /// </summary>
    /// <param name="deckId"></param>
    /// <returns></returns>
    public static IObservable<WWWModel> RequestQuestReset(int deckId)
    {
        return CommonRequestWithRetryStream<QuestResetOperation, WWWModel>(ope =>
        {
            ope.Setup(deckId);
        });
    }

    public static IObservable<QuestIngameConcepts.StartOperationResult> RequestMapStart(int friendId, int deckId, long mapId, int sector, int grow, int debug)
    {
        return CommonRequestWithRetryStream<MapOperation.MapStartOperation, MapOperation.MapStartResult>(ope =>
        {
            ope.Setup(friendId, deckId, mapId, sector, grow, debug);
        }).Select(res =>
        {
            return StringHelper.isNullOrEmpty(res.textViewMessage) ? QuestDataHelper.Convert(res) : QuestDataHelper.Convert(res.textViewMessage);
        });
    }

    // クエストスキップ
    public static IObservable<QuestResult.ResultOperationResult> RequestMapSkip(int friendId, int deckId, long mapId, int sector, int grow, QuestList.FriendModel supporter, int skipItemId, int debug)
    {
        return CommonRequestWithRetryStream<MapOperation.MapSkipOperation, QuestResult.ResultOperationResult>(ope =>
        {
            ope.Setup(friendId, deckId, mapId, sector, grow, supporter, skipItemId, debug);
        });
    }

    /// <summary>
    /// 首領クエストリスタート
    /// </summary>
    public static IObservable<QuestIngameConcepts.StartOperationResult> RequestMapRestart(int deckId, bool isNeedData)
    {
        return CommonRequestWithRetryStream<MapOperation.MapRestartOperation, MapOperation.MapStartResult>(ope =>
        {
            ope.Setup(deckId, isNeedData);
        }).Select(res =>
        {
            return StringHelper.isNullOrEmpty(res.textViewMessage) ? QuestDataHelper.Convert(res) : QuestDataHelper.Convert(res.textViewMessage);
        });
    }

    /// <summary>
    /// ==== 首領クエスト ====
    /// </summary>
    public static IEnumerator RequestMapFriendList(Action<MapOperation.MapFriendListResult> whenSuccess)
    {
        return CommonRequestWithRetry<MapOperation.MapFriendListOperation, MapOperation.MapFriendListResult>(ope =>
        {
            ope.Setup();
        }, whenSuccess);
    }
    public static IEnumerator RequestMapFriendMap(int friendId, Action<MapOperation.MapFriendMapResult> whenSuccess)
    {
        return CommonRequestWithRetry<MapOperation.MapFriendMapOperation, MapOperation.MapFriendMapResult>(ope =>
        {
            ope.Setup(friendId);
        }, whenSuccess);
    }

    public static IEnumerator RequestMapCopy(long mapId, Action<MapOperation.MapCopyResult> whenSuccess)
    {
        return CommonRequestWithRetry<MapOperation.MapCopyOperation, MapOperation.MapCopyResult>(ope =>
        {
            ope.Setup(mapId);
        }, whenSuccess);
    }
    public static IEnumerator RequestMapDelete(long mapId, Action<WWWModel> whenSuccess)
    {
        return CommonRequestWithRetry<MapOperation.MapDeleteOperation, WWWModel>(ope =>
        {
            ope.Setup(mapId);
        }, whenSuccess);
    }
    public static IEnumerator RequestMapSupply(long mapId, Action<WWWModel> whenSuccess)
    {
        return CommonRequestWithRetry<MapOperation.MapSupplyOperation, WWWModel>(ope =>
        {
            ope.Setup(mapId);
        }, whenSuccess);
    }
    public static IEnumerator RequestMapCreate(MapOperation.MapCreateRequest req, Action<MapOperation.MapCreateResult> whenSuccess)
    {
        return CommonRequestWithRetry<MapOperation.MapCreateOperation, MapOperation.MapCreateResult>(ope =>
        {
            ope.Setup(req);
        }, whenSuccess);
    }

    public static IObservable<PlayerMapModel> RequestMapGet(long playerMapId)
    {
        return CommonRequestWithRetryStream<MapOperation.MapGetOperation, MapOperation.MapGetResult>(ope =>
        {
            ope.Setup(playerMapId);
        }).Select(res =>
        {
            return res.playerMap;
        });
    }

    /// <summary>
    /// ランキング
    /// </summary>
    public static IObservable<RankingOperation.RankingOperationResult> RequestRanking(RankingViewController.RankingOrder rankingOrder)
    {
        return CommonRequestWithRetryStream<RankingOperation.RankingOperation, RankingOperation.RankingOperationResult>(ope =>
        {
            ope.Setup(rankingOrder);
        });
    }

    /// <summary>
    /// TQスタート
    /// </summary>
    /// <param name="deckId">Deck identifier.</param>
    /// <param name="tqId">Tq identifier.</param>
    public static IObservable<QuestIngameConcepts.StartOperationResult> RequestTechQuestStart(int deckId, int tqId)
    {
        return CommonRequestWithRetryStream<TechQuestOperation.TechQuestStartOperation, TechQuestOperation.TechQuestStartResult>(ope =>
        {
            ope.Setup(deckId, tqId);
        }).Select(res =>
        {
            return StringHelper.isNullOrEmpty(res.textViewMessage) ? QuestDataHelper.Convert(res.sectors) : QuestDataHelper.Convert(res.textViewMessage);
        });
    }

    /// <summary>
    /// TQリスタート
    /// </summary>
    /// <param name="deckId">Deck identifier.</param>
    public static IObservable<QuestIngameConcepts.StartOperationResult> RequestTechquestRestart(int deckId, bool isNeedData)
    {
        return CommonRequestWithRetryStream<TechQuestOperation.TechquestRestartOperation, TechQuestOperation.TechQuestStartResult>(ope =>
        {
            ope.Setup(deckId, isNeedData);
        }).Select(res =>
        {
            return StringHelper.isNullOrEmpty(res.textViewMessage) ? QuestDataHelper.Convert(res.sectors) : QuestDataHelper.Convert(res.textViewMessage);
        });
    }

    /// <summary>
    /// TQリザルト
    /// </summary>
    public static IObservable<TechQuestOperation.TechQuestResult> RequestTechQuestResult(int deckId, TechQuestOperation.TechQuestRequestModel request)
    {
        return CommonRequestWithRetryStream<TechQuestOperation.TechQuestResultOperation, TechQuestOperation.TechQuestResult>(ope =>
        {
            ope.Setup(deckId, request);
        }).Select(r => r);
    }

    /// <summary>
    /// ジェムリスト
    /// </summary>
    public static IObservable<GemMasterModel[]> RequestGemList()
    {
        return CommonRequestWithRetryAndCancelStream<GemListOperation, GemListResult>(ope =>
        {
            ope.Setup();
        }).Select(r => r.gems);
    }

    /// <summary>
    /// プレイヤーイシュー
    /// </summary>
    public static IEnumerator RequestPlayerInheritIssue(Action<PlayerInheritIssueResultModel> whenSuccess)
    {
        return CommonRequestWithRetry<PlayerInheritIssueOperation, PlayerInheritIssueResultModel>(ope =>
        {
            ope.Setup();
        }, whenSuccess);
    }
    /// <summary>
    /// プレイヤー引き継ぎ
    /// </summary>
    public static IEnumerator RequestPlayerInherit(int iid, string icode, Action<WWWModel> whenSuccess)
    {
        return CommonRequestWithRetry<PlayerInheritOperation, WWWModel>(ope =>
        {
            ope.Setup(iid, icode);
        }, whenSuccess);
    }

    public static IObservable<ValidatePurchaseResultModel> RequestValidatePurchaseIos(string productId, string receipt)
    {
        IObservable<ValidatePurchaseResultModel> stream = null;

        if (BuildFlags.UNITY_EDITOR)
        {
            if (receipt.IndexOf("dummyReceipt") == 0)
            {
                const int increaseGem = 120; // test
                var res = new ValidatePurchaseResultModel
                {
                    code = 0,
                    gem = SingletonMonoBehaviour<UserManager>.Instance.User.gem + increaseGem,
                    increaseGem = increaseGem
                };

                stream = Observable.Return(res).Do(_ =>
                 {
                 });
            }
        }

        if (stream == null)
        {
            stream = CommonRequestWithRetryStream<ValidatePurchaseIosOperation, ValidatePurchaseResultModel>(ope =>
            {
                ope.Setup(productId, receipt);
            });
        }
        return stream.Do(res =>
        {
            SingletonMonoBehaviour<UserManager>.Instance.User.gem = res.gem;

            // EEAF計測
            try
            {
                var model = SingletonMonoBehaviour<PurchaseManager>.Instance.GetProduct(productId);
                if (model != null)
                {
                    EeafSdkHelper.PurchaseCPA(model.PriceInt.ToString());
                }
            }
            catch (Exception)
            {
                // なにもしない
            }
        });
    }

    public static IObservable<ValidatePurchaseResultModel> RequestValidatePurchaseAndroid(string productId, string signature, string receipt)
    {
        IObservable<ValidatePurchaseResultModel> stream = null;

        if (BuildFlags.UNITY_EDITOR)
        {
            if (receipt.IndexOf("dummyReceipt") == 0)
            {
                const int increaseGem = 120; // test
                var res = new ValidatePurchaseResultModel
                {
                    code = 0,
                    gem = SingletonMonoBehaviour<UserManager>.Instance.User.gem + increaseGem,
                    increaseGem = increaseGem
                };

                stream = Observable.Return(res).Do(_ =>
                 {
                 });
            }
        }


        if (stream == null)
        {
            stream = CommonRequestWithRetryStream<ValidatePurchaseAndroidOperation, ValidatePurchaseResultModel>(ope =>
            {
                ope.Setup(signature, receipt);
            });
        }

        return stream.Do(res =>
        {
            SingletonMonoBehaviour<UserManager>.Instance.User.gem = res.gem;

            // EEAF計測
            try
            {
                var model = SingletonMonoBehaviour<PurchaseManager>.Instance.GetProduct(productId);
                if (model != null)
                {
                    EeafSdkHelper.PurchaseCPA(model.PriceInt.ToString());
                }
            }
            catch (Exception)
            {
                // なにもしない
            }
        });
    }

    /// <summary>
    /// 劇場データ「既読」情報更新
    /// </summary>
    /// <param name="plStories">Pl stories.</param>
    public static IObservable<Unit> RequestTheaterStoryUpdate(IList<PlayerTheaterStoryBaseModel> plStories)
    {
        if (plStories.Count <= 0)
        {
            return UniRxHelper.ReturnUnitDefault();
        }

        return CommonRequestWithRetryStream<TheaterStoryUpdateOperation, WWWModel>(ope =>
        {
            ope.Setup(plStories);
        }).Select(_ => Unit.Default);
    }

    public static IObservable<Unit> RequestTutorial(int tutorialId)
    {
        return CommonRequestWithRetryStream<TutorialOperation, WWWModel>(ope =>
        {
            ope.Setup(tutorialId);
        }).Select(_ => Unit.Default);
    }

    /// <summary>
    /// RequestTutorialの通信中にエラーが起きた際、ユーザーにエラーを表示すると不穏なため
    /// チュートリアルの通信はサイレントにとる
    /// エラー通信だった場合ログだけ抑止する用の関数
    /// </summary>
    public static  void RequestTutorialSilent(int tutorialId)
    {
        CommonRequest<TutorialSilentOperation, WWWModel>(ope =>
        {
            ope.Setup(tutorialId);
        }, _ =>
        {
        }, _ =>
        {
        }, false);
    }


    /// <summary>
    /// ユニットボックス拡張
    /// </summary>
    public static void RequestBoxExpand(Action<int, int> whenSuccess)
    {
        var old_unit_box = SingletonMonoBehaviour<UserManager>.Instance.User.unitBox;
        var new_unit_box = old_unit_box + SingletonMonoBehaviour<SettingManager>.Instance.Settings.box_ExpandCount;
        RequestWithRetry<BoxExpandOperation, GemResultModel>(ope =>
        {
            ope.Setup(new_unit_box);
        }, res =>
        {
            SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();
            SingletonMonoBehaviour<UserManager>.Instance.User.gem = res.gem;
            SingletonMonoBehaviour<UserManager>.Instance.User.unitBox = new_unit_box;
            Util.Invoke(whenSuccess, old_unit_box, new_unit_box);
        });
    }

    /// <summary>
    /// Opを利用した、リクエストレスポンスを行ったあと、結果の処理を実施することを保証する、
    /// リトライ機能付きのリクエスト
    /// <param>setup実行を行うと通信を行います、完了時、もしくはエラー時にOpから得られた値に対して、successFailedの処理を行ってください</param>
    /// <param>result/errorCodeの値をsetupの代入値に代入してください　リトライ反映できないです</param>
    /// </summary>
    public static void CommonRequest<TOperation, TResult>(Action<TOperation> Setup, Action<TResult> whenSuccess, Action<Types.ResponseCode> whenFailed, bool retry)
            where TOperation : WWWOperation
    {
        if (retry)
        {
            SingletonMonoBehaviour<OperationManager>.Instance.ResumeOperation();
            return;
        }

        var op = WWWManager.GetOperation<TOperation>();
        Setup(op);
        Action when_complete = null;
        SingletonMonoBehaviour<WWWManager>.Instance.AddOperation(op, op2 =>
        {
            var result = (TResult)op2.GetResult();
            when_complete = () =>
            {
                if (whenSuccess != null)
                {
                    whenSuccess(result);
                }
            };
        });

        SingletonMonoBehaviour<OperationManager>.Instance.StartOperation(() =>
        {
            Util.Invoke(when_complete);
        }, (errorCode, op2) =>
        {
            if (whenFailed != null)
            {
                whenFailed(errorCode);
            }
        });
    }

    /// <summary>
    /// プレイヤーデータ削除
    /// </summary>
    public static IEnumerator RequestPlayerDataDelete(Action<WWWModel> whenSuccess)
    {
        return CommonRequestWithRetry<PlayerDataDeleteOperation, WWWModel>(ope =>
        {
            ope.Setup();
        }, whenSuccess);
    }

    /// <summary>
    /// Opを利用した、リクエストレスポンスを行ったあと、結果の処理を実施することを保証する、リトライ機能付きのリクエストです
    /// <param>失敗はここで実行されるのでトースト等の処理を行ってください</param>
    /// </summary>
    public static IEnumerator CommonRequestWithRetry<TOpe, TResult>(Action<TOpe> Setup, Action<TResult> whenSuccess)
        where TOpe : WWWOperation
    {
        return CommonRequestWithRetry<TOpe, TResult>(Setup, whenSuccess, _ => { }, false);
    }

    /// <summary>
    //  Opを利用した、リクエストレスポンスを行ったあと、結果の処理を実施することを保証する、リトライ機能付きのリクエストです
    /// </summary>
    public static IEnumerator CommonRequestWithRetry<TOpe, TResult>(Action<TOpe> Setup, Action<TResult> whenSuccess, Action<Types.ResponseCode> whenFailed, bool canCancel)
        where TOpe : WWWOperation
    {
        var isRetry = false;
        SingletonMonoBehaviour<OverlayManager>.Instance.ShowLoading();
        TResult successResult = default(TResult);
        var responseCode = Types.ResponseCode.Success;
        var isNeedWait = true;
        CommonRequest<TOpe, TResult>(tope => { Setup(tope); }, t2 => { successResult = t2; responseCode = Types.ResponseCode.Success; isNeedWait = false; }, code => { responseCode = code; isNeedWait = false; }, isRetry);
        // 通信中はここが実行されるので通信終了した場合ループを解除
        while (isNeedWait)
        {
            yield return null;
        }

        SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();
        if (responseCode == Types.ResponseCode.Success)
        {
            whenSuccess(successResult);
        }
        else
        {
            SingletonMonoBehaviour<OperationManager>.Instance.Clear();
            whenFailed(responseCode);
        }
    }

    // （！！！注意！！！）
    // Unity IEnumeratorのCoroutine を使用
    //
    // 上記の一般型処理の非同期ストリーム版
    //
    // 処理の成功時に Observerとして、TResult の型で通知を行います
    // responseCodeが0以外であった際は Observerとして、OnError & Exceptions.AppException(responseCode) で通知を行います
    //
    // コード的には記載を減らすことが可能になっただけで、動作的には一般版と変わらないためご自由に
    public static IObservable<TResult> CommonRequestWithRetryStream<TOpe, TResult>(Action<TOpe> setup, bool canCancel)
        where TOpe : WWWOperation
    {
        return Observable.FromCoroutine<TResult>(observer =>
        {
            return CommonRequestWithRetry<TOpe, TResult>(setup, r =>
            {
                observer.OnNext(r);
                observer.OnCompleted();
            }, code =>
            {
                observer.OnError(new Exceptions.AppException(code));
            }, canCancel);
        });
    }
    // デフォルトでキャンセルは無し
    public static IObservable<TResult> CommonRequestWithRetryStream<TOpe, TResult>(Action<TOpe> setup) where TOpe : WWWOperation
    {
        return CommonRequestWithRetryStream<TOpe, TResult>(setup, false);
    }
    // キャンセル有りのエイリアス
    public static IObservable<TResult> CommonRequestWithRetryAndCancelStream<TOpe, TResult>(Action<TOpe> setup) where TOpe : WWWOperation
    {
        return CommonRequestWithRetryStream<TOpe, TResult>(setup, true);
    }

    /// <summary>
    /// ほとんどの API の共通操作
    /// </summary>
    public static void RequestWithRetry<Ope, Result>(
            Action<Ope> onSetup,
            Action<Result> onComplete,
            Action<Types.ResponseCode> onFailure = null)
            where Ope : WWWOperation
            where Result : WWWModel
    {
        Action<bool> request = null;
        request = retry => {
            SingletonMonoBehaviour<OverlayManager>.Instance.ShowLoading();
            if (retry) {
                SingletonMonoBehaviour<OperationManager>.Instance.ResumeOperation();
                return;
            }

            var op = WWWManager.GetOperation<Ope>();
            Util.Invoke(onSetup, op);
            Action on_complete = null;
            SingletonMonoBehaviour<WWWManager>.Instance.AddOperation(op, op2 => {
                var res = (Result)op2.GetResult();
                on_complete = () => {
                    Util.Invoke(onComplete, res);
                };
            });

            SingletonMonoBehaviour<OperationManager>.Instance.StartOperation(
                    () => {
                        Util.Invoke(on_complete);
                    },
                    (errorCode, ope) => {
                        var wwwOp = (WWWOperation)ope;
                        SingletonMonoBehaviour<OverlayManager>.Instance.HideLoading();
                        if (String.IsNullOrEmpty(wwwOp.ErrorMessage)) {
                            SingletonMonoBehaviour<OperationManager>.Instance.Clear();
                            Util.Invoke(onFailure, errorCode);
                        } else {
                            SingletonMonoBehaviour<OperationManager>.Instance.Clear();
                            Util.Invoke(onFailure, errorCode);
                        }
                    });
        };
        request(false);
    }

    public static IObservable<FriendOperation.ListResult> RequestFriendList()
    {
        return CommonRequestWithRetryAndCancelStream<FriendOperation.ListOperation, FriendOperation.ListResult>(ope =>
        {
            ope.Setup();
        });
    }
    public static IObservable<FriendOperation.RequestResult> RequestFriendRequest(int target)
    {
        return CommonRequestWithRetryAndCancelStream<FriendOperation.RequestOperation, FriendOperation.RequestResult>(ope =>
        {
            ope.Setup(target);
        });
    }
    public static void RequestFriendRemove(int target, Action<WWWModel> whenSuccess, Action<Types.ResponseCode> whenFailed, bool retry)
    {
        CommonRequest<FriendOperation.RemoveOperation, WWWModel>(ope =>
        {
            ope.Setup(target);
        }, whenSuccess, whenFailed, retry);
    }
    public static void RequestFriendCancel(int target, Action<WWWModel> whenSuccess, Action<Types.ResponseCode> whenFailed, bool retry)
    {
        CommonRequest<FriendOperation.CancelOperation, WWWModel>(ope =>
        {
            ope.Setup(target);
        }, whenSuccess, whenFailed, retry);
    }
    public static void RequestFriendConsent(int target, Action<FriendOperation.ConsentResult> whenSuccess, Action<Types.ResponseCode> whenFailed, bool retry)
    {
        CommonRequest<FriendOperation.ConsentOperation, FriendOperation.ConsentResult>(ope =>
        {
            ope.Setup(target);
        }, whenSuccess, whenFailed, retry);
    }
    public static IObservable<FriendOperation.SearchResult> RequestFriendSearch(int target)
    {
        return CommonRequestWithRetryAndCancelStream<FriendOperation.SearchOperation, FriendOperation.SearchResult>(ope =>
        {
            ope.Setup(target);
        });
    }

    public static void RequestFriendMark(int target, Action<WWWModel> whenSuccess, Action<Types.ResponseCode> whenFailed, bool retry)
    {
        CommonRequest<FriendOperation.MarkOperation, WWWModel>(ope =>
        {
            ope.Setup(target);
        }, whenSuccess, whenFailed, retry);
    }

    public static IObservable<FriendOperation.TakeResult> RequestFriendTake(long target)
    {
        return CommonRequestWithRetryAndCancelStream<FriendOperation.TakeOperation, FriendOperation.TakeResult>(ope =>
        {
            ope.Setup(target);
        });
    }

    public static IObservable<FriendOperation.LogResult> RequestFriendLog()
    {
        return CommonRequestWithRetryAndCancelStream<FriendOperation.LogOperation, FriendOperation.LogResult>(ope =>
        {
            ope.Setup();
        });
    }

    /// <summary>
    /// ホーム通信
    /// </summary>
    public static IObservable<HomeOperation.HomeResult> RequestHome(int incompletedRequestId = 0)
    {
        return CommonRequestWithRetryStream<HomeOperation.HomeOperation, HomeOperation.HomeResult>(ope =>
        {
            ope.Setup(incompletedRequestId);
        });
    }

    /// <summary>
    /// メッセージ一覧の取得
    /// </summary>
    public static void RequestMsgList(Action<HomeOperation.MsgListResult> whenSuccess, Action<Types.ResponseCode> whenFailed, bool retry)
    {
        CommonRequest<HomeOperation.MsgListOperation, HomeOperation.MsgListResult>(ope =>
        {
            ope.Setup();
        }, whenSuccess, whenFailed, retry);
    }

    public static void RequestMsgReceive(int id, Action<HomeOperation.MsgReceiveResult> whenSuccess, Action<Types.ResponseCode> whenFailed, bool retry)
    {
        CommonRequest<HomeOperation.MsgReceiveOperation, HomeOperation.MsgReceiveResult>(ope =>
        {
            ope.Setup(id);
        }, whenSuccess, whenFailed, retry);
    }

    public static void RequestMsgAllReceive(Action<HomeOperation.MsgAllReceiveResult> whenSuccess, Action<Types.ResponseCode> whenFailed, bool retry)
    {
        CommonRequest<HomeOperation.MsgAllReceiveOperation, HomeOperation.MsgAllReceiveResult>(ope =>
        {
            ope.Setup();
        }, whenSuccess, whenFailed, retry);
    }

    /// <summary>
    /// アクションログ
    /// </summary>
    public static IObservable<ActionLogResultModel> RequestActionLog()
    {
        return CommonRequestWithRetryAndCancelStream<ActionLogOperation, ActionLogResultModel>(ope =>
        {
            ope.Setup();
        });
    }

    /// <summary>
    /// 称号一覧
    /// </summary>
    public static IObservable<EmblemListOperationResultModel> RequestEmblemList()
    {
        return CommonRequestWithRetryStream<EmblemListOperation, EmblemListOperationResultModel>(ope =>
        {
            ope.Setup();
        });
    }

    /// <summary>
    /// 称号更新
    /// </summary>
    public static IObservable<WWWModel> RequestEmblemUpdate(int emblemId, byte isLockEmblem)
    {
        return CommonRequestWithRetryStream<EmblemUpdateOperation, WWWModel>(ope =>
        {
            ope.Setup(emblemId, isLockEmblem);
        });
    }

    #if ActmissionApiDebug
    public static bool IsEnableDummyActmissionApi = true;
    #else
    public static bool IsEnableDummyActmissionApi = false;
    #endif

    /// <summary>
    /// ダミーAPIの挙動のためのダミー通信
    /// </summary>
    /// <returns>The dummy.</returns>
    public static IObservable<Unit> RequestDummy()
    {
        return RequestFriendList().Select(_ => Unit.Default);
    }

    static List<ActmissionMasterModel> GetDummyActmissions()
    {
        var actmissions = new List<ActmissionMasterModel>();
        for (int i = 1; i <= 20; i++)
        {
            ActmissionMasterModel record;
            actmissions.Add(record = new ActmissionMasterModel ()
                { id = i
                , actmissionCategoryId = i >= 15 ? (i >= 18 ? 10 : 2) : 1
                , name = "チャレンジ" + i
                , note = "説明" + i + "\n１２３４５６７８９０１２３４５６７８９"
                , itemId = i >= 10 ? 10001 : 1
                , itemCnt = 100
                });
        }
        return actmissions;
    }

    // チャレンジ一覧取得
    /// <summary>
    /// チャレンジ一覧取得.
    /// </summary>
    public static IObservable<ActmissionListOperationResultModel> RequestActmissionList()
    {
        if (IsEnableDummyActmissionApi)
        {
            var playerActmissions = new List<ActmissionWihtPlayerModel>();

            // DBデータ分をダミー時に変換
            EnumerableHelper.Foreach(GetDummyActmissions()
                                   , record =>
            {
                if (5 < record.id)
                {
                    return;
                }
                var state = record.id % 3 == 0 ? 4 : record.id % 3 == 1 ? 1 : 5;
                ActmissionWihtPlayerModel record2;
                playerActmissions.Add(
                    record2 = new ActmissionWihtPlayerModel()
                    { actmission = record
                    , playerActmission = new PlayerActmissionModel() { actmissionId = record.id, state = state }
                    , progressValue = state < 4 ? RandomWrapper.DefaultInstance.RangeInt(0, 99): 100
                    , progressMax = (int)100
                    }
                );
            }
                                   );

            var result = new ActmissionListOperationResultModel()
            { playerActmissions = playerActmissions.ToArray()
            };

            return RequestDummy()
                .SelectMany(Observable.Return<ActmissionListOperationResultModel>(result));
        }

        return CommonRequestWithRetryStream<ActmissionListOperation, ActmissionListOperationResultModel>(ope =>
        {
            ope.Setup();
        });
    }

    /// <summary>
    /// チャレンジ達成（チャレンジ報酬受取り）.
    /// 
    /// 情報ダイアログが表示する必要があればinfoDialogsに内容が入る
    /// </summary>
    public static IObservable<ActmissionReceiveRewardOperationResultModel> RequestActmissionRewardReceive(int actmissionId)
    {
        if (IsEnableDummyActmissionApi)
        {
            var playerActmissions = new List<ActmissionWihtPlayerModel>();

            // DBデータ分をダミー時に変換
            EnumerableHelper.Foreach(GetDummyActmissions()
                                   , record => {
                var state = record.id % 3 == 0 ? 4 : record.id % 3 == 1 ? 1 : 5;
                ActmissionWihtPlayerModel record2;
                playerActmissions.Add(
                    record2 = new ActmissionWihtPlayerModel()
                    { actmission = record
                    , playerActmission = new PlayerActmissionModel() { actmissionId = record.id, state = state }
                    , progressValue = state < 4 ? RandomWrapper.DefaultInstance.RangeInt(0, 99): 100
                    , progressMax = (int)100
                    }
                );
            }
                                   );

            var result = new ActmissionReceiveRewardOperationResultModel()
            { playerActmissions = playerActmissions.ToArray()
            , infoDialogs = new [] { new TextDialogDataModel("チャレンジの解放", "新しいチャレンジが解放されました")
                                   , new TextDialogDataModel("ビギナーチャレンジ達成", "ビギナーチャレンジをすべて達成しました")
                                   }
            };

            return RequestDummy()
                .SelectMany(Observable.Return<ActmissionReceiveRewardOperationResultModel>(result));
        }

        return CommonRequestWithRetryStream<ActmissionReceiveRewardOperation, ActmissionReceiveRewardOperationResultModel>(ope =>
        {
            ope.Setup(actmissionId);
        });
    }

    public static HostMasterModel GetHostModel()
    {
        var key = "prd";

        if (SingletonMonoBehaviour<DebugManager>.Instance.IsDebug)
        {
            key = SingletonMonoBehaviour<DebugManager>.Instance.HostKey;
        }

        var model = SingletonMonoBehaviour<MasterManager>.Instance.HostMasters.GetOrNullWithAssert(key, "m_hosts.csv");
        if (model == null)
        {
            using (var ite = SingletonMonoBehaviour<MasterManager>.Instance.HostMasters.Values.GetEnumerator())
            {
                if (ite.MoveNext()) return ite.Current;
                throw new Exception("HostMasters empty.");
            }
        }
        return model;
    }

    /// <summary>
    /// ドメインを取得
    /// </summary>
    public static string GetHostName()
    {
        return SingletonMonoBehaviour<WWWManager>.Instance.Host.url;
    }

    /// <summary>
    /// AssetBundleのドメインを取得
    /// </summary>
    public static string GetAssetBundleUrl()
    {
        return SingletonMonoBehaviour<WWWManager>.Instance.Host.abUrl;
    }

    public static string MakeInfoUrl(string path)
    {
        var url = SingletonMonoBehaviour<WWWManager>.Instance.Host.infoUrl + path;
        url = AddAvoidCacheUrlQuery(url);
        return url;
    }

    public static string AddFileProtocol(string path)
    {
		return "file://" + path;
    }

    /// <summary>
    /// キャッシュを避けるためのURLを生成
    /// </summary>
    public static string AddAvoidCacheUrlQuery(string url)
    {
        // IniDataの読み込みでキャッシュを避ける
        var query = "t=" + SingletonMonoBehaviour<DateTimeManager>.Instance.NowJst.Ticks;
        if (url.Contains("?"))
        {
            return url + "&" + query;
        }
        return url + "?" + query;
    }

    /// <summary>
    /// チェックコード計算
    /// </summary>
    public static string CalcCheckCode()
    {
        var buf = new StringBuilder();
        buf.Append(AppSetting.ClientVersion.version);
        buf.Append(",");
        var settings = SingletonMonoBehaviour<SettingManager>.Instance.Settings;
        buf.Append(settings == null ? 0 : settings.root_DBVersion);

        return buf.ToString();
    }


    /// <summary>
    /// 致命的なエラーかどうか
    /// </summary>
    public static bool IsResponseCodeFatal(Types.ResponseCode code)
    {
        var intCode = (int)code;
        return 20000 <= intCode && intCode < 30000;
    }

    /// <summary>
    /// テキストの非同期読み取り
    /// </summary>
    public static IObservable<string> DownloadTextAsync(string url)
    {
        // タイムアウトをかけ, 例外変換
        return ObservableWWW.Get(url)
                .Timeout(TimeSpan.FromSeconds(30.0))
                .Catch<string, TimeoutException>(error => Observable.Throw<string>(error))
                .Catch<string, Exception>(error => Observable.Throw<string>(error));
    }

    /// <summary>
    /// Jsonデータの非同期読み取り
    /// </summary>
    public static IObservable<T> DownloadAsync<T>(string url)
    {
        // DownloadTextからの非同期連結
        return DownloadTextAsync(url).Select(json => {
            var obj = JsonMapper.ToObject<T>(json);
            return obj;
        });
    }

    /// <summary>
    /// WWWクラスの非同期読み取り
    /// </summary>
    public static IObservable<WWW> DownloadWwwAsync(string url)
    {
        // ※UnityEngine.WWW.isDone が true になっているかもしれないので、使用の際は判定する。
        IObservable<WWW> src = null;
        src = ObservableWWW.GetWWW(url)
                .Timeout(TimeSpan.FromSeconds(60.0))
                .Catch<WWW, TimeoutException>(error => Observable.Throw<WWW>(error))
                .Catch<WWW, Exception>(error => Observable.Throw<WWW>(error));
        return src.PublishLast().RefCount();
    }

    /// <summary>
    /// ダウンロード非同期パイプライン
    /// </summary>
    public static IObservable<WWW> PipelineDownloadAsObservable(IEnumerable<string> urls, int parallel)
    {
        var src = new List<IObservable<WWW>>();
        foreach (var _url in urls)
        {
            var url = _url;
            src.Add(Observable.Defer<WWW>(() => DownloadWwwAsync(url)));
        }
        return Observable.Merge(src, parallel);
    }

    public static void RepeatDo<T>(IEnumerable<IObservable<T>> observables, Action<T> onNext, Action onCompleted)
    {
        var ite = observables.GetEnumerator();
        Action attempt = null;
        attempt = () => {
            if (ite.MoveNext())
            {
                ite.Current.Subscribe(x => {
                    Util.Invoke(onNext, x);
                }, attempt);
            }
            else
            {
                Util.Invoke(onCompleted);
            }
        };
        attempt();
    }
}
