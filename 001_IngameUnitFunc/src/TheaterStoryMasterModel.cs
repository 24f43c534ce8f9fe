using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// シアターストーリートリガーのチェッカー用クラス
/// </summary>
public class TheaterStoryTriggerChecker
{
    public readonly int TriggerType;           // トリガー条件値
    public Predicate<TheaterStoryMasterModel> func; // true で再生条件を満たしている
    public TheaterStoryTriggerChecker(int _triggerType, Predicate<TheaterStoryMasterModel> _func)
    {
        TriggerType = _triggerType;
        func = _func;
    }
}

/// <summary>
/// TheaterStoryMasterクラス(読み込み元定義: theater/story_nveVdvBY_master.json)
/// </summary>
public class TheaterStoryMasterModel : TheaterStoryMasterBaseModel
{
    /// <summary>
    /// Built on first read of Scripts and never rebuilt, so later changes to the script masters are
    /// not seen.
    /// </summary>
    private TheaterScriptMasterModel[] scripts; // キャッシュ用(IDが変わらない限りは不変)

    public TheaterStoryMasterModel() : base()
    {
    }

    public TheaterStoryMasterModel(TheaterStoryMasterBaseModel baseModel) : base(baseModel)
    {
    }


    /// <summary>
    /// Any nonzero isOnce counts as true.
    /// </summary>
    public bool IsOnce { get { return isOnce != 0 ; } }

    /// <summary>
    /// Stories that the in-game code plays with tutorial streams of their own after them, by id.
    /// </summary>
    public enum StoryType
    {
        Type_15300 = 15300,
        Type_15700 = 15700,
    }

    /// <summary>
    /// The id that the trigger names (an item id for IngameItemGet), kept in triggerPrm1.
    /// </summary>
    public int targetId { get { return triggerPrm1; } }

    /// <summary>
    /// シアタースクリプトマスター
    /// </summary>
    public TheaterScriptMasterModel[] Scripts
    {
        get
        {
            if (scripts == null)
            {
                scripts = CreateScripts(this.id);
            }
            return scripts;
        }
    }

    /// <summary>
    /// 紙芝居をアドベンチャーUIの文字列ブロックリストに変換する
    /// </summary>
    /// <returns>文字列ブロックリスト</returns>
    public string[] ToTextBlockList()
    {
        // Keeps cmdStr1 of scripts with cmdId 5 and cmdInt1 5, in script order. An empty story
        // still yields the placeholder line.
        var list = new List<string>();
        foreach (var script in Scripts)
        {
            if (script.cmdId == 5)
            {
                var system = script.cmdInt1;

                if (system == 5)
                {
                    list.Add(script.cmdStr1);
                }
            }
        }

        return list.ToArray();
    }

    /// <summary>
    /// 紙芝居マスターのスクリプトを作る
    /// </summary>
    /// <param name="storyId">紙芝居ID</param>
    /// <returns>スクリプト</returns>
    private static TheaterScriptMasterModel[] CreateScripts(int storyId)
    {
        var list = new List<TheaterScriptMasterModel>();
        // Scans every script master once per story, on the first Scripts read.
        foreach (var model in SingletonMonoBehaviour<MasterManager>.Instance.TheaterScriptMasters.Values)
        {
            if (model.storyId != storyId)
            {
                continue;
            }
            list.Add(model);
        }
        // データなし代用
        if (list.Count == 0)
        {
            // The placeholder uses cmdId 5 and cmdInt1 5 so ToTextBlockList picks it up. The story
            // id shows only in debug builds.
            var message = BuildFlags.DEBUG ? ( "story " + storyId + " is empty" ) : "----";
            list.Add(
                new TheaterScriptMasterModel
                {
                    storyId = storyId,
                    cmdId = 5,
                    cmdInt1 = 5,
                    cmdStr1 = message
                }
            );
        }
        return list.ToArray();
    }
}
