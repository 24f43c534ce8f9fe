/*
 * Holds connection settings, the shared request headers and a request counter, and builds API and
 * asset bundle URLs. Awake sets default timeout and retry values that OnLoadSetting overrides once
 * settings are read, and operations are handed on to OperationManager.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// WWW を管理するクラス
/// </summary>
public class WWWManager : SingletonMonoBehaviour<WWWManager>
{
	private HostModel host;
	public HostModel Host {
		get {
			return this.host;
		}
		set { 
			this.host = value;
		}
    }

    public int RequestId { get; set; }

	public int CreateRequestId()
	{
		// Pre-increments, so starting from 0 the first id returned is 1.
		this.RequestId++;
		return this.RequestId;
	}

    // 接続タイムアウト[sec]
    public int ConnectTimeoutSec;

    // WWWの再接続回数
    public int ConnectRetryCnt;

    // 再接続確認を出す条件 [回]
	public int ConnectRetryConfirmeCnt { get; set; }

    protected override void Awake()
    {
        base.Awake();

        this.ConnectTimeoutSec = 20;
        this.ConnectRetryCnt = 1;
		this.ConnectRetryConfirmeCnt = 3;
    }

    // 設定を読み込みました
    public void OnLoadSetting()
    {
		int connectTimeoutSec   = SingletonMonoBehaviour<SettingManager>.Instance.Settings.root_ConnectTimeoutSec;
		int connectRetryCnt     = SingletonMonoBehaviour<SettingManager>.Instance.Settings.root_ConnectRetryCnt;
		// A zero or negative timeout setting keeps the current value, but the retry count is
		// copied whatever it is.
		if (0 < connectTimeoutSec) {
			this.ConnectTimeoutSec = connectTimeoutSec;
		}
		this.ConnectRetryCnt = connectRetryCnt;

    }

	private Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
    public Dictionary<string, string> RequestHeaders {
        get {
            return this.requestHeaders;
        }
    }

	public void AddOperation(WWWOperation operation, Action<WWWOperation> whenSuccess)
	{
		// Wraps the callback so a null whenSuccess is accepted and simply not called.
		SingletonMonoBehaviour<OperationManager>.Instance.AddOperation(operation, (ope) => 
			{
				if (whenSuccess != null) {
					whenSuccess(ope);
				}
			});
	}

	/// ホストモデルを返す - - - - - - - - - - - - - - - - - - - - - - - - - -
	public HostMasterModel GetHostModel()
	{
		string hostKey = "prd";
		if (SingletonMonoBehaviour<DebugManager>.Instance.IsDebug) {
			hostKey = SingletonMonoBehaviour<DebugManager>.Instance.HostKey;
		}
		
		HostMasterModel model = SingletonMonoBehaviour<MasterManager>.Instance.HostMasters.GetOrNullWithAssert(hostKey, string.Empty);
		// The key is "prd" unless debug mode supplies another; a missing row throws a
		// UnityException naming the key and the csv path.
		if (model == null) {
			throw new UnityException(string.Format("HostKey '{0}' not found. Please check '{1}'.", hostKey, "tables/csv/m_hosts.csv"));
		}
		
		return model;
	}

	/// <summary>
	/// for文字列
	/// </summary>
    public string GetHostName()
    {
		return WWWHelper.GetHostName();
    }

	// URL生成
	public string MakeUrl(string apiName)
    {
        // Host name and apiName are joined as they are, with no separator added between them.
        StringBuilder builder = new StringBuilder();
        builder.Append(GetHostName());
        builder.Append(apiName);

		if (SingletonMonoBehaviour<SettingManager>.Instance.isEnableApiCacheAvoidQuery) {
			return WWWHelper.AddAvoidCacheUrlQuery(builder.ToString());
		}

        return builder.ToString();
	}

	// AssetBundle配信先
	public static string GetAssetBundleHostName()
	{
		return WWWHelper.GetAssetBundleUrl();
	}

	// URL生成
	public string MakeAssetBundleUrl(int assetBundleId, int version)
	{
		StringBuilder builder = new StringBuilder();
		builder.Append( GetAssetBundleHostName() );
		builder.Append( PlatformHelper.PlatformRuntimeShortName );
		// Version is zero-padded to two digits: version 3 and id 120 give host, platform name,
		// then "03_120.unity3d"; versions from 100 upward print all their digits.
		builder.Append( string.Format("{0:D2}", version ) );
		builder.Append( "_" );
		builder.Append( assetBundleId );
		builder.Append( ".unity3d" );

		return builder.ToString();
	}

	public static T GetOperation<T>() where T : WWWOperation
	{
		return SingletonMonoBehaviour<OperationManager>.Instance.GetOperation<T>();
	}
}
