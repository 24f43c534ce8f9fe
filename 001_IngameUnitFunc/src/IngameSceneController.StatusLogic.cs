/*
 * Applies per-turn status effects, countdowns, deaths and their rewards, item drops, trap
 * visibility, darkness around the player, element-change tint and leader succession for the
 * in-game scene. Each UnitLogic method changes unit, stage and rule state at once and only queues
 * what the player sees through AddClipEvent, PushClipEvent or sequenceMaker logs, so game state is
 * ahead of the on-screen sequence. The private Routine_ coroutines later play those queued clips:
 * they wait on earlier clips, run deferred lambdas, and spawn unit, bullet and heal effects. A
 * death goes from UnitLogicDeadPiece to UnitLogicDead, which can then call UnitLogicDropItem and
 * CheckChengeLeader.
 */
using System;
using System.CodeDom;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// シーンコントローラ
/// </summary>
public partial class IngameSceneController : SceneController
{
    /// <summary>
    /// Adjusts an AP cost using the first active dress of type 4013 on the unit. With relation type
    /// 3, gainValue is a percentage: cost 20 and gainValue 50 give 20 + 20*50/100 = 30. Any other
    /// type adds gainValue as a flat amount. With no such dress, val stays 0 and the cost comes
    /// back unchanged.
    /// </summary>
    public int GetNeedApWithDress(IngameUnitPieceController to, int originNeedAp)
    {
        int val = 0;
        int valType = 0;
        foreach (var dress in to.Dresser.activeDresses)
        {
            if (dress.dressType == 4013)
            {
                val = dress.gainValue;
                valType = dress.gainRelationType;
                // Only the first matching dress counts; any later dress of the same type is
                // ignored.
                break;
            }
        }
        if (valType == 3)
        {
            // Multiplying before dividing keeps integer precision, but the result is still
            // truncated: cost 15 at 10% adds 150/100 = 1.
            int addVal = (val * originNeedAp / 100);
            originNeedAp = originNeedAp + addVal;
        }
        else
        {
            originNeedAp = originNeedAp + val;
        }
        return originNeedAp;
    }

    //
    public void UnitLogicPoison(float delay, IngameUnitPieceController to)
    {
        var args = this;
        // The damage comes from the unit's precomputed NextPoisonDamage and is applied with no
        // attacker. It skips defense, uses the Poison shape and the yellow element at level 0.
        var baseDamage = to.NextPoisonDamage;
        var _baseDamage = baseDamage;
        var damageInfo = new DamageInfo()
        {
            baseDamage = _baseDamage,
            actorFuncElem = Types.ElementType.Yellow,
            actorAtkElemLv = 0,
            damageShape = UnitFuncConst.DamageShape.Poison,
            option = DamageInfo.CalcOptions.WithOutDfs,
        };

        // Effect 26 is queued before AddDamage runs, so it sits ahead of any clip that AddDamage
        // adds.
        args.AddClipEvent(IngameSequence.BaseClipEvent.CreateUnitEffect(0f, to.StagePieceId, 26));
        to.AddDamage(null, damageInfo);
    }
    //
    public void UnitLogicRegen(float delay, IngameUnitPieceController to)
    {
        var args = this;
        // Heals by the precomputed NextRegen with no source actor and queues no effect of its own.
        var heal = to.NextRegen;
        to.Heal(null, heal);

    }
    //
    public void UnitLogicApDamageEveryTurn(float delay, IngameUnitPieceController to)
    {
        var args = this;
        // NextApDamage is negated because AddAp takes a signed amount; a value of 5 becomes
        // AddAp(-5).
        var apDamage = to.NextApDamage * -1;
        args.AddClipEvent(IngameSequence.BaseClipEvent.CreateUnitEffect(0f, to.StagePieceId, 26));
        to.AddAp(apDamage);
    }
    //
    public void UnitLogicDrain(IngameUnitPieceController to, int damage)
    {
        // A null target is ignored, so a drain with no living receiver does nothing.
        if (to == null)
        {
            return;
        }
        int heal = 0;
        var dresses = to.Dresser.activeDresses;
        // Unlike GetNeedApWithDress, every active dress of type 3007 adds to the total here.
        for (int i=0; i< dresses.Count; ++i)
        {
            var dress = dresses[i];
            if (dress.dressType != 3007)
            {
                continue;
            } 
            var valType = dress.gainRelationType;
            var val = dress.gainValue;
            // Relation type 10 reads gainValue as a percentage of the damage dealt: damage 80 and
            // gainValue 25 heal 20. Any other type adds gainValue flat.
            if (valType == 10)
            {
                val = damage * val / 100;
            }
            heal = heal + val;
        }
        // Healing never drops below 1. If there is no matching dress, or the percentage truncates
        // to 0 (damage 3 at 25% gives 0), the target still heals 1.
        if (heal <= 0 )
        {
            heal = 1;
        }
        AddClipEvent(IngameSequence.BaseClipEvent.CreateUnitEffect(0f, to.StagePieceId, 29));

        to.Heal(null, heal);
    }
    //
    public void UnitLogicResumeCountDownIcon(IngameUnitPieceController target)
    {
        // The countdown icon is created lazily from the prefab the first time it is needed. It is
        // parented at the unit body's origin, and later calls only reuse and reactivate it.
        var obj = target.UnitBody.countDownEffectObj;
        if (target.UnitBody.countDownEffectObj == null)
        {
            var prefab = GameObjectHelper.GetPrefab("Effects/count_down_icon");
            target.UnitBody.countDownEffectObj = GameObjectHelper.Instantiate(prefab);
            obj = target.UnitBody.countDownEffectObj;
            IngameHelper.SetLayerParams2(obj, "Ingame", "Ingame", 72);
            obj.transform.parent = target.UnitBody.transform;
            obj.transform.localPosition = Vector3.zero;
        }

        var controller = GameObjectHelper.GetComponentWithAssert<IngameCountDownEffectController>(obj);
        // Shows the current CountDownTurn, then plays sound 3012 and the Alert animation on the
        // reused icon.
        controller.SetValue(target.CountDownTurn);
        obj.SetActive(true);
        SingletonMonoBehaviour<SoundManager>.Instance.PlayOneShot(3012);
        controller.PlayAnimationByState(IngameCountDownEffectController.AnimState.Alert);
        
        return;
    }
    public void UnitLogicStartCountDown(IngameUnitPieceController to, int turnValue)
    {
        // The stored value is one higher because the first UnitLogicCountDown call always
        // decrements, and IsFirstCountDown makes that call display the decremented value. For
        // example, turnValue 3 is stored as 4, and the first tick stores and shows 3.
        to.CountDownTurn = turnValue + 1;
        to.IsFirstCountDown = true;
        
        sequenceMaker.AddNormalLog(String.Format(TextHelper.Get(15158), to.RichName), IngameSequence.LogItem.Tag.Default);
    }

