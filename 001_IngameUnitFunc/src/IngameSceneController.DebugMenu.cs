/*
 * Builds the debug panels shown during play for the in-game scene controller. Most builders run
 * once, capture their local variables in a closure and return an Action that is drawn every GUI
 * pass with immediate-mode GUILayout, so those locals keep their values from one frame to the
 * next. The panels inspect the own unit group and run unit func records on it, swap a unit's
 * visuals, tune timing settings in place, add dresses, reload tilesets, and place traps,
 * obstacles, items or traders on the cell in front of the own unit. The placement panels share one
 * sequence: check the cell, create and register a piece, set its grid positions, put it on the
 * stage, snap its view and refresh the progress display.
 */
using UnityEngine;
using System.Collections.Generic;
using Types;

public partial class IngameSceneController : SceneController
{
    #region Debug
    /// <summary>
    /// Returns the unit panel drawer; the unit index, the loaded func model and the id text field
    /// are captured locals, so they persist across frames.
    /// </summary>
    System.Action DrawDebugMenu_Unit()
    {
        int debug_unitIndex = 0;
        UnitFuncMasterModel debug_FuncModel = null;
        string debug_FuncIdStr = string.Empty;

        // Parses the id text field with 0 as the fallback and writes the parsed number back, so
        // the field shows the id that was actually looked up; on a miss it appends " (not found)"
        // to the field and keeps whatever model was loaded before.
        var Debug_LoadFunc = new System.Action(delegate {
            int funcId = debug_FuncIdStr.GetIntOr(0);
            debug_FuncIdStr = funcId.ToString();

            UnitFuncMasterModel recordModel = SingletonMonoBehaviour<UnitManager>.Instance.UnitFuncMasters.getOrNull(funcId);
            if (recordModel == null)
            {
                debug_FuncIdStr += " (not found)";
                return;
            }

            // Builds a new model object from the master record, so the panel's model is a separate
            // instance from the one held in UnitFuncMasters.
            debug_FuncModel = new UnitFuncMasterModel(recordModel);
        });

        return delegate
        {
            // Starts with a default-constructed model, so the func buttons below appear even
            // before anything is loaded.
            if (debug_FuncModel == null)
            {
                debug_FuncModel = new UnitFuncMasterModel();
            }

            GUILayout.Label("---- unit");
            var unitGroup = unitManager.ownUnitGroup;
            int signA = GUILayoutHelper.SignButton();
            if (signA != 0)
            {
                // Adding Count before the modulo keeps the index non-negative when stepping back
                // from zero: with 4 units, (0 + 4 - 1) % 4 = 3, and stepping forward from 3 gives
                // (3 + 4 + 1) % 4 = 0.
                debug_unitIndex = (debug_unitIndex + unitGroup.firstForm.Count + signA) % unitGroup.firstForm.Count;
            }
            var unit = unitGroup.firstForm[debug_unitIndex];
            var unitInfoText = new System.Text.StringBuilder();
            unitInfoText.Append("index: " + debug_unitIndex).AppendLine();
            unitInfoText.Append("unitId: " + unit.unitId).AppendLine();
            unitInfoText.Append("name: " + unit.Name).AppendLine();
            unitInfoText.Append("hp: " + unit.Hp).AppendLine();
            // Each stat line shows the level-based value from unitWithLv, then the unit's current
            // value after the arrow, so any difference between the two can be read directly.
            unitInfoText.Append("hpMax: " + unit.unitWithLv.HpMax + " => " + unit.HpMax).AppendLine();
            unitInfoText.Append("atk: " + unit.unitWithLv.Atk + " => " + unit.Atk).AppendLine();
            unitInfoText.Append("dfs: " + unit.unitWithLv.Dfs + " => " + unit.Dfs).AppendLine();
            unitInfoText.Append("avoid: " + unit.unitWithLv.AvoidProb + " => " + unit.AvoidProb).AppendLine();
            unitInfoText.Append("hit(plus value): " + unit.unitWithLv.ExtraHitProb + " => " + unit.ExtraHitProb).AppendLine();
            // Resistance is shown per element as the percentage ElemDfsDamageRevMap returns, in
            // the fixed order Red, Blue, Purple, Green, Yellow.
            unitInfoText.Append(string.Format("elemDfs: Red:{0}, Blue:{1}, Purple:{2}, Green:{3}, Yellow:{4},"
                , unit.ElemDfsDamageRevMap.GetPercent(ElementType.Red), unit.ElemDfsDamageRevMap.GetPercent(ElementType.Blue)
                , unit.ElemDfsDamageRevMap.GetPercent(ElementType.Purple), unit.ElemDfsDamageRevMap.GetPercent(ElementType.Green)
                , unit.ElemDfsDamageRevMap.GetPercent(ElementType.Yellow)
                )
            ).AppendLine();
            // Lists the dresses active on the unit itself, or "none" when its dresser has none.
            unitInfoText.Append("dress:").AppendLine();
            {
                var dresses = unit.Dresser.activeDresses;
                if (dresses.Count <= 0)
                {
                    unitInfoText.Append("none").AppendLine();
                }
                else
                {
                    for (var i = 0; i < dresses.Count; i++)
                    {
                        var dress = dresses[i];
                        unitInfoText.Append("i:" + i + ", dressType: " + dress.dressType + ", isProtect: " + dress.isProtect + ", gain: " + dress.gainValue).AppendLine();
                    }
                }
            }
            // Lists the dresses held by the unit's group dresser, formatted the same way but with
            // the index first.
            unitInfoText.Append("groupDress:").AppendLine();
            {
                var groupDresses = unit.Group.Dresser.activeDresses;
                if (groupDresses.Count <= 0)
                {
                    unitInfoText.Append("none").AppendLine();
                }
                else
                {
                    for (int i = 0; i < groupDresses.Count; i++)
                    {
                        var groupDress = groupDresses[i];
                        unitInfoText.Append(string.Format("{0}: type:{1}, isProtect:{2}, gain:{3}"
                            , i
                            , groupDress.dressType
                            , groupDress.isProtect
                            , groupDress.gainValue
                            )
                        ).AppendLine();
                    }
                }
            }
            GUILayout.TextArea(unitInfoText.ToString());

            // The func test controls only appear while the state machine is in TestUnitFunc.
            var isTestFuncMode = (sm.StateId == EnState.TestUnitFunc);
            if (isTestFuncMode)
            {
                // IMGUI text fields return the edited text each frame, so the result must be
                // stored back for typing to stick.
                debug_FuncIdStr = GUILayout.TextField(debug_FuncIdStr);
                if (GUILayout.Button("Load Func"))
                {
                    Debug_LoadFunc();
                }

                if (debug_FuncModel != null)
                {
                    if (GUILayout.Button("Do Func"))
                    {
                        // Reloading here means the run uses the id currently typed even if Load
                        // Func was not pressed; if the id is not found, the previously loaded
                        // model is run instead.
                        Debug_LoadFunc();
                        // The factory builds a root func from the unit and model. Every func from
                        // AllFuncs is visited and repeated by its own RepeatTime, but parent funcs
                        // take the root's RepeatTime; only funcs with IsHitLastFunc true act.
                        // Example: root RepeatTime 3 and a child with RepeatTime 2 give three
                        // DoAction calls for a parent func and two for that child.
                        var rootV3 = IngameUnitFunc.UnitFuncFactory.Create(unit, debug_FuncModel, IngameUnitFunc.FuncOptions.FocusTarget);
                        var repeatTime = rootV3.RepeatTime;
                        var allFuncs = rootV3.AllFuncs();
                        foreach (var func in allFuncs)
                        {
                            var repeatTime2 = func.RepeatTime;
                            if (func.IsParentFunc)
                            {
                                repeatTime2 = repeatTime;
                            }

                            for (var i = 0; i < repeatTime2; i++)
                            {
                                if (func.IsHitLastFunc)
                                {
                                    func.DoAction();
                                }
                            }
                        }

                        // The range marker is shown once before the default sequence plays and
                        // again in the callback handed to Routine_PlaySequence.
                        AtkRangeMarker.ShowAtkRangeMarker(unit, debug_FuncModel);
                        ToWaitRoutine(Routine_PlaySequence(IngameSequence.Id.Default, () =>
                        {
                            AtkRangeMarker.ShowAtkRangeMarker(unit, debug_FuncModel);
                        }));
                    }

                    if (GUILayout.Button("Do Func To Actor Only"))
                    {
                        Debug_LoadFunc();
                        // Works on a second model built from the loaded one, so these overrides do
                        // not change debug_FuncModel or the summary text below. All three "To
                        // Actor" variants set the same range fields; this one sets
                        // firstFindCond1Type to 70 and clears the value and repeat conditions.
                        var modelClone = new UnitFuncMasterModel(debug_FuncModel);
                        modelClone.atkRangePos = "@";
                        modelClone.atkRangeFlag = "1;";
                        modelClone.atkRangeMask = 3;
                        modelClone.firstFindCond1Type = 70;
                        modelClone.firstFindCond1Value = 0;
                        modelClone.repeatFindCond1Type = 0;
                        modelClone.repeatFindCond1Value = 0;
                        var rootV3 = IngameUnitFunc.UnitFuncFactory.Create(unit, modelClone, IngameUnitFunc.FuncOptions.FocusTarget);
                        var repeatTime = rootV3.RepeatTime;
                        var allFuncs = rootV3.AllFuncs();
                        foreach (var func in allFuncs)
                        {
                            var repeatTime2 = func.RepeatTime;
                            if (func.IsParentFunc)
                            {
                                repeatTime2 = repeatTime;
                            }

                            for (var i = 0; i < repeatTime2; i++)
                            {
                                if (func.IsHitLastFunc)
                                {
                                    func.DoAction();
                                }
                            }
                        }

                        // Unlike the plain run, the marker is shown only in the sequence callback,
                        // using the modified model.
                        ToWaitRoutine(Routine_PlaySequence(IngameSequence.Id.Default, () =>
                        {
                            AtkRangeMarker.ShowAtkRangeMarker(unit, modelClone);
                        }));
                    }

                    if (GUILayout.Button("Do Func To Actor Group"))
                    {
                        Debug_LoadFunc();
                        // Same range overrides as the actor-only run, but every find condition
                        // type and value is set to 0.
                        var modelClone = new UnitFuncMasterModel(debug_FuncModel);
                        modelClone.atkRangePos = "@";
                        modelClone.atkRangeFlag = "1;";
                        modelClone.atkRangeMask = 3;
                        modelClone.firstFindCond1Type = 0;
                        modelClone.firstFindCond1Value = 0;
                        modelClone.repeatFindCond1Type = 0;
                        modelClone.repeatFindCond1Value = 0;
                        var rootV3 = IngameUnitFunc.UnitFuncFactory.Create(unit, modelClone, IngameUnitFunc.FuncOptions.FocusTarget);
                        var repeatTime = rootV3.RepeatTime;
                        var allFuncs = rootV3.AllFuncs();
                        foreach (var func in allFuncs)
                        {
                            var repeatTime2 = func.RepeatTime;
                            if (func.IsParentFunc)
                            {
                                repeatTime2 = repeatTime;
                            }

                            for (var i = 0; i < repeatTime2; i++)
                            {
                                if (func.IsHitLastFunc)
                                {
                                    func.DoAction();
                                }
                            }
                        }

                        ToWaitRoutine(Routine_PlaySequence(IngameSequence.Id.Default, () =>
                        {
                            AtkRangeMarker.ShowAtkRangeMarker(unit, modelClone);
                        }));
                    }

                    if (GUILayout.Button("Do Func To Actor Group With Find Cond"))
                    {
                        Debug_LoadFunc();
                        // Same range overrides, but the find conditions are left as the loaded
                        // record has them.
                        var modelClone = new UnitFuncMasterModel(debug_FuncModel);
                        modelClone.atkRangePos = "@";
                        modelClone.atkRangeFlag = "1;";
                        modelClone.atkRangeMask = 3;
                        var rootV3 = IngameUnitFunc.UnitFuncFactory.Create(unit, modelClone, IngameUnitFunc.FuncOptions.FocusTarget);
                        var repeatTime = rootV3.RepeatTime;
                        var allFuncs = rootV3.AllFuncs();
                        foreach (var func in allFuncs)
                        {
                            var repeatTime2 = func.RepeatTime;
                            if (func.IsParentFunc)
                            {
                                repeatTime2 = repeatTime;
                            }

                            for (var i = 0; i < repeatTime2; i++)
                            {
                                if (func.IsHitLastFunc)
                                {
                                    func.DoAction();
                                }
                            }
                        }

                        ToWaitRoutine(Routine_PlaySequence(IngameSequence.Id.Default, () =>
                        {
                            AtkRangeMarker.ShowAtkRangeMarker(unit, modelClone);
                        }));
                    }

                    // The summary reads from debug_FuncModel, not from any modified copy, so it
                    // shows the loaded record's values.
                    var funcText = new System.Text.StringBuilder();
                    var modelOrg = debug_FuncModel;
                    funcText.Append("Id: ").Append(modelOrg.id).AppendLine();
                    funcText.Append("FuncType: ").Append(modelOrg.funcType).AppendLine();
                    funcText.Append("FuncSubType: ").Append(modelOrg.funcSubType).AppendLine();
                    funcText.Append("DressDurationType: ").Append(modelOrg.DressDurationType).AppendLine();
                    funcText.Append("DressDurationValue: ").Append(modelOrg.DressDurationValue).AppendLine();
                    funcText.Append("Gain: ").Append(modelOrg.Gain).AppendLine();
                    funcText.Append("GainRelationType: ").Append(modelOrg.GainRelationType).AppendLine();

                    GUILayout.TextArea(funcText.ToString());
                }

            }
        };
    }

