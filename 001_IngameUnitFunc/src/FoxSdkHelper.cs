/*
 * Reports tracking events through FoxPlugin: a conversion and a session start in Init, then LTV
 * events for tutorial completion, story stage clears, level milestones and the first map creation.
 * Every LTV event is tagged with the display id from UserManager, so that singleton must be ready
 * before any of them is sent.
 */
using UnityEngine;

/// <summary>
/// FOXのSDK関連の処理
/// </summary>
public static class FoxSdkHelper
{
    /// <summary>
    /// Each member's numeric value is sent as the LTV event id, so changing a value changes what is
    /// reported.
    /// </summary>
    private enum LTVID
    {
        tutorial = 7228,
        story = 7229,
        level5 = 7230,
        level10 = 7231,
        level20 = 7232,
        level40 = 7233,
        map = 7234,
    };

    //-----------------------------------------
    // 初期化
    //-----------------------------------------
    public static void Init()
    {

        //Conversionイベント送信
        FoxPlugin.sendConversion("default");

        //Sessionイベント送信
        FoxPlugin.sendStartSession();
    }

    //------------------------------------------
    //FOXのLTVを送信する
    //------------------------------------------
    private static void SendLtv(LTVID ltvId)
    {
        // The enum is cast to int for the plugin, and the user is identified by DisplayId.
        FoxPlugin.sendLtv((int)ltvId, SingletonMonoBehaviour<UserManager>.Instance.DisplayId);
    }

    //-----------------------------------------
    // チュートリアル完了
    //-----------------------------------------
    public static void TutorialFinish()
    {
        SendLtv(LTVID.tutorial);
    }


    //-----------------------------------------
    // ストーリーステージクリア
    //-----------------------------------------
    public static void StoryStageClear()
    {
        SendLtv(LTVID.story);
    }

    //-----------------------------------------
    // レベルアップ
    // これで指定のレベルに達したかどうか調べ
    //-----------------------------------------
    public static void UpdateLevel(int afterLv)
    {
        // Only the exact level reached is tested, so a jump from 4 to 6 sends nothing for level 5.
        // Levels other than 5, 10, 20 and 40 are ignored.
        switch (afterLv)
        {
            case 5:
                SendLtv(LTVID.level5);
                break;
            case 10:
                SendLtv(LTVID.level10);
                break;
            case 20:
                SendLtv(LTVID.level20);
                break;
            case 40:
                SendLtv(LTVID.level40);
                break;
        }
    }

    //-----------------------------------------
    // マップ作成が最初の1回かどうか
    //-----------------------------------------
    public static void MapFirstCreate()
    {
        // The flag is set before sending, so later calls see it set and send nothing for as long
        // as that save data keeps it.
        if (!SingletonMonoBehaviour<SaveManager>.Instance.SystemSaveData.isMapCreated)
        {
            SingletonMonoBehaviour<SaveManager>.Instance.SystemSaveData.isMapCreated = true;
            SendLtv(LTVID.map);
        }
    }


}
