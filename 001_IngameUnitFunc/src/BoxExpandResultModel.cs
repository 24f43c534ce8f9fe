using UnityEngine;

/// <summary>
/// Response holding gem and unit box counts; both start at 0.
/// </summary>
public class BoxExpandResultModel : WWWModel
{
	/// <summary>
	/// 所持宝石数
	/// </summary>
	public int gem = 0;

	/// <summary>
	/// 所持ユニットボックス数
	/// </summary>
	public int unitBox = 0;

}