    /// <summary>
    /// Returns the unit view drawer. The candidate list is built once, when the builder runs, from
    /// every unit master at GetWithLv(1, 0) followed by every bunit master at GetWithLv(1).
    /// </summary>
    System.Action DrawDebugMenu_UnitView()
    {
        int debug_unitIndex = 0;
        // Starts at -1 so the first forward step lands on 0: (-1 + N + 1) % N = 0; a first
        // backward step lands on N - 2.
        int debug_unitListIndex = -1;

        var debug_units = new List<IUnitWithLvModel>();
        debug_units.AddRange(SingletonMonoBehaviour<UnitManager>.Instance.UnitMasters.Values.Map(record => record.GetWithLv(1, 0)));
        debug_units.AddRange(SingletonMonoBehaviour<UnitManager>.Instance.BunitMasters.Values.Map(record => record.GetWithLv(1)));

        return delegate
        {
            GUILayout.Label("---- unit view");
            var unitGroup = unitManager.ownUnitGroup;
            // debug_unitIndex is never changed in this panel, so the view always targets the first
            // unit in firstForm.
            var unit = unitGroup.firstForm[debug_unitIndex];
            int signA = GUILayoutHelper.SignButton2();
            if (signA != 0)
            {
                debug_unitListIndex = (debug_unitListIndex + debug_units.Count + signA) % debug_units.Count;
                var record = debug_units[debug_unitListIndex];
                // SetupForDebug is called only when the index moves, so the body keeps the chosen
                // record's look until the next step.
                unit.UnitBody.SetupForDebug(record);
            }
            // The image data is read fresh each frame from the body's plain unit, so after a swap
            // the Attack button and the labels reflect the new record.
            var img = unit.UnitBody.PlainUnit.GetImg();
            if (GUILayout.Button("Attack"))
            {
                unit.UnitBody.Attack(img.atkSoundId, false);
            }

            var textWriter = new System.Text.StringBuilder();
            textWriter.AppendLine("unitId: " + img.id);
            textWriter.AppendLine("imageId: " + img.ImageId);
            textWriter.AppendLine("imageColorHex: " + img.imageColorHex);
            GUILayout.Label(textWriter.ToString());
        };
    }

