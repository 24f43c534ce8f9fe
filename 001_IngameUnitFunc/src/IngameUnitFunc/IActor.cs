using UnityEngine;
using Valrador;
using Types;

namespace IngameUnitFunc {
  /// <summary>
  /// Flags: options combine with bitwise OR. A value of 0 sets no bit, so HasFlag with it is always
  /// true.
  /// </summary>
  [System.Flags]
  /// <summary>
  /// 機能追加オプション.
  /// </summary>
  public enum FuncOptions
  {
    /// <summary>
    /// なし.
    /// </summary>
    None = 0,
    /// <summary>
    /// 対象へのフォーカスを考慮する.
    /// </summary>
    FocusTarget = 1,
    /// <summary>
    /// 保護されているドレスを考慮する.
    /// </summary>
    ProtectDress = 2,
    /// <summary>
    /// 生成効果.
    /// </summary>
    Spawn = 4,
    /// <summary>
    /// トラップに登録する.
    /// </summary>
    Trap = 0,
    /// <summary>
    /// スキルに登録する.
    /// </summary>
    Skill = 0,
    Ability = 2,
  }

  /// <summary>
  /// Read-only view of a battle unit. Every member is a getter.
  /// </summary>
  public interface IActor {
    string Name { get; }
    int StagePieceId { get; }
    int Atk { get; }
    Vector2I GridDir { get; }
    int SideId { get; }
    RectI GridRect { get; }
    int ExtraHitProb { get; }
    int ElemRevAtkLv { get; }
    ElementType ElemType { get; }
    int ExtraRepeatTime { get; }
  } //IActor


}
