/*
 * Holds the server list from the ini file and picks the host entry for the current build.
 * GetHostModel reads WWWHelper's selected host key and then chooses among the debug custom host,
 * an empty HostModel, or an entry from servers.
 */
using System;
using UnityEngine;


/// <summary>
/// One server entry: the host type, version, agreement data and URLs.
/// </summary>
[Serializable]
public class HostModel{
    public string   hostType; // servers に入っている場合はこの種別で L環境以外は全て同一ホスト
    public int      ver;      // IniFileModel.publicVer
    public int      agreementVer;            // 利用規約、プライバシーポリシーのバージョン文字列
    public string   agreementUrl;            // 利用規約、プライバシーポリシーURL
    public string   url;      // api.php, ab_version, ab_dl の url
    public string   infoUrl;  // information.php URL
    public string   abUrl;    // AB自体のダウンロード元URL
    public int      apple;    // 運営許可済みならホストは本番になる
    
    public HostModel()
    {
    }
}

/// <summary>
/// Ini file reply: public version, app links, support mail text, close notice and the server list.
/// </summary>
public class IniFileModel : WWWModel{
    public int            publicVer;
    public string         appDlUrl;
    public string         appReviewUrl;
    public string         supportMailAddress;
    public string         supportMailSubject;
    public string         supportMailBody;
    public bool           isEnableApiCacheAvoidQuery;
    public string         closeTitle;
    public string         closeBody;
    public bool           closeFlag                 = false;
    public HostModel[]    servers;

    public IniFileModel()
    {
    }

    /// <summary>
    /// Builds a new empty HostModel on each access, so callers may change it without affecting one
    /// another.
    /// </summary>
    public static HostModel Identity{
        get
        {
            return new HostModel(); // productで固定
        }
    }

    /// <summary>
    /// Key "custom" returns the DebugManager's CustomHost, and a null servers list returns
    /// Identity. Otherwise, under "prd" the first server whose ver equals ver.version is chosen,
    /// and under any other key the first whose hostType equals the key. With no match, the result
    /// is a new HostModel with only hostType set to the key.
    /// </summary>
    public HostModel GetHostModel(VersionInt ver){
        var targetHostMaster = WWWHelper.GetHostModel();
        if(targetHostMaster.keyStr == "custom"){
            return SingletonMonoBehaviour<DebugManager>.Instance.CustomHost; // 事実上dbgserver
        }else if(servers == null){
            return Identity;
        }else{
            var host = EnumerableHelper.FindFirst<HostModel>(servers, (HostModel _host) => 
                                                             (targetHostMaster.keyStr == "prd")
                                                             ? _host.ver == ver.version
                                                             : targetHostMaster.keyStr == _host.hostType);
            if(host == null){
                var h = new HostModel();
                h.hostType = targetHostMaster.keyStr;
                return h;
            }else{
                return host;
            }
        }
    }
}