    /// <summary>
    /// Unlike the other builders, this draws directly and returns nothing. Every changer edits a
    /// field of the shared Settings object through ref, so adjustments apply straight to the
    /// SettingManager's settings.
    /// </summary>
    void DrawDebugMenu_Timing()
    {
        var settings = SingletonMonoBehaviour<SettingManager>.Instance.Settings;
        GUILayout.Label("---- timing");
        GUILayoutHelper.IntChanger("SpeedType", ref settings.ingame_SpeedType, 1, 1, 3);
        GUILayoutHelper.FloatChanger("SlowSpeedSec", ref settings.ingame_SlowSpeedSec, 0.1f, 0.1f, 1f);
        GUILayoutHelper.FloatChanger("NormalSpeedSec", ref settings.ingame_NormalSpeedSec, 0.1f, 0.1f, 1f);
        GUILayoutHelper.FloatChanger("FastSpeedSec", ref settings.ingame_FastSpeedSec, 0.1f, 0.1f, 1f);
        GUILayoutHelper.FloatChanger("UnitMove1Speed", ref settings.ingameUnitMove1Speed, 0.05f, 0.05f, 3);
        GUILayoutHelper.FloatChanger("UnitMove2Speed", ref settings.ingameUnitMove2Speed, 0.05f, 0.05f, 3);
        GUILayoutHelper.FloatChanger("UnitMove3Speed", ref settings.ingameUnitMove3Speed, 0.05f, 0.05f, 3);
        GUILayoutHelper.FloatChanger("UnitMove4Speed", ref settings.ingameUnitMove4Speed, 0.05f, 0.05f, 3);
        GUILayoutHelper.IntChanger("UnitMove2Threshold", ref settings.ingameUnitMove2Threshold, 1, 0, 99);
        GUILayoutHelper.IntChanger("UnitMove3Threshold", ref settings.ingameUnitMove3Threshold, 1, 0, 99);
        GUILayoutHelper.IntChanger("UnitMove4Threshold", ref settings.ingameUnitMove4Threshold, 1, 0, 99);
        GUILayoutHelper.FloatChanger("ingameUnitMoveResetSec", ref settings.ingameUnitMoveResetSec, 0.05f, 0, 3);
        GUILayoutHelper.FloatChanger("flick end time", ref settings.ingame_FlickEndTime, 0.1f, 0.1f, 2);
        GUILayoutHelper.FloatChanger("flick start swipeDistance", ref settings.ingame_FlickStartDistance, 5, 5, 100);
        GUILayoutHelper.BoolChanger("IsUnitActionWait", ref settings.ingameIsUnitActionWait);
        // The action delay is only editable while IsUnitActionWait is off.
        if (!settings.ingameIsUnitActionWait)
        {
            GUILayoutHelper.FloatChanger("UnitActionDelaySec", ref settings.ingameUnitActionDelaySec, 0.05f, 0.05f, 3);
        }
        GUILayoutHelper.FloatChanger("UnitFindDelaySec", ref settings.ingameUnitFindDelaySec, 0.05f, 0.05f, 3);
        GUILayoutHelper.FloatChanger("UnitAttackForwardSec", ref settings.ingameUnitAttackForwardSec, 0.05f, 0.05f, 3);
        GUILayoutHelper.FloatChanger("UnitAttackBackwardSec", ref settings.ingameUnitAttackBackwardSec, 0.05f, 0.05f, 3);
    }