    public void UnitLogicResetCountDown(IngameUnitPieceController to)
    {
        // The counter resets at once. Destroying the icon is deferred into a Func clip so it
        // happens only when the sequence reaches this point.
        to.CountDownTurn = 0;
        sequenceMaker.AddNormalLog(String.Format(TextHelper.Get(15159), to.RichName), IngameSequence.LogItem.Tag.Default);
        AddClipEvent(IngameSequence.BaseClipEvent.CreateFunc(() =>
        {
            // The icon may never have been created, or may already be gone, so the destroy step is
            // skipped when it is null.
            if (to.UnitBody.countDownEffectObj != null)
            {
                UnityEngine.Object.Destroy(to.UnitBody.countDownEffectObj);
                to.UnitBody.countDownEffectObj = null;
            }

            return;
        }));
    }

    public void UnitLogicCountDown(IngameUnitPieceController to)
    {
        // A null unit is ignored.
        if (to == null)
        {
            return;
        }
        // A dead unit clears its first-tick flag but keeps its counter; no decrement or effect
        // happens.
        if (to.IsDead)
        {
            to.IsFirstCountDown = false;
            return;
        }
        // time normally holds the value before the decrement: a counter of 3 is stored as 2 and
        // shown as 3. On the first tick after UnitLogicStartCountDown, time is taken after the
        // decrement instead.
        var time = to.CountDownTurn;
        to.CountDownTurn = to.CountDownTurn - 1;
        if (to.IsFirstCountDown) // ターン開始時にカウントを伸ばしたとき
        {
            time = to.CountDownTurn;
        }

        // Presentation depends on IsCountDown. The countdown effect is queued with the first-tick
        // flag, and log 15160 is written only on ticks after the first.
        if (to.IsCountDown)
        {
            AddClipEvent(IngameSequence.BaseClipEvent.CreateCountDownEffect(to.StagePieceId, time, to.IsFirstCountDown));
            if (!to.IsFirstCountDown)
            {
                sequenceMaker.AddNormalLog(String.Format(TextHelper.Get(15160), to.RichName), IngameSequence.LogItem.Tag.Default);
            }
        }
        // The flag is cleared on every path that reaches here, so only one tick per start uses the
        // post-decrement display.
        to.IsFirstCountDown = false;
    }

    public void UnitLogicCompleteCountDown(IngameUnitPieceController to)
    {
        // Only queues the finish clip; CountDownTurn and the icon object are left as they are.
        AddClipEvent(IngameSequence.BaseClipEvent.CreateFinishCountDown(to.StagePieceId));
    }

    //
    public void UnitLogicDeadPiece(IngamePieceController piece, IngameUnitFunc.IActor attacker, Vector2I powerDir)
    {
        // Unit pieces get full death handling in UnitLogicDead. Any other piece is removed here
        // with no rewards, because killBonus stays null.
        if (piece.AsUnit != null)
        {
            UnitLogicDead(piece.AsUnit, attacker, powerDir);
        }
        else
        {
            IngameSequence.BaseClipEvent.Dead.KillBonus killBonus = null;
            if (piece.IsEnemySide)
            {
                // An enemy-side piece is recorded once as dead, and its cell in the piece-id grid
                // is set to 0.
                rule.deadPieceIds.AddIfUnexistsWithAssert(piece.StagePieceId);
                var pos = piece.GridPos;
                stage.pieceSheet.pieceIdGrid.SafeSet(ref pos, 0);
            }
            AddClipEvent(IngameSequence.BaseClipEvent.CreateDead(0f, piece.StagePieceId, powerDir, killBonus));
            int dropId = 0;
            if (piece.IsEnemySide)
            {
                dropId = piece.DropId;
                // A drop id of 0 means no drop. The configured debugUnitDropId replaces it only
                // when the piece has no drop of its own.
                if (dropId == 0 && SubInstanceOf<GameRuleManager, ConfigModel>.Instance.debugUnitDropId != 0)
                {
                    dropId = SubInstanceOf<GameRuleManager, ConfigModel>.Instance.debugUnitDropId;
                }
            }
            // The drop uses the piece's DropCount and its grid position, and comes with no log.
            if (dropId != 0)
            {
                UnitLogicDropItem(dropId, piece.DropCount, piece.GridPos);
            }
        }
        return;
    }


