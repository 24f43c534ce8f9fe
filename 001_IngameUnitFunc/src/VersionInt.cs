/// <summary>
/// サーバのレスポンスが int で保持してるので
/// </summary>
public struct VersionInt
{
    public int version;

    // int の取り扱いに慣れるため直で持ってるけど...
    public VersionInt(int v)
    {
        this.version = v;
    }

    /// <summary>
    /// 表示用 たぶん 1.2.3 になる
    /// </summary>
    public string VersionString
    {
        get { return IntToVersionString(version); }
    }

    public override string ToString()
    {
        return VersionString;
    }

    /// <summary>
    /// バージョン整数値 123456 を "0.123.456" 表記に
    /// </summary>
    public string IntToVersionString(int v)
    {
        // Three decimal digits per part: 1002003 gives "1.2.3" and 123456 gives "0.123.456".
        // Digits above the major part are dropped.
        int num = v;

        int build = num % 1000;
        num = (num - build) / 1000;

        int minor = num % 1000;
        num = (num - minor) / 1000;

        int major = num % 1000;
        num = (num - major) / 1000;

        return string.Format("{0}.{1}.{2}", major, minor, build);
    }
}
