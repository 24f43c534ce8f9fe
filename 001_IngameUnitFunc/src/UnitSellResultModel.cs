using UnityEngine;

/// <summary>
/// ユニットをソウル化しためのリリース結果
/// </summary>
public class UnitSellResultModel : WWWModel
{
	/// <summary>
	/// 獲得したコイン数
	/// </summary>
	public int coin;
}