    //
    public void UnitLogicDead(IngameUnitPieceController unit, IngameUnitFunc.IActor attacker, Vector2I powerDir)
    {
        // Writes the death log by side. Enemy units that are neither the normal nor the boss
        // controller type get no death log.
        if (unit.IsPlayerSide)
        {//プレイヤーが死んだ場合にログを送る
            sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15047), unit.RichName), IngameSequence.LogItem.Tag.Default);
        }
        else if (unit.IsEnemySide)
        {//敵が死んだ場合にログを送る
            if (unit is IngameEnemyUnitPieceController)
            {//普通の敵の場合
                IngameEnemyUnitPieceController enemy = unit.AsEnemyUnit;
                sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15038), enemy.RichName), IngameSequence.LogItem.Tag.DeadEnemy);
            }
            else if (unit is IngameBunitPieceController)
            {//ボスの場合
                IngameBunitPieceController boss = unit.AsBossUnit;
                sequenceMaker.AddNormalLog(string.Format(TextHelper.Get(15040), boss.RichName), IngameSequence.LogItem.Tag.DeadEnemy);
            }
        }

        // The drop id is resolved before the unit is removed from the sheet, using the same debug
        // fallback as non-unit pieces.
        int dropId = 0;
        if (unit.IsEnemySide)
        {
            dropId = unit.DropId;
            if (dropId == 0 && SubInstanceOf<GameRuleManager, ConfigModel>.Instance.debugUnitDropId != 0)
            {
                dropId = SubInstanceOf<GameRuleManager, ConfigModel>.Instance.debugUnitDropId;
            }
        }
        
        // Only enemy units are recorded as dead, removed from the unit sheet and taken off their
        // group's list of units still to act. Player units stay on the sheet.
        if (unit.IsEnemySide)
        {
            rule.deadPieceIds.AddIfUnexistsWithAssert(unit.StagePieceId);
            //
            stage.unitSheet.RemoveUnit(unit);

            // グループの未行動リストから削除
            OnEnemyDeadOrEscape(unit);
        }

        //
        IngameSequence.BaseClipEvent.Dead.KillBonus killBonus = null;
        // Rewards are paid only for enemy units that were not created by a function.
        if(unit.IsEnemySide && unit.IsCreateByFunc == false)
        {
            var cluster = rule.ConceptModel.GetCluster();

            //経験値
            var progress = SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.progress;
            // isDiff switches experience to per-ally level-gap scaling, and it also changes which
            // logs are written below.
            bool isDiff = Defs.QuestType.IsEnableExpGap(SingletonMonoBehaviour<GameRuleManager>.Instance.StagePrepare.QuestType);
            float dropPlayerExp = 0f;
            float dropExp = 0f;
            // Tech-format quests use the tech-quest experience for both the player and unit
            // amounts; all other formats use the drop experience.
            if (progress.preStartInfo.questFormatType == Types.QuestFormatType.Tech)
            {
                dropPlayerExp = unit.unitWithLv.GetTechquestExp();
                dropExp = (float)unit.unitWithLv.GetTechquestExp();
            }
            else
            {
                dropPlayerExp = (float)unit.unitWithLv.GetDropExp();
                dropExp = (float)unit.unitWithLv.GetDropExp();
            }
            // Player experience is scaled by cluster.playerMag and then by bonus 11. Unit
            // experience uses expMag and bonus 12, and coins use coinMag and bonus 14.
            dropPlayerExp = MulPercent(dropPlayerExp, cluster.playerMag, "dropPlayerExp");
            dropPlayerExp = GetBonusValue(11, dropPlayerExp);

            dropExp = MulPercent(dropExp, cluster.expMag, "dropUnitExp");
            dropExp = GetBonusValue(12, dropExp);

            //コイン
            int beforeCoin = rule.dropCoin;
            float dropCoin = (float)unit.unitWithLv.GetDropCoin();
            dropCoin = MulPercent(dropCoin, cluster.coinMag, "dropCoin");
            dropCoin = GetBonusValue(14, dropCoin);

            killBonus = new IngameSequence.BaseClipEvent.Dead.KillBonus();
            // The float results are truncated to int when they are stored in the bonus and added
            // to the rule totals.
            killBonus.dropExp = (int)dropExp;
            killBonus.dropPlayerExp = (int)dropPlayerExp;
            rule.dropCoin += (int)dropCoin;
            // coinDiff keeps the running coin total before and after this kill, so its diff is
            // exactly this kill's coins.
            killBonus.coinDiff = new IngameSequence.ValueDiffI(beforeCoin, rule.dropCoin);

            //プレイヤー側
            killBonus.unitBonuses = new List<IngameSequence.BaseClipEvent.Dead.UnitKillBonus>();
            // Player experience is added to the rule total once per kill, not once per ally.
            rule.playerExp += (int)dropPlayerExp;
            // Each member of the own group receives the full dropExp; it is not split among
            // members.
            foreach (IngameUnitPieceController ally in unitManager.ownUnitGroup.units)
            {
                // Dead allies are skipped only when IsReachedLimitUnitLv is set; otherwise they
                // receive experience too.
                if (Instance.IsReachedLimitUnitLv)
                {
                    if (ally.IsDead)
                    {//死んでいるユニットはスキップ
                        continue;
                    }
                }
                float exp = (int)dropExp;
                if (isDiff)
                {
                    var minmax = SingletonMonoBehaviour<SettingManager>.Instance.Settings.techquest_ExpGapLvDiffPermilMinMax;
                    int min = minmax.GetOrException(0, "techquest_ExpGapLvDiffPermilMinMax");
                    int max = minmax.GetOrException(1, "techquest_ExpGapLvDiffPermilMinMax");
                    int diff = unit.unitWithLv.Lv - ally.unitWithLv.Lv; //マイナスはあってはならない
                    // Level-gap permil: enemy Lv 12, ally Lv 10 and a per-level setting of 100
                    // give 1000 + 2*100 = 1200, then clamped to the configured min and max.
                    int permil = Mathf.Clamp(1000 + diff * SingletonMonoBehaviour<SettingManager>.Instance.Settings.techquest_ExpGapOneLvPermill, min, max);
                    exp = MulPermil(exp, permil, "lvDiffPermil");

                    //アタッカー補正
                    bool isLeader = ally == attacker;
                    // The ally whose reference equals the attacker gets the leader permil; every
                    // other ally gets the sub-member permil.
                    if (isLeader)
                    {
                        exp = MulPermil(exp, SingletonMonoBehaviour<SettingManager>.Instance.Settings.techquest_ExpGapLeaderPermil, "leaderPermil");
                    }
                    else
                    {
                        exp = MulPermil(exp, SingletonMonoBehaviour<SettingManager>.Instance.Settings.techquest_ExpGapSubMemberPermil, "subMemberPermil");
                    }
                }

                var bonus = new IngameSequence.BaseClipEvent.Dead.UnitKillBonus();
                bonus.stagePieceId = ally.StagePieceId;
                // Experience is applied to the player unit right away. The returned level change
                // drives the level-up logs below.
                var lvDiff = ally.PlayerUnit.AddExp((int)exp);
                bonus.dropExp = (int)exp;
                bonus.lvDiff = lvDiff;
                killBonus.unitBonuses.Add(bonus);
            }
            //経験値とコインはログを一つにする
            bool isExpOut = killBonus.dropExp > 0 && isDiff == false; //経験値差がないときだけ表示する
            bool isCoinOut = killBonus.coinDiff.diff > 0;
            string expStr = string.Format(TextHelper.Get(15130), killBonus.dropExp);
            string coinStr = string.Format(TextHelper.Get(15131), killBonus.coinDiff.diff);
            string log = string.Empty;
            // The logs are merged into one line. If neither amount is positive, log stays empty
            // and is still passed to AddNormalLog.
            if (isExpOut && !isCoinOut)
            {
                log = expStr + TextHelper.Get(15132);
            }
            else if (!isExpOut && isCoinOut != false)
            {
                log = coinStr + TextHelper.Get(15132);
            }
            else if (isExpOut)
            {
                if (isCoinOut)
                {
                    log = expStr + " " + coinStr + TextHelper.Get(15132);
                }
            }
            sequenceMaker.AddNormalLog(log, IngameSequence.LogItem.Tag.DeadEnemy);

            //経験値区切り
            if (isDiff)
            {
                // Per-ally experience lines are written only in level-gap mode, and only for
                // allies who gained more than 0.
                foreach (var bonus in killBonus.unitBonuses)
                {
                    if (bonus.dropExp <= 0)
                    {
                        continue;
                    }
                    var ally = unitManager.GetPlayerUnit(bonus.stagePieceId);
                    Instance.sequenceMaker.AddNormalLog(String.Format(TextHelper.Get(15143), ally.RichName, bonus.dropExp), IngameSequence.LogItem.Tag.Default);
                }
            }

            //カンストログ
            foreach (var bonus in killBonus.unitBonuses)
            {
                // Log 15134 is written for each ally whose level changed, with the level after the
                // gain, found again by its stagePieceId.
                if (!bonus.lvDiff.HasDiff)
                {
                    continue;
                }
                var ally = unitManager.GetPlayerUnit(bonus.stagePieceId);
                Instance.sequenceMaker.AddNormalLog(String.Format(TextHelper.Get(15134), ally.RichName, bonus.lvDiff.afterValue), IngameSequence.LogItem.Tag.Default);
            }

        }

        //死にリフレッシュされないので、やってほしい処理を捻じ込む
        unit.DeadUnitRefleshParameters();
        //PortraitSprite表示復帰
        AddClipEvent(IngameSequence.BaseClipEvent.CreateFunc(() =>
        {
            // The dress icon refresh runs when this clip plays. Group leaders also pass their
            // group's Dresser.
            unit.UnitBody.dressIcon.RefleshDress(unit.Dresser, unit.IsGroupLeader ? unit.Group.Dresser : null);
            if(unit.IsPlayerSide == true)
            {
                // Player-side units also clear the dress icons on their HUD entry.
                var uiUnit = hud.UINeutralMenu.uiUnitGroup.GetUIUnit(unit.StagePieceId);
                uiUnit.AllClearDisplayDressIcon();
            }
            return;
        }));

        // A boss gets the BossDead clip with its coin before and after and its experience, or
        // zeros when it gave no reward. Other units get the normal death clip carrying killBonus.
        if (unit.IsBoss)
        {
            if(killBonus != null)
            {
                AddClipEvent(IngameSequence.BaseClipEvent.CreateBossDead(unit.StagePieceId, killBonus.coinDiff.before, killBonus.coinDiff.after, killBonus.dropExp));
            }
            else
            {
                AddClipEvent(IngameSequence.BaseClipEvent.CreateBossDead(unit.StagePieceId, 0, 0, 0));
            }
        }
        else
        {
            AddClipEvent(IngameSequence.BaseClipEvent.CreateDead(0f, unit.StagePieceId, powerDir, killBonus));
        }
        // The drop is queued after the death clip. isBoss lets UnitLogicDropItem wait for the
        // BossDead clip that was just added.
        if (dropId != 0)
        {
            UnitLogicDropItem(dropId, unit.DropCount, unit.GridPos, string.Empty, unit.IsBoss);
        }

        // Only attackers that are unit pieces are checked; any other actor becomes null here and
        // is skipped.
        var attackerPlayerUnit = attacker as IngameUnitPieceController;

        if (attackerPlayerUnit != null && attackerPlayerUnit.Dresser.HasDress(1014))
        {
            var itemCrown = attackerPlayerUnit.Dresser.GetOrNull(1014);
            // Dress 5001 on the attacker blocks the growth. Otherwise each kill adds srcGainValue
            // to prmValue2 of dress 1014 again, so the gain stacks across kills.
            var isCrown = !attackerPlayerUnit.Dresser.HasDress(5001);
            if (isCrown)
            {
                itemCrown.prmValue2 += itemCrown.srcGainValue;
                AddClipEvent(IngameSequence.BaseClipEvent.CreateUnitEffect(0f, attacker.StagePieceId, 47));
                var paramName = DressType.GetChangeParamName(itemCrown);
                sequenceMaker.AddNormalLog(String.Format(TextHelper.Get(15148), attackerPlayerUnit.RichName, paramName), IngameSequence.LogItem.Tag.Default);
            }
        }

        // 指揮官だった場合、次の代表者を選出する
        CheckChengeLeader(unit);
        // Once the whole group is dead, a trap found at the group's grid cell that is still in its
        // Active motion is pushed back to standby. GetOr returns 0 when there is no piece there.
        if (unit.Group.IsAllDead)
        {
            var gridPos    = unit.Group.GridPos;
            var pieceId    = stage.pieceSheet.pieceIdGrid.GetOr(ref gridPos, 0);
            var trapObject = unitManager.GetPiece(pieceId);
            if (trapObject != null
            &&  trapObject.AsTrap != null
            &&  trapObject.AsTrap.TrapView.CurMotionId == IngameTrapPieceViewController.EnTrapMotionId.Active)
            {
                PushClipEvent(IngameSequence.BaseClipEvent.CreateTrapStandby(pieceId));
            }
        }
    }

    public void UnitLogicDropItem(int dropItemId, int itemNum, Vector2I baseGridPos, string log = "", bool isBoss = false)
    {
        // Only the first puttable position in the room is used. If there is none, nothing drops
        // and the log is not written.
        IList<Vector2I> treasurePuttablePosesInroom = GetTreasurePuttablePosesInroom(baseGridPos);
        if (1 <= treasurePuttablePosesInroom.Count)
        {
            // ドロップするもの生成 
            Vector2I aGridPos = treasurePuttablePosesInroom[0];

            // The treasure is registered, and its id is written into the grid at once. Its view
            // stays hidden until the DropTreasure clip shows it.
            IngameTreasurePieceController dropItem = new IngameTreasurePieceController();
            dropItem.Setup(dropItemId, itemNum);
            dropItem.GridPos = aGridPos;
            this.unitManager.RegisterPiece(dropItem);
            this.stage.pieceSheet.pieceIdGrid.SafeSet(ref aGridPos, dropItem.StagePieceId);
            dropItem.PieceView.gameObject.SetActive(false);

            // For a boss whose BossDead clip is the latest clip, a Wait on that clip id is pushed
            // first, so the drop appears only after the boss death has played.
            if (isBoss)
            {
                if (sequenceMaker.lastClip != null)
                {
                    var dead = sequenceMaker.lastClip.clipEvent as IngameSequence.BaseClipEvent.BossDead;
                    if (dead != null)
                    {
                        PushClipEvent(IngameSequence.BaseClipEvent.CreateWait(sequenceMaker.lastClipId));
                    }
                }
            }

            // アイテムをドロップするイベント
            PushClipEvent(IngameSequence.BaseClipEvent.CreateDropTreasure(dropItem.StagePieceId, baseGridPos));

            // The log is written only when it is not empty; the calls in this file pass none.
            if (string.IsNullOrEmpty(log) == false)
            {
                sequenceMaker.AddNormalLog(log, IngameSequence.LogItem.Tag.Default);
            }
        }
    }

    public void UnitLogicShowTrap(IList<int> targetTrapIds)
    {
        var camo = new Color(1f, 1f, 1f, 0.75f);
        // An id of 0 in the list selects every trap.
        var isAllTrap = targetTrapIds.Contains(0);
        foreach (var x in unitManager.pieces.Values)
        {
            var asTrap = x.AsTrap;
            if (asTrap == null)
            {
                continue;
            }
            // Traps with stealthType 0, and traps that have already fired, are never changed.
            if (asTrap.stealthType == 0 || 0 < asTrap.FiredCount)
            {
                continue;
            }

            var currentStealth = asTrap.IsRenderFlagOn(IngamePieceRenderFlags.TrapStealth);
            var nextStealth = isAllTrap || targetTrapIds.Contains(asTrap.TrapId);
            // Only traps whose TrapStealth flag would actually change are touched, so effect 31 is
            // not replayed on traps that are already in that state.
            if (currentStealth == nextStealth)
            {
                continue;
            }
            // Setting stealth tints the sprite to 75% alpha, and clearing it restores full
            // opacity. Both spawn effect 31 at the trap's body position.
            if (nextStealth)
            {
                asTrap.TrapView.bodySprite.color = camo;
                asTrap.SetRenderFlag(IngamePieceRenderFlags.TrapStealth, true);
                var worldEffect = worldEffectManager.CreateWorldEffect(31, 64);
                worldEffect.transform.parent = asTrap.BodyObj.transform.parent;
                worldEffect.transform.localPosition = asTrap.BodyObj.transform.localPosition;
            }
            else
            {
                asTrap.SetRenderFlag(IngamePieceRenderFlags.TrapStealth, false);
                asTrap.TrapView.bodySprite.color = new Color(1f, 1f, 1f, 1f);
                var worldEffect = worldEffectManager.CreateWorldEffect(31, 64);
                worldEffect.transform.parent = asTrap.BodyObj.transform.parent;
                worldEffect.transform.localPosition = asTrap.BodyObj.transform.localPosition;
            }
        }
        // The minimap position is refreshed once, after all traps have been updated.
        hud.minimap.SetPlayerGridPosition(this.unitManager.ownUnit.GridRect.position);
    }

    // リーダーから周囲の暗闇を解除する
    public void UnitLogicDarkness(IngameUnitGroup to)
    {
        // Acts only when this group's leader is the own unit. The spotlight is set up once, and
        // the dark area is recalculated on every call.
        if (to.Leader == this.unitManager.ownUnit)
        {
            if (!spotlight.IsActive)
            {
                spotlight.SetUp(to.Leader);
            }
            CalcPlayerDarkArea(); 
        }
    }

    private void CalcPlayerDarkArea()
    {
        //プレイヤー周囲以外のピースを暗闇に付ける

        int bigSize = 0;
        var player_leader = unitManager.ownUnit.Leader;
        var player_pos = player_leader.GridPos;

        foreach (var unit in unitManager.pieces.Values)
        {
            // Each axis offset is made absolute and compared with the piece's larger grid
            // dimension. With the leader at (5,5), a 1x1 piece at (6,4) has diff (1,1), which is
            // within 1, so its flag is set true. A piece at (7,5) has x 2 > 1, so its flag is set
            // false.
            var diff_pos = unit.GridRect.position - player_pos;
            diff_pos = new Vector2I(Mathf.Abs(diff_pos.x), Mathf.Abs(diff_pos.y));
            if (unit.GridSize.x > unit.GridSize.y)
            {
                bigSize = unit.GridSize.x;
            }
            else
            {
                bigSize = unit.GridSize.y;
            }
            // Pieces outside that box get a false Darkness flag, and those inside get true.
            // RemoveDarkness sets true on every piece.
            if (diff_pos.x > bigSize || diff_pos.y > bigSize)
            {
                unit.SetRenderFlag(IngamePieceRenderFlags.Darkness, false);
            }
            else if( diff_pos.x <= bigSize  || diff_pos.y <= bigSize)
            {
                unit.SetRenderFlag(IngamePieceRenderFlags.Darkness, true);
            }
        }

    }

    public void RemoveDarkness()
    {
        foreach (var unit in unitManager.pieces.Values)
        {
            unit.SetRenderFlag(IngamePieceRenderFlags.Darkness, true);
        }
        // The spotlight is turned off directly, after every piece's flag has been reset.
        spotlight.IsActive = false;
    }
    // 戦闘中に属性をチェンジする
    public void UnitLogicChangeElem(IngameUnitPieceController to) //属性付きオイルを使って属性変化
    {
        // Dress 4014's prmValue selects the tint, which is applied to body color slot 1.
        IngameUnitViewController unitView = to.UnitBody;
        IngameUnitFunc.Dress itemOil = to.Dresser.GetOrNull(4014);

        // An element-changed unit without that dress keeps its current tint. An unchanged unit has
        // slot 1 turned off only when the dress is absent.
        if (to.IsChangeElem)
        {
            if (itemOil == null)
            {
                return;
            }
            Color32 changeColor = unitView.GetUnitColorByChangeElem(itemOil.prmValue);
            unitView.BodyColor.SetEnable(1, true);
            unitView.BodyColor.SetColor(1, changeColor);
        }
        else
        {
            if (itemOil == null)
            {
                to.UnitBody.BodyColor.SetEnable(1, false);
            }
        }
    }
    // @to 敵or味方
    public void CheckChengeLeader(IngameUnitPieceController unit)
    {
        // リーダーだった時しかない
        if (unit.IsGroupLeader == false)
        {
            // Only a group leader's death can change the leader.
            return;
        }

        var group = unit.Group;

        // 一瞬プレイヤーはリーダーの見た目が1回なり
        group.CheckChangeLeader();
        // After group.CheckChangeLeader picks a new leader, that leader is placed on the unit
        // sheet, but only if it is alive.
        if (group.Leader.IsAlive)
        {
            // 代表者の表示を入れ替える。
            stage.unitSheet.PutUnit(group.Leader);
        }

        // A player-side wipe logs 15070 and ORs in PlayerDead, which keeps any end flags already
        // set.
        if (group.IsPlayerSide && group.IsAllDead)
        {// プレイヤー側が潰滅した場合の処理
            sequenceMaker.AddNormalLog(TextHelper.Get(15070), IngameSequence.LogItem.Tag.Default);
            this.rule.endFlags |= EnEndFlags.PlayerDead;
        }

    }
    private System.Collections.IEnumerator Routine_Wait(IngameSequence.BaseClipEvent evt_)
    {
        // Yields one frame at a time until no active clip with an id at or below clipId is still
        // playing.
        var evt = (IngameSequence.BaseClipEvent.Wait) evt_;
        while (IsPlayingTagetClips(evt.clipId))
        {
            yield return null;
        }
    }
    private System.Collections.IEnumerator Routine_Func(IngameSequence.BaseClipEvent evt_)
    {
        // The queued lambda runs in the frame this clip starts, and the routine then ends right
        // away.
        var evt = (IngameSequence.BaseClipEvent.Func) evt_;
        evt.func.Invoke();
        yield break;
    }
    /// <summary>
    /// Clips with ids above clipId are skipped, so a wait covers the given clip and every earlier
    /// one. With clipId 5, a playing clip 3 keeps it waiting, but a playing clip 7 does not.
    /// </summary>
    private bool IsPlayingTagetClips(int clipId)
    {
        foreach (var clip in this.sequencePlayer.activeClips)
        {
            if (clipId < clip.id)
            {
                continue;
            }
            if (clip.IsPlaying)
            {
                return true;
            }
        }
        return false;
    }
    private System.Collections.IEnumerator Routine_Delay(float delaySec, IEnumerator routine = null)
    {
        // The wait happens only for a positive delay. After it, the inner routine's yielded values
        // are forwarded one by one; a null routine means delay only.
        if (0f < delaySec)
        {
            yield return WaitForSeconds(delaySec);
        }
        if (routine == null)
        {
            yield break;
        }
        while (routine.MoveNext())
        {
            yield return routine.Current;
        }
    }
    // piece -> unitの表現効果
    private System.Collections.IEnumerator Routine_UnitEffect(IngameSequence.BaseClipEvent baseEvt)
    {
        // The effect is started and the clip ends in the same frame; the effect goes on playing on
        // its own.
        var evt = (IngameSequence.BaseClipEvent.UnitEffect) baseEvt;
        var isNeedWait = true;
        this.FireUnitEffect(evt.srcStageUnitId, evt.effectId, () => { isNeedWait = false; });
        yield break;
    }

    private EffectContainer FireUnitEffect(int stageUnitId, int effectId, System.Action onDestroy = null)
    {
        var srcObj = unitManager.GetPiece(stageUnitId);
        // When the piece is missing or the effect id is 0, no object is created and onDestroy runs
        // at once, so callers relying on it are not left hanging. The method then returns null.
        if (srcObj != null && effectId != 0 /*0 : no effect*/)
        {
            var worldEffect = worldEffectManager.CreateWorldEffect(effectId, 64);
            // Effects 3 and 20 are parented to the body and follow it. All others become siblings
            // placed at the body's local position, so they stay where the body was.
            switch (effectId)
            {
                default:
                    worldEffect.transform.parent        = srcObj.BodyObj.transform.parent;
                    worldEffect.transform.localPosition = srcObj.BodyObj.transform.localPosition;
                    break;
                case 3:
                case 20:
                    worldEffect.transform.parent        = srcObj.BodyObj.transform;
                    worldEffect.transform.localPosition = Vector3.zero;
                    break;
            }
            if (onDestroy != null)
            {
                // The destroy callback is registered with the effect together with a 10f argument.
                worldEffect.SetDestroyHandler(10f, onDestroy);
            }
            return worldEffect;
        }
        else
        {
            if (onDestroy != null)
            {
                onDestroy();
            }
            return null;
        }
    }

    // NOTICE : 現在射程範囲以下の軌道は表現できません。
    private System.Collections.IEnumerator Routine_BulletEffect(IngameSequence.BaseClipEvent baseEvt)
    {
        var evt = (IngameSequence.BaseClipEvent.BulletEffect) baseEvt;
        // Effect id 0 means no bullet, so the routine ends at once.
        if (evt.effectId == 0)
        {
            yield break;
        }

        // Takes grid centers one cell behind, at, and one cell ahead of evt.pos, plus the
        // midpoints between them. pos (4,4) with dir (1,0) uses cells (3,4), (4,4) and (5,4). The
        // rotation faces from the first point to the last.
        var pos1 = this.stage.tileMap.grid.GetGridCenterWorldPos(evt.pos - evt.dir);
        var pos3 = this.stage.tileMap.grid.GetGridCenterWorldPos(evt.pos);
        var pos5 = this.stage.tileMap.grid.GetGridCenterWorldPos(evt.pos + evt.dir);
        var pos2 = Vector3.Lerp(pos1, pos3, 0.5f);
        var pos4 = Vector3.Lerp(pos3, pos5, 0.5f);

        var rotation = Quaternion.LookRotation(pos5 - pos1);
        {// 撃った時
            // The first particle stays fixed at the target cell with that rotation.
            var particleObj = this.worldEffectManager.CreateWorldEffect(evt.effectId, 64);
            this.PutToWorld(particleObj.transform);
            particleObj.transform.position      = pos3;
            particleObj.transform.localRotation = rotation;
        }
        {
            var particleObj = this.worldEffectManager.CreateWorldEffect(evt.effectId, 64);
            this.PutToWorld(particleObj.transform);
            particleObj.transform.position      = pos3;
            particleObj.transform.localRotation = rotation;
            // The second particle slides from the first midpoint to the second over
            // SecToFxFrame(0.1f) frames, one step per frame. i runs up to and including frameCnt,
            // so it finishes exactly at pos4.
            var frameCnt = IngameHelper.SecToFxFrame(0.1f);
            for (var i = 0; i <= frameCnt; i++)
            {
                if (particleObj != null)
                {
                    particleObj.transform.position = Vector3.Lerp(pos2, pos4, (float)i / frameCnt);
                    yield return null;
                }
            }
        }
        yield break;
    }

    private System.Collections.IEnumerator Routine_UnitHeal(IngameSequence.BaseClipEvent baseEvt)
    {
        var evt = (IngameSequence.BaseClipEvent.Heal) baseEvt;
        var targetUnit = this.unitManager.GetUnit(evt.srcStageUnitId);
        bool isCloseGroup = false;
        // If the unit is not found, no gauge or number is shown.
        if (targetUnit != null)
        {
            // Own-group units update their HUD HP gauge to the new HP. Formation id 1 sets
            // isCloseGroup, which moves the number's start point to the group view's center
            // position for that member.
            if( targetUnit.Group == this.unitManager.ownUnitGroup)
            {
                var uiUnit = hud.UINeutralMenu.uiUnitGroup.GetUIUnit(targetUnit.StagePieceId);
                uiUnit.uiHp.SetTargetValueWithAutoEffect(evt.hpDiff.after);
                if( targetUnit.UnitBody.GroupFormationId == 1)
                {
                    isCloseGroup = true;
                }
            }


            //HpGauge
            var isEnableHpGauge = targetUnit.IsEnemySide || (targetUnit.IsPlayerSide && SingletonMonoBehaviour<SettingManager>.Instance.Settings.ingame_IsEnablePlayerSideHpGauge);
            // Enemies always get the world HP gauge; player units get it only when the setting
            // allows it.
            if (isEnableHpGauge)
            {
                var effect = this.worldEffectManager.GetOrAllocHpGauge(targetUnit.StagePieceId, targetUnit.BodyObj);
                if (effect != null)
                {
                    effect.StartEffect(targetUnit.IsPlayerSide, Vector3.back * 32f, evt.hpDiff.before, evt.hpDiff.after, targetUnit.HpMax);
                }
            }

            //数字
            {
                // The number comes from a pool and is skipped when Alloc returns null. It rises 70
                // units forward from its start, uses sorting order 68 and shows the healed amount,
                // hpDiff.add.
                var effect = this.worldEffectManager.damageEffectPool.Alloc();
                if (effect != null)
                {
                    var moveAmount = Vector3.forward * 70f; // 上
                    var startPos = targetUnit.UnitBody.transform.position;
                    if(isCloseGroup)
                    {
                        startPos = targetUnit.Group.View.GetCenterPos(2,targetUnit.ingroupIndex);
                    }
                    effect.textMesh.SortingOrder = 68;
                    effect.StartEffect(startPos, startPos + moveAmount, evt.hpDiff.add, IngameDamageEffectController.EnType.Heal);//数値をデコるなら別引数
                }
            }
        }
        yield break;
    }
}
