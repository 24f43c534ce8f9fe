/*
 * Draws immediate-mode GUILayout controls, which Unity draws only from OnGUI. Each changer shows a
 * label with either step buttons or a text field, updates the value passed by ref, and returns
 * true only when that value changed on this call.
 */
using System;
using UnityEngine;

public static class GUILayoutHelper
{
    /// <summary>
    /// Divides by 1024 twice and formats to two decimals in the current culture: 1572864 bytes
    /// shows as 1.50MB.
    /// </summary>
    public static Func<long, string> MBFormatter = i => string.Format("{0:F2}MB", i / 1024f / 1024f);

    public static int SignButton()
    {
        // Returns -1 for "<", +1 for ">", and 0 when neither button was clicked in this event.
        int ret = 0;
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("<"))
        {
            ret = -1;
        }
        if (GUILayout.Button(">"))
        {
            ret = +1;
        }
        GUILayout.EndHorizontal();
        return ret;
    }

    public static int SignButton2()
    {
        int ret = 0;
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("<<"))
        {
            // Steps of ±10 and ±1 are drawn in one row; a click on any of them sets ret.
            ret = -10;
        }
        if (GUILayout.Button("<"))
        {
            ret = -1;
        }
        if (GUILayout.Button(">"))
        {
            ret = +1;
        }
        if (GUILayout.Button(">>"))
        {
            ret = +10;
        }
        GUILayout.EndHorizontal();

        if (ret != 0)
        {
            return ret;
        }
        else
        {
            return 0;
        }
    }

    public static bool BoolChanger(string name, ref bool value)
    {
        if (GUILayout.Button(name + ": " + value))
        {
            value = !value;
            return true;
        }
        return false;
    }

    public static bool IntChanger(string name, ref int value, int tick, int min, int max)
    {
        GUILayout.Label(name + ": " + value);
        int flag = SignButton();
        if (flag != 0)
        {
            // The step is scaled by tick and clamped to [min, max]: value 9, tick 5 and max 10
            // give 10.
            value = Mathf.Clamp(value + flag * tick, min, max);
            return true;
        }

        return false;
    }

    public static bool LongChanger(string name, ref long value, long tick, long min, long max, Func<long, string> formatter)
    {
        GUILayout.Label(name + ": " + formatter(value));
        int flag = SignButton();
        if (flag != 0)
        {
            // flag is widened to long before multiplying, and Min/Max apply the same clamp as
            // Mathf.Clamp does for int.
            value = Math.Min(Math.Max(value + flag * tick, min), max);
            return true;
        }

        return false;
    }

    public static bool TextInputIntChanger(string name, ref int value)
    {
        var oldValue = value;

        GUILayout.Label(name + ": " + value);
        var text = value.ToString();
        text = GUILayout.TextField(text);
        // StringHelper.GetIntOr receives the edited text with the current value as its fallback
        // argument.
        value = StringHelper.GetIntOr(text, value);

        // The old value is compared with the result, so retyping the same number reports no
        // change.
        return oldValue != value;
    }

    public static bool FloatChanger(string name, ref float value, float tick, float min, float max)
    {
        GUILayout.Label(name + ": " + value.ToString("F2"));
        int flag = SignButton();
        if (flag != 0)
        {
            value = Mathf.Clamp(value + flag * tick, min, max);
            return true;
        }

        return false;
    }

    /// <summary>
    /// テキスト入力欄
    /// </summary>
    public static bool StringChanger(string title, ref string value)
    {
        var oldValue = value;

        GUILayout.BeginHorizontal();

        GUILayout.Label(title);
        value = GUILayout.TextField(value);

        GUILayout.EndHorizontal();

        // String != compares contents, so any edit in the field reports a change.
        return oldValue != value;
    }

    /// <summary>
    /// テキスト入力欄(大き目)
    /// </summary>
    public static bool TextChanger(string title, ref string value)
    {
        var oldValue = value;

        GUILayout.Label(title);
        value = GUILayout.TextArea(value);

        return oldValue != value;
    }
}
