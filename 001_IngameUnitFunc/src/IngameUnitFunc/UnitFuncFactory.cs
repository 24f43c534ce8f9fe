using FuncType = UnitFuncConst.FuncType;

namespace IngameUnitFunc
{
    /// <summary>
    /// Builds the func that carries out a unit func model, chosen by its FuncType, and sets it up
    /// for the actor (chained funcs are built by Setup through this factory too). Dress funcs
    /// whose dress belongs to the group go to the group; a func type with no func does nothing.
    /// </summary>
    public static class UnitFuncFactory
    {
        public static BaseUnitFunc Create(IActor actor, IUnitFuncModel model, FuncOptions funcOptions = FuncOptions.None)
        {
            var func = CreateByType(model);
            // Options first: Setup hands them on to the chained funcs.
            func.funcOptions = funcOptions;
            func.Setup(actor, model);
            return func;
        }

        static BaseUnitFunc CreateByType(IUnitFuncModel model)
        {
            switch (model.FuncType)
            {
            case FuncType.Damage:
            case FuncType.RandomRepeatDamage:
                return new DamageUnitFunc();
            case FuncType.Heal:
                return new HealUnitFunc();
            case FuncType.Dress:
                if (Dress.IsGroupDress(model.FuncSubType))
                {
                    return new GroupDressUnitFunc();
                }
                return new DressUnitFunc();
            case FuncType.Death:
                return new DeathUnitFunc();
            case FuncType.Undress:
                return new UndressUnitFunc();
            case FuncType.Revival:
                return new RevivalUnitFunc();
            case FuncType.Drain:
                return new DrainUnitFunc();
            case FuncType.Suicide:
                return new SuicideUnitFunc();
            case FuncType.KnockBack:
                return new KnockBackUnitFunc();
            case FuncType.ReverseKnockBack:
                return new ReverseKnockBackUnitFunc();
            case FuncType.TurnCntUp:
            case FuncType.TurnCntDown:
                return new TurnUpUnitFunc();
            case FuncType.Warp:
                return new WarpUnitFunc();
            case FuncType.Alerm:
                return new AlermUnitFunc();
            case FuncType.ApHeal:
            case FuncType.ApDamage:
                return new ApChangeUnitFunc();
            case FuncType.AddUnitOverSelf:
                return new AddUnitOverSelfUnitFunc();
            case FuncType.PositionSwap:
                return new PositionSwapUnitFunc();
            case FuncType.ShowMimic:
                return new ShowMimicFunc();
            case FuncType.SummonUnit:
                return new SummonUnitFunc();
            case FuncType.SetTrap:
                return new SetTrapFunc();
            default:
                return new EmptyUnitFunc();
            }
        }
    }
}