    /// <summary>
    /// Returns the general panel drawer; StartDebugMenuElemGeneral is read every frame, so its
    /// texts can change while the menu is open.
    /// </summary>
    System.Action DrawDebugMenu_General()
    {
        var selectedFloorIndex = 0;
        return delegate
        {
            GUILayout.Label("---- general");
            {
                var el = StartDebugMenuElemGeneral;
                // Floor and cash labels are drawn only when their text is non-null.
                if (el.FloorText != null)
                {
                    GUILayout.Label(el.FloorText);
                }
                if (el.CashText != null)
                {
                    GUILayout.Label("Cash: " + el.CashText);
                }
                // The survey button exists only when the SDK wrapper reports itself enabled.
                if (FverySdkWrapper.IsEnabled)
                {
                    if (GUILayout.Button("ftto"))
                    {
                        FverySdkWrapper.ShowSurveyTimeTigger("ftto");
                    }
                }
                if (GUILayout.Button("Force MoveTo Outgame"))
                {
                    // The state machine is moved to None first, and the scene load is handed to
                    // Wait rather than run in the same GUI pass.
                    sm.ChangeState(EnState.None);
                    Wait(delegate
                    {
                        CommonUtility.SafeLoadScene("Menus", true);
                    });
                }
            }
        };
    }

