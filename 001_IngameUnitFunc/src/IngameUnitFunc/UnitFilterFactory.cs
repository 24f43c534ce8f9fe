/*
 * Turns a find-condition model into a filter whose Filter method narrows a list of candidate
 * pieces. Filter switches on the condition type and hands the work to three helpers: Where for
 * plain tests, MaxOne for a single top piece, and MinAll for every piece tied at the lowest value.
 * Most branches return a new list. None and unknown types return the input list itself, so a
 * caller that changes that result changes its own targets.
 */
using System;
using System.Collections.Generic;
using CondType = UnitFuncConst.UnitFindCondType;

namespace IngameUnitFunc
{
    /// <summary>
    /// Builds the filter of one find condition (UnitFuncConst.UnitFindCondType with its value) that
    /// narrows the targets of a func.
    /// </summary>
    public static class UnitFilterFactory
    {
        public static UnitFilter Create(UnitFindCondModel model)
        {
            return new UnitFilter(model);
        }

        /// <summary>
        /// Keeps the targets that meet the condition, in their order. Element types keep pieces of
        /// that element (ElemMulti any element); Gteq and Lteq compare with the value; Max keeps the
        /// first piece with the highest value, Min and MinRate every piece sharing the lowest;
        /// RandomOne keeps one piece drawn with the rule's random stream.
        /// </summary>
        public class UnitFilter
        {
            readonly UnitFindCondModel model;

            public UnitFilter(UnitFindCondModel _model)
            {
                model = _model;
            }

            public List<IngamePieceController> Filter(IActor actor, List<IngamePieceController> targets)
            {
                // The condition value, used only by the Gteq and Lteq tests, which include the
                // bound itself.
                var v = model.value;
                switch (model.typ)
                {
                case CondType.ElemFire:
                case CondType.ElemWood:
                case CondType.ElemEarth:
                case CondType.ELemThunder:
                case CondType.ElemWater:
                    // The element is cast to int and compared with the condition type, so each
                    // element condition's number must equal the ElementType value it stands for.
                    return Where(targets, p => (int)p.ElemType == model.typ);
                case CondType.ElemMulti:
                    // Only pieces whose element is Undef are dropped.
                    return Where(targets, p => p.ElemType != Types.ElementType.Undef);

                case CondType.HpMax: return MaxOne(targets, p => p.Hp);
                case CondType.HpMin: return MinAll(targets, p => p.Hp);
                case CondType.HpGteq: return Where(targets, p => p.Hp >= v);
                case CondType.HpLteq: return Where(targets, p => p.Hp <= v);
                case CondType.AtkMax: return MaxOne(targets, p => p.Atk);
                case CondType.AtkMin: return MinAll(targets, p => p.Atk);
                case CondType.AtkGteq: return Where(targets, p => p.Atk >= v);
                case CondType.AtkLteq: return Where(targets, p => p.Atk <= v);
                case CondType.DfsMax: return MaxOne(targets, p => p.Dfs);
                case CondType.DfsMin: return MinAll(targets, p => p.Dfs);
                case CondType.DfsGteq: return Where(targets, p => p.Dfs >= v);
                case CondType.DfsLteq: return Where(targets, p => p.Dfs <= v);
                case CondType.ApMax: return MaxOne(targets, p => p.Ap);
                case CondType.ApMin: return MinAll(targets, p => p.Ap);
                case CondType.ApGteq: return Where(targets, p => p.Ap >= v);
                case CondType.ApLteq: return Where(targets, p => p.Ap <= v);
                // Rates in per mille, so 1 of 3 Hp (333) ranks below 1 of 2 (500).
                case CondType.HpMinRate: return MinAll(targets, p => p.Hp * 1000 / Math.Max(1, p.HpMax));
                // Math.Max(1, max) prevents a division by zero: with Ap 0 and ApMax 0 the rate is
                // 0 * 1000 / 1 = 0.
                case CondType.ApMinRate: return MinAll(targets, p => p.Ap * 1000 / Math.Max(1, p.ApMax));

                case CondType.Alive: return Where(targets, p => p.IsAlive);
                case CondType.Dead: return Where(targets, p => p.IsDead);

                case CondType.RandomOne:
                    {
                        var result = new List<IngamePieceController>();
                        // An empty list skips the draw, so the rule's random stream is consumed
                        // only when there is something to pick.
                        if (targets.Count > 0)
                        {
                            result.Add(IngameSceneController.Instance.rule.rnd.GetAtRandom(targets));
                        }
                        return result;
                    }
                // Pieces are matched by stage piece id, not by reference.
                case CondType.ActorOnly: return Where(targets, p => p.StagePieceId == actor.StagePieceId);
                case CondType.IgnoreActor: return Where(targets, p => p.StagePieceId != actor.StagePieceId);
                // A piece that is not a unit (AsUnit null) always passes; only units that are not
                // their group's leader are dropped.
                case CondType.LeaderOnly: return Where(targets, p => p.AsUnit == null || p.AsUnit.IsGroupLeader);

                case CondType.None:
                default:
                    // This is the caller's own list, not a copy.
                    return targets;
                }
            }

            static List<IngamePieceController> Where(List<IngamePieceController> targets, Predicate<IngamePieceController> match)
            {
                // FindAll returns a new list and keeps the input order.
                return targets.FindAll(match);
            }

            static List<IngamePieceController> MaxOne(List<IngamePieceController> targets, Func<IngamePieceController, int> value)
            {
                var result = new List<IngamePieceController>();
                IngamePieceController best = null;
                foreach (var p in targets)
                {
                    // The strict > keeps the earliest of tied pieces: for Hp 5, 8, 8 the first 8
                    // wins.
                    if (best == null || value(p) > value(best)) { best = p; }
                }
                if (best != null) { result.Add(best); }
                return result;
            }

            static List<IngamePieceController> MinAll(List<IngamePieceController> targets, Func<IngamePieceController, int> value)
            {
                // Without this early return, an empty list would leave min at int.MaxValue. The
                // FindAll result would still be empty, but the return makes the empty case
                // explicit.
                if (targets.Count == 0) { return new List<IngamePieceController>(); }
                var min = int.MaxValue;
                foreach (var p in targets)
                {
                    min = Math.Min(min, value(p));
                }
                // Every piece at the minimum is kept in order: for Hp 3, 7, 3 both 3s are
                // returned. The value function runs twice per piece.
                return targets.FindAll(p => value(p) == min);
            }
        }
    }
}
