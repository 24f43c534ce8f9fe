
/// <summary>
/// Id and version pair; IsLocalData is true while ver keeps its default of 0.
/// </summary>
public class AssetBundleBaseModel
{
  public int  id = 0;
  public int  ver = 0;
}

public class AssetBundleModel : AssetBundleBaseModel
{
	public bool IsLocalData { get { return ver == 0; } }
}