    /// <summary>
    /// Returns the dress panel drawer; the four text fields are captured so typed values persist
    /// between frames.
    /// </summary>
    System.Action DrawDebugMenu_Dress()
    {
        string dressIdStr = string.Empty;
        string gainValueStr = string.Empty;
        string prmValueStr = string.Empty;
        string turnStr = string.Empty;
        return delegate
        {
            GUILayout.Label("---- dress");
            GUILayout.Label("dressType");
            dressIdStr = GUILayout.TextField(dressIdStr);
            GUILayout.Label("gainValue");
            gainValueStr = GUILayout.TextField(gainValueStr);
            GUILayout.Label("turn");
            turnStr = GUILayout.TextField(turnStr);
            GUILayout.Label("parmValue");
            prmValueStr = GUILayout.TextField(prmValueStr);
            if (GUILayout.Button("Add Dress"))
            {
                // Each field is parsed with 0 as the fallback and the parsed number is written
                // back, so the fields show what was actually used.
                int dressId = dressIdStr.GetIntOr(0);
                int gainValue = gainValueStr.GetIntOr(0);
                int prmValue = prmValueStr.GetIntOr(0);
                int turn = turnStr.GetIntOr(0);
                dressIdStr = dressId.ToString();
                gainValueStr = gainValue.ToString();
                prmValueStr = prmValue.ToString();
                turnStr = turn.ToString();

                // The dress always uses a fixed gain relation and an action-count duration, with
                // restTime starting equal to durationValue, so a turn value of 3 gives a dress
                // with 3 remaining.
                var dress = new IngameUnitFunc.Dress();
                dress.dressType = dressId;
                dress.gainRelationType = UnitFuncConst.GainRelationType.Fixed;
                dress.gainValue = gainValue;
                dress.prmValue = prmValue;
                dress.durationType = UnitFuncConst.DressDurationType.AnyActCnt;
                dress.durationValue = turn;
                dress.isProtect = false;
                // The duplication type is derived from the dress type and set before the dress is
                // handed to a dresser.
                dress.duplicationType = IngameUnitFunc.Dress.GetDuplicationTypeByDressType(dress.dressType);
                dress.restTime = dress.durationValue;
                // Group dress types go to the own group's dresser; all others go to the own unit's
                // dresser.
                var isGroup = IngameUnitFunc.Dress.IsGroupDress(dress.dressType);
                if (isGroup)
                {
                    unitManager.ownUnitGroup.Dresser.AddDress(dress);
                }
                else
                {
                    unitManager.ownUnit.Dresser.AddDress(dress);
                }

                // The state name is looked up after the dress is added, and the log line is only
                // queued when a name exists; text 15055 is formatted with the leader's rich name
                // and the state name.
                dress.stateName = DressType.GetDressTypeName(dress.dressType);
                if (!string.IsNullOrEmpty(dress.stateName))
                {
                    sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15055), unitManager.ownUnitGroup.Leader.RichName, dress.stateName), IngameSequence.LogItem.Tag.Default);
                }

