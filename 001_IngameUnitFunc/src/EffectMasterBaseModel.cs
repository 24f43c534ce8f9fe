/*
 * EffectMasterBaseLoadModel wraps an array of effect records that stays null until it is filled.
 * Each record's copy constructor calls ShallowCopyFields directly, so there is no virtual hook to
 * override.
 */
using UnityEngine;


public class EffectMasterBaseLoadModel
{
	public EffectMasterBaseModel[] m_effects = null;
}

public class EffectMasterBaseModel
{
  public int id = 0;
  public string  path = null;
  public int  scale = 0;
  public int  rotationX = 0;
  public int  soundId = 0;

  public EffectMasterBaseModel()
  {
  }

  /// <summary>
  /// ベースモデルを使用してモデルインスタンスを生成します
  /// </summary>
  /// <param name="model">エフェクトマスタベースモデル</param>
  public EffectMasterBaseModel( EffectMasterBaseModel model )
  {
    ObjectHelper.ShallowCopyFields( this, model );
  }
}
