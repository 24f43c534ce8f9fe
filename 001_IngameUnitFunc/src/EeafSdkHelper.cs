/*
 * Sends install (CPI), daily-active (DAU) and conversion (CPA) events to eeafPlugin under the
 * AppId constant, and returns before any native call in editor builds. Purchase and quest
 * conversions carry the current user's id from UserManager. Quest conversions are sent only for
 * sector ids that match one of three configured settings.
 */
using UnityEngine;

public static class EeafSdkHelper
{
    private const string AppId = "YOUR_EEAF_APP_ID";

    private static string UrlSchemes
    {
        get
        {
            // The scheme string depends on the build flags; platforms other than Android and
            // iPhone get the fallback value.
            if (BuildFlags.UNITY_ANDROID)
            {
                return "jpcoliicadark";
            }
            else if (BuildFlags.UNITY_IPHONE)
            {
                return "dark://";
            }

            return "----";
        }
    }

    public static void CPI()
    {
        if (BuildFlags.UNITY_EDITOR)
        {
            return;
        }
        // ADINIT is called right before CPI on every call, not once at startup.
        eeafPlugin.ADINIT();
        eeafPlugin.CPI(AppId, UrlSchemes, string.Empty, string.Empty);
    }

    public static void DAU()
    {
        if (BuildFlags.UNITY_EDITOR)
        {
            return;
        }
        eeafPlugin.DAU(AppId);
    }

    public static void PurchaseCPA(string sales)
    {
        if (BuildFlags.UNITY_EDITOR)
        {
            return;
        }

        // The event id is the purchase enum value as a decimal string, and sales is passed through
        // unchanged.
        eeafPlugin.CPA(AppId, ((int)Defs.EeafSdkId.EeafSdk_Cp_Purchase).ToString(), SingletonMonoBehaviour<UserManager>.Instance.User.id.ToString(), sales);
    }

    public static void QuestCPA(int sectorId)
    {
        int trackedSectorId = 0;
        // The settings are checked in order, so a sector id equal to several settings uses the
        // first. An unmatched id returns before the editor check, while matched ids still read the
        // settings even in the editor.
        if (SingletonMonoBehaviour<SettingManager>.Instance.Settings.root_EeafSdk_QuestID1 == sectorId)
        {
            trackedSectorId = (int)Defs.EeafSdkId.EeafSdk_Cp_Quest1;
        }
        else if (SingletonMonoBehaviour<SettingManager>.Instance.Settings.root_EeafSdk_QuestID2 == sectorId)
        {
            trackedSectorId = (int)Defs.EeafSdkId.EeafSdk_Cp_Quest2;
        }
        else if (SingletonMonoBehaviour<SettingManager>.Instance.Settings.root_EeafSdk_QuestID3 == sectorId)
        {
            trackedSectorId = (int)Defs.EeafSdkId.EeafSdk_Cp_Quest3;
        }
        else
        {
            return;
        }

        if (BuildFlags.UNITY_EDITOR)
        {
            return;
        }

        eeafPlugin.CPA(AppId, trackedSectorId.ToString(), SingletonMonoBehaviour<UserManager>.Instance.User.id.ToString(), string.Empty);
    }
}