                // An empty callback is enough here; playing the default sequence shows the queued
                // log, and the HUD is refreshed right after.
                ToWaitRoutine(Routine_PlaySequence(IngameSequence.Id.Default, delegate
                {
                }));
                RefleshUnitHud();
            }
        };
    }

    /// <summary>
    /// Returns the tileset panel drawer; the tileset masters are copied into an array once when the
    /// builder runs.
    /// </summary>
    System.Action DrawDebugMenu_Tileset()
    {
        var index = 0;
        var tilesets = SingletonMonoBehaviour<MasterManager>.Instance.TilesetMasters.Values.ToArray();

        var sb = new System.Text.StringBuilder();

        return delegate
        {
            // The builder is reused every frame, so it is cleared before the new text is appended.
            sb.Remove(0, sb.Length);
            GUILayout.Label("---- tileset");
            // The index is bounded to 0 through Length - 1 by the values passed to the changer.
            GUILayoutHelper.IntChanger("tilesetIndex", ref index, 1, 0, tilesets.Length - 1);
            var tileset = tilesets[index];
            sb.AppendLine("id: " + tileset.id);
            sb.AppendLine("bgmId: " + tileset.bgmId);
            sb.AppendLine("riverTilesetId: " + tileset.riverTilesetId);
            GUILayout.Label(sb.ToString());

            if (GUILayout.Button("Try Load"))
            {
                // Loads the chosen tileset into the stage tile map, refreshes it, then plays the
                // tileset's background music.
                this.stage.tileMap.LoadTileMap(tileset);
                this.stage.tileMap.Reflesh();
                SingletonMonoBehaviour<SoundManager>.Instance.PlayMusic(tileset.bgmId);
            }
        };
    }

    /// <summary>
    /// Returns the trap panel drawer; each TrapMasters value is itself a collection, flattened into
    /// one list so a single index walks every entry.
    /// </summary>
    System.Action DrawDebugMenu_Trap()
    {
        var items = new List<TrapMasterModel>();
        foreach (var record in SingletonMonoBehaviour<MasterManager>.Instance.TrapMasters.Values)
        {
            foreach (var item in record)
            {
                items.Add(item);
            }
        }

        var itemIndex = 0;
        var isCreateByFunc = true;
        var result = string.Empty;
        return delegate
        {
            var trapModel = items[itemIndex];
            GUILayout.Label("trap " + trapModel.id + " - lv:" + trapModel.lv + " - " + trapModel.name);
            var sign = GUILayoutHelper.SignButton2();
            // The step is applied after the label is drawn, so on the frame a button is pressed
            // the label still shows the previous trap; a sign of 0 leaves the index unchanged.
            itemIndex = (itemIndex + items.Count + sign) % items.Count;
            GUILayoutHelper.BoolChanger("isCreateByFunc", ref isCreateByFunc);
            if (GUILayout.Button("Try Put To Forward"))
            {
                var unit = unitManager.ownUnit;
                // The target cell is the unit's grid position plus its facing direction.
                var fwdPos = unit.GridPos + unit.GridDir;

                // Placement needs the cell to pass the treasure-putable matcher and lie inside a
                // room; otherwise the result reads "NG" and nothing is created.
                if (stage.treasurePutableCellMatcher.IsMatch(fwdPos) && stage.IsInRoom(fwdPos))
                {
                    // The piece is set up and registered with the unit manager before its grid
                    // positions are set and it is put on the stage; the view is snapped to the
                    // cell centre only after that.
                    var newPiece = new IngameTrapPieceController();
                    newPiece.Setup(trapModel.id, trapModel.lv);
                    unitManager.RegisterPiece(newPiece);
                    newPiece.IsCreateByFunc = isCreateByFunc;
                    newPiece.DropId = 0;
                    newPiece.StartGridPos = fwdPos;
                    newPiece.GridPos = fwdPos;
                    stage.PutPiece(newPiece);
                    newPiece.View_MoveToGridCenter();

                    RefleshIngameProgressForDebug();
                    // The stage piece id is read after PutPiece and shown in the result.
                    result = "OK - " + trapModel.id + " - " + trapModel.name + " - " + newPiece.StagePieceId;
                }
                else
                {
                    result = "NG";
                }
            }
            GUILayout.Label("result: " + result);
        };
    }

    /// <summary>
    /// Returns the obstacle panel drawer; the master collections are flattened the same way as
    /// traps, and the chosen level is kept across item changes.
    /// </summary>
    System.Action DrawDebugMenu_Obstacle()
    {
        var items = new List<ObstacleMasterModel>();
        foreach (var record in SingletonMonoBehaviour<MasterManager>.Instance.ObstacleMasters.Values)
        {
            foreach (var item in record)
            {
                items.Add(item);
            }
        }

        var itemIndex = 0;
        var lv = 1;
        var result = string.Empty;
        return delegate
        {
            var trapModel = items[itemIndex];
            GUILayout.Label("obstacle " + trapModel.id + " - lvMax:" + trapModel.lvMax + " - " + trapModel.name);
            var sign = GUILayoutHelper.SignButton2();
            itemIndex = (itemIndex + items.Count + sign) % items.Count;
            GUILayoutHelper.IntChanger("lv", ref lv, 1, 1, trapModel.lvMax);
            // The level persists when the item changes, so it is clamped to the current item's
            // lvMax: a level of 5 carried onto an obstacle with lvMax 3 becomes 3.
            lv = Mathf.Clamp(lv, 1, trapModel.lvMax);
            if (GUILayout.Button("Try Put To Forward"))
            {
                var unit = unitManager.ownUnit;
                var fwdPos = unit.GridPos + unit.GridDir;

                if (stage.treasurePutableCellMatcher.IsMatch(fwdPos) && stage.IsInRoom(fwdPos))
                {
                    var newPiece = new IngameObstaclePieceController();
                    newPiece.Setup(trapModel.id, lv);
                    unitManager.RegisterPiece(newPiece);
                    newPiece.DropId = 0;
                    newPiece.StartGridPos = fwdPos;
                    newPiece.GridPos = fwdPos;
                    stage.PutPiece(newPiece);
                    newPiece.View_MoveToGridCenter();

                    RefleshIngameProgressForDebug();
                    result = "OK - " + trapModel.id + " - " + trapModel.name + " - " + newPiece.StagePieceId;
                }
                else
                {
                    result = "NG";
                }
            }
            GUILayout.Label("result: " + result);
        };
    }

    /// <summary>
    /// Returns the item panel drawer; every item master is copied into a list once when the builder
    /// runs.
    /// </summary>
    System.Action DrawDebugMenu_Item()
    {
        var items = new List<ItemMasterModel>();
        foreach (var item in SingletonMonoBehaviour<MasterManager>.Instance.ItemMasters.Values)
        {
            items.Add(item);
        }

        var itemIndex = 0;
        var isInbox = false;

        var result = string.Empty;
        return delegate
        {
            GUILayout.Label("---- item");
            var itemModel = items[itemIndex];
            GUILayout.Label("item " + itemModel.id + " - " + itemModel.name);
            var sign = GUILayoutHelper.SignButton2();
            itemIndex = (itemIndex + items.Count + sign) % items.Count;

            if (GUILayout.Button("Try Put To Forward"))
            {
                var unit = unitManager.ownUnit;
                var fwdPos = unit.GridPos + unit.GridDir;

                if (stage.treasurePutableCellMatcher.IsMatch(fwdPos) && stage.IsInRoom(fwdPos))
                {
                    result = itemModel.name;

                    var newPiece = new IngameTreasurePieceController();
                    // The item is set up with the amount 100 and the current in-box flag.
                    newPiece.Setup(itemModel.id, 100, isInbox);
                    unitManager.RegisterPiece(newPiece);
                    newPiece.StartGridPos = fwdPos;
                    newPiece.GridPos = fwdPos;
                    stage.PutPiece(newPiece);
                    newPiece.View_MoveToGridCenter();

                    RefleshIngameProgressForDebug();
                    result = "OK - " + itemModel.id + " - " + itemModel.name + " - " + newPiece.StagePieceId;
                }
                else
                {
                    result = "NG";
                }
            }
            // The toggle is drawn after the button, so a change takes effect on the next
            // placement.
            GUILayoutHelper.BoolChanger("isInBox", ref isInbox);
            GUILayout.Label("result: " + result);
        };
    }

    /// <summary>
    /// Returns the trader panel drawer; the candidates come from the unit masters, and the index
    /// steps through them with the same wraparound as the other lists.
    /// </summary>
    System.Action DrawDebugMenu_Trader()
    {
        var units = new List<UnitMasterModel>();
        foreach (var item in SingletonMonoBehaviour<UnitManager>.Instance.UnitMasters.Values)
        {
            units.Add(item);
        }

        var trapIndex = 0;
        var result = string.Empty;
        return delegate
        {
            GUILayout.Label("---- trader");
            var model = units[trapIndex];
            GUILayout.Label("trader " + model.id);
            var sign = GUILayoutHelper.SignButton2();
            trapIndex = (trapIndex + units.Count + sign) % units.Count;
            if (GUILayout.Button("Try Put To Forward"))
            {
                var unit = unitManager.ownUnit;
                var fwdPos = unit.GridPos + unit.GridDir;

                if (stage.treasurePutableCellMatcher.IsMatch(fwdPos) && stage.IsInRoom(fwdPos))
                {
                    result = model.name;
                    var newPiece = new IngameTraderPieceController();
                    // Traders are set up from the unit id alone, with no level argument.
                    newPiece.Setup(model.id);
                    unitManager.RegisterPiece(newPiece);
                    newPiece.DropId = 0;
                    newPiece.StartGridPos = fwdPos;
                    newPiece.GridPos = fwdPos;
                    stage.PutPiece(newPiece);
                    newPiece.View_MoveToGridCenter();

                    RefleshIngameProgressForDebug();
                    result = "OK - " + model.id + " - " + model.name + " - " + newPiece.StagePieceId;
                }
                else
                {
                    result = "NG";
                }
            }
            GUILayout.Label("result: " + result);
        };
    }
    #endregion
}
