/// <summary>
/// Record of an int and two strings. Its copy constructor calls ShallowCopyFields directly instead
/// of going through a virtual hook.
/// </summary>
public class HostMasterBaseModel
{
  public int  id = 0;
  public string  keyStr = null;
  public string  note = null;

  public HostMasterBaseModel()
  {
  }

  /// <summary>
  /// ベースモデルを使用してモデルインスタンスを生成します
  /// </summary>
  /// <param name="model">ホストマスタベースモデル</param>
  public HostMasterBaseModel( HostMasterBaseModel model )
  {
    ObjectHelper.ShallowCopyFields( this, model );
  }
}
