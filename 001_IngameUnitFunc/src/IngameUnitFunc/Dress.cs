/*
 * Enums for dress-add outcomes and duplication kinds, with matching numeric values.
 */
using Valrador;
using UnityEngine;

namespace IngameUnitFunc
{
  /// <summary>
  /// ドレスの追加結果タイプ.
  /// </summary>
  public enum DressAddResultType
  {
    None = 0,
    Normal = 1,
    Overload = 2,
    Override = 3,
    Lock = 4,
  }

  /// <summary>
  /// ドレスの重複タイプ.
  /// </summary>
  public enum DressDuplicationType
  {
    None,
    /// <summary>
    /// Each value equals its DressAddResultType counterpart (2, 3, 4), so casts map across.
    /// </summary>
    Overload = DressAddResultType.Overload,
    Override = DressAddResultType.Override,
    Lock = DressAddResultType.Lock,
  }
}
