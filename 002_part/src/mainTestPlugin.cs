/*
 * Draws five stacked test buttons through Unity's immediate-mode GUI, each triggering one fixed
 * plugin call or opening a fixed web address.
 */
using UnityEngine;

[System.Serializable]
public class mainTestPlugin
:MonoBehaviour
{
    public void OnGUI()
    {
        // GUI.Button returns true only on the frame a click completes, so each action runs once
        // per click.
        if (GUI.Button(new Rect(200, 100, 350, 100), "CLICK")) Application.OpenURL("http://pc.eeaf.jp/qr?c=YOUR_CAMPAIGN_CODE&sid=test654321");
        if (GUI.Button(new Rect(200, 250, 350, 100), "ADINIT")) eeafPlugin.ADINIT();
        if (GUI.Button(new Rect(200, 400, 350, 100), "CPI")) eeafPlugin.CPI("YOUR_APP_ID", "eeafplugin", "", "PLUGIN_CS_USER_01");
        if (GUI.Button(new Rect(200, 550, 350, 100), "CPA")) eeafPlugin.CPA("YOUR_APP_ID", "1", "PLUGIN_JS_USER_01", "231");
        if (GUI.Button(new Rect(200, 700, 350, 100), "RESET")) eeafPlugin.reset();
    }
}
