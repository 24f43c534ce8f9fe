/*
 * Event-flow states as single-bit flags that combine by OR; Undef is zero, unlike None.
 */
using System;

/// <summary>
/// イベントフロー処理の状態
/// </summary>
[Flags]
public enum IngameProgressStates
{
    Undef = 0,
    None = 1,
    PreStart = 2,
    StartBlock = 4,
    StartSector = 8,
    Continue = 16,
    WaitRescue = 32,
    FailedMenu = 64,
}
