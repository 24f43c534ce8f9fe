/*
 * Reads JSON text assets by name, parses them with LitJson into record types and hands each result
 * to a caller's callback. LoadMasterAll runs once per instance: it feeds build info and hosts into
 * MasterManager, then calls LoadMaster on the EffectManager reached through
 * SubInstanceOf<GameRuleManager, EffectManager>.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

//! @~english
//! Singleton class managing adaptation and application of auto-generated code by FumenCompiler.
//! @~japanese
//! FumenCompilerによる自動生成のコードを適用し、アプリケーションからアクセスできるように適応するクラスです（Singleton）

public class ResourceManager : SingletonMonoBehaviour<ResourceManager> {

    protected override void Awake () {
        base.Awake();
    }

    /// <summary>
    /// マスターデータを読み込む
    /// </summary>
    public void LoadMasterAll()
    {
        // isInitialized is set before any loading, so a repeated call, even one made while loading
        // is under way, does nothing.
        if(!this.isInitialized) {
            this.isInitialized = true;
            ResourceManager.Instance.LoadBuildInfo(MasterManager.Instance.ImportBuildInfo);
            ResourceManager.Instance.LoadHost(MasterManager.Instance.ImportHosts);
            SubInstanceOf<GameRuleManager, EffectManager>.Instance.LoadMaster();
        }
    }

    /// <summary>
    /// The field name must match the top-level key of the m_units JSON, since JsonMapper fills
    /// public fields by name.
    /// </summary>
    private class UnitMasterBaseLoadModel {
        public UnitMasterBaseModel[] m_units;
    }

    /// <summary>
    /// マスターデータを読み込む
    /// </summary>
    /// <param name="whenLoaded"></param>
    [System.Obsolete("Use WWWHelper.RequestMasterAll")]
    public void LoadUnit(System.Action<UnitMasterBaseModel[]> whenLoaded)
    {
        var list = new List<UnitMasterBaseModel>();

        var textAsset = ResourceHelper.LoadTextAsset("m_units");
        var masterRecord = JsonMapper.ToObject<UnitMasterBaseLoadModel>(textAsset.text);
        list.AddRange(masterRecord.m_units);

        if ( whenLoaded != null ) {
            whenLoaded( list.ToArray() );
        }
    }

    /// <summary>
    /// マスターデータを読み込む
    /// </summary>
    /// <param name="whenLoaded"></param>
    public void LoadEffect(System.Action<EffectMasterBaseModel[]> whenLoaded)
    {
        var textAsset = ResourceHelper.LoadTextAsset("m_effects");
        var masterRecord = JsonMapper.ToObject<EffectMasterBaseLoadModel>(textAsset.text);
        if ( whenLoaded != null ) {
            whenLoaded( masterRecord.m_effects );
        }
    }

    /// <summary>
    /// Buildの情報を読み込む
    /// </summary>
    /// <param name="whenLoaded"></param>
    public void LoadBuildInfo(System.Action<BuildInfoModel> whenLoaded)
    {
        var textAsset = ResourceHelper.LoadTextAsset("build_info");
        // When the asset is absent, a default BuildInfoModel is passed instead; this branch calls
        // whenLoaded without a null check, so a callback must be given.
        if (textAsset == null) {
            whenLoaded(new BuildInfoModel());// デバックビルドはファイルがないのでnullが入ってきます
            return;
        }
        var record = JsonMapper.ToObject<BuildInfoModel>(textAsset.text);
        if ( whenLoaded != null ) {
            whenLoaded( record );
        }
    }

    private class HostMasterBaseLoadModel {
        public HostMasterBaseModel[] m_hosts;
    }

    public void LoadHost(System.Action<HostMasterBaseModel[]> whenLoaded)
    {
        // No missing-asset branch here; among these loaders only LoadBuildInfo checks the asset
        // for null.
        var textAsset = ResourceHelper.LoadTextAsset("m_hosts");
        var record = JsonMapper.ToObject<HostMasterBaseLoadModel>(textAsset.text);
        if ( whenLoaded != null ) {
            whenLoaded( record.m_hosts );
        }
    }

    bool isInitialized = false;
}
